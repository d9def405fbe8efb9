/*
 * Shows one buff's state on a button. SetContent stores the buff and applies its enabled or
 * disabled look once, choosing the label colour and which objects and timer are visible. After
 * that, Update only rewrites the countdown text each frame while the buff is enabled.
 */
using UnityEngine;

public class BuffButton : MonoBehaviour
{
    public GameObject[] m_ButtonHideObjs;
    public UILabel m_Label;
    public UILabel m_Timer;
    public Color m_ActiveColor;
    public Color m_NonActiveColor;

    private Buff m_Buff;

    public void SetContent(Buff buff)
    {
        m_Buff = buff;
        
        Sync();
    }

    /// <summary>
    /// The visibility set by Sync is not rechecked here, so the look stays as it was when
    /// SetContent last ran. Only the timer text follows the buff's FTime.
    /// </summary>
    void Update()
    {
        if (m_Buff == null || !m_Buff.m_Enable)
        {
            return;
        }

        m_Timer.text = GE.Gameplay.SecToTime((int)m_Buff.FTime);
    }

    private void Sync()
    {
        HideObjectVisibility(!m_Buff.m_Enable);
        m_Timer.gameObject.SetActive(m_Buff.m_Enable);

        if (m_Buff.m_Enable)
        {
            m_Label.color = m_ActiveColor;
        }
        else
        {
            m_Label.color = m_NonActiveColor;
        }
    }

    private void HideObjectVisibility(bool visible)
    {
        foreach(GameObject gameObj in m_ButtonHideObjs)
        {
            gameObj.SetActive(visible);
        }
    }
}
