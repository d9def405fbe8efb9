/*
 * Plays a GUI sound on click, chosen by Type. Click goes through GE.Audio.PlayClick, and the deny,
 * upgrade, sell and send types pass their matching GE.Audio clip to PlaySound. Any other value
 * plays nothing.
 */
using UnityEngine;

public class SoundOnClick : MonoBehaviour
{
    public ESoundClickType Type;

    private void OnClick()
    {
        switch (Type)
        {
            case ESoundClickType.Click:
                GE.Audio.PlayClick();
                break;

            case ESoundClickType.Click_Deny:
                GE.Audio.PlaySound(GE.Audio.GUI_Click_Deny);
                break;

            case ESoundClickType.Upgrade:
                GE.Audio.PlaySound(GE.Audio.GUI_Click_Upgrade);
                break;

            case ESoundClickType.SellRes:
                GE.Audio.PlaySound(GE.Audio.GUI_Click_SellRes);
                break;

            case ESoundClickType.SendRes:
                GE.Audio.PlaySound(GE.Audio.GUI_Click_SendRes);
                break;
           
            default:
                break;
        }
    }
}
