/*
 * Runs the achievements sub-page: each time it is enabled while GE.Achievs exists, it binds its
 * items once and then refreshes every item. Init pairs child i of m_AchievsRoot with achievement i
 * in GE.Achievs.m_Achievs. It hides items whose achievement is null, whose data is missing or
 * whose data is marked unavailable. Refresh then calls Refresh on every cached item that is not
 * null.
 */
using UnityEngine;

public class TPlayerSubPageAchievs : MonoBehaviour
{

    private bool m_IsInited = false;

    public Transform m_AchievsRoot;
    public GUIAchievItem[] m_AchievItems;


    private void OnEnable()
    {
        // Returns before Init, so binding is tried again on a later enable once GE.Achievs exists.
        if (GE.Achievs == null)
        {
            return;
        }

        if (!m_IsInited)
        {
            Init();
        }
        Refresh();
    }

    private void Init()
    {
        m_IsInited = true;

        m_AchievItems = new GUIAchievItem[m_AchievsRoot.childCount];
        for (int i = 0; i < m_AchievsRoot.childCount; ++i)
        {
            m_AchievItems[i] = m_AchievsRoot.GetChild(i).GetComponent<GUIAchievItem>();
        }

        for (int i = 0; i < GE.Achievs.m_Achievs.Length; ++i)
        {
            // Achievements beyond the number of children are skipped, and any extra children are
            // left as they are.
            if (i >= m_AchievItems.Length || m_AchievItems[i] == null)
            {
                continue;
            }

            Achiev ach = GE.Achievs.m_Achievs[i];
            if (ach == null)
            {
                m_AchievItems[i].gameObject.SetActive(false);
                continue;
            }

            AchievData achData = GE.Achievs.GetAchievData(ach.m_Type);
            if (achData == null)
            {
                m_AchievItems[i].gameObject.SetActive(false);
                continue;
            }

            if (!achData.m_IsAvailable)
            {
                m_AchievItems[i].gameObject.SetActive(false);
                continue;
            }

            m_AchievItems[i].SetContent(ach);
        }
    }

    private void Refresh()
    {
        // Runs on every non-null item, including items Init hid.
        for(int i = 0; i < m_AchievItems.Length; ++i)
        {
            if (m_AchievItems[i] != null)
            {
                m_AchievItems[i].Refresh();
            }
        }
    }

}
