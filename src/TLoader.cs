/*
 * Bootstraps the scene: Awake publishes the GA and IAP components to GE and then calls Init on
 * each inspector-assigned subsystem in a fixed order. It then starts the game and adjusts the GUI
 * for square screens, and Start later shows the sized widget root.
 */
using UnityEngine;

public class TLoader : MonoBehaviour
{
	public TConst Const;
	public TFactoryExemplars ExemplarList;
	public TFormulas Formulas;
	public GoogleAnalyticsV3 GA;
	public TGame Game;
	public T2048Game Game2048;
	public TSnakeGame GameSnake;
	public TGameMessages GameMsg;
	public TGameplay Gameplay;
	public TGUI GUI;
	public THelp Help;
	public TIAP IAP;
	public TMap Map;
	public Misc Misc;
	public TNavigation Navigation;
	public SpecorderManager Orders;
	public TPlayer Player;
	public TQuestManager QM;
	public TTutorial Tutorial;
	public TRenders Renders;
	public TServer Server;
	public TSocSystem Soc;
	public TAd Ad;
	public TAudio Audio;
	public FriendsInterplay FriendsInterplay;
	public DigManager m_DigManager;
	public BuffManager m_BuffManager;
	public AchievManager m_AchievManager;

	public GameObject m_FPS;
	public UILabel LogLabel;
	public UIInput LogInput;

	/// <summary>
	/// Appends the message, its stack trace and a newline to the text of LogInput.
	/// </summary>
	void HandleLog(string logString, string stackTrace, LogType type)
	{
		LogInput.value += "Msg: " + logString + "StackTrace: " + stackTrace + "\n";
	}

	void Awake()
	{
		// GA and IAP are put on GE before any Init runs, so any subsystem that reads them through
		// GE during its Init gets them already set.
		GE.GA = GA;
		GE.IAP = IAP;
		Ad.Init();
		Audio.Init();
		Misc.Init();
		Const.Init();
		Formulas.Init();
		m_BuffManager.Init();
		Gameplay.Init();
		Renders.Init();
		GUI.Init();
		GameMsg.Init();
		Navigation.Init();
		Game.Init();
		ExemplarList.Init();
		Map.Init();
		Player.Init();
		Game2048.Init();
		GameSnake.Init();
		QM.Init();
		Orders.Init();
		Tutorial.Init();
		Help.Init();
		Soc.Init();
		Server.Init();
		FriendsInterplay.Init();
		m_DigManager.Init();
		m_AchievManager.Init();
		// StartGame runs only after every Init above has finished. The FPS object is shown only
		// when GE.Soc.UID, read after Soc.Init, is in the developer UID list.
		GE.Game.StartGame();
		GE.GUI.CorrectForSquareScreen();
		m_FPS.SetActive(GE.Game.m_DeveloperUIDs.Contains(GE.Soc.UID));
	}

	void Start()
	{
		GUI.WidgetSizedRoot.SetActive(true);
	}
}
