/*
 * Static holder of the game's subsystem references, read everywhere as GE.Something. Nothing here
 * assigns them, so each stays null until assigned.
 */
using UnityEngine;

public static class GE
{
    // Components
    public static TAd Ad;
    public static TAudio Audio;
    public static TConst Const;
    public static TFactoryExemplars ExemplarList;
    public static TFormulas Formulas;
    public static GoogleAnalyticsV3 GA;
    public static TGame Game;
    public static T2048Game Game2048;
    public static TSnakeGame GameSnake;
    public static TGameMessages GameMsg;
    public static TGameplay Gameplay;
    public static TGUI GUI;
    public static THelp Help;
    public static TIAP IAP;
    public static TMap Map;
    public static Misc Misc;
    public static TNavigation Navigation;
    public static SpecorderManager Orders;
    public static TPlayer Player;
    public static TQuestManager QM;
    public static TServer Server;
    public static TSocSystem Soc;
    public static TTutorial Tutorial;
    public static TRenders Renders;
    public static FriendsInterplay FriendsInterplay;
    public static DigManager DigManager;
    public static BuffManager Buffs;
    public static AchievManager Achievs;

    /// <summary>
    /// Destroys the whole GameObject that owns the transform, not only the transform component.
    /// Unity destroys it at the end of the frame, not at once.
    /// </summary>
    public static void Destroy(Transform ObjTransform)
    {
        Object.Destroy(ObjTransform.gameObject);
    }
}
