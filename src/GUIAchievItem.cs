/*
 * Shows one achievement as a list row with caption, icon, reward, progress bar and stars.
 * SetContent runs Sync only when a different achievement arrives, and Sync sets the icon from its
 * config data. Refresh runs every time and asks GE.Achievs for the next level, the value needed
 * and the reward. It then toggles between a reward-waiting view, a claim button and a completed
 * view.
 */
using I2.Loc;
using UnityEngine;

public class GUIAchievItem : MonoBehaviour
{
    public UILabel m_Caption;
    public UISprite m_Icon;

    public GameObject m_RewardRoot;
    public UILabel m_RewardValue;

    public GameObject m_GetButton;
    public GameObject m_CompletedObj;
    public UILabel   m_GetButtonValue;
    public GameObject m_GetButtonExcPoint;

    public UISlider m_Progressbar;
    public UILabel m_ProgressbarValue;

    public UISprite[] m_Stars;

    private Achiev m_Achiev;

    /// <summary>
    /// Re-passing the same achievement skips Sync but still refreshes values. If Sync finds no
    /// data, it clears m_Achiev, so the following Refresh returns at once.
    /// </summary>
    public void SetContent(Achiev achiev)
    {
        if (m_Achiev != achiev)
        {
            m_Achiev = achiev;
            Sync();
        }
                
        Refresh();
    }

    public void GetRewardButtonClick()
    {
        if (m_Achiev == null)
        {
            return;
        }

        // Claims the reward through the manager, then redraws so the row shows the new level's
        // targets.
        GE.Achievs.ConsumeReward(m_Achiev.m_Type);

        Refresh();
    }


    public void Refresh()
    {
        if (m_Achiev == null)
        {
            return;
        }

        // Получить требуемый уровень до которого нужно дойти
        int needLevel = GE.Achievs.GetNextLevel(m_Achiev);
        // Рассчитать сколько ещё требуется до достижения уровня
        int needValue = GE.Achievs.GetNeedValue(m_Achiev);
        // Взять с настроек значение с учётом текущего уровня, получить бонус
        int rewardValue = GE.Achievs.GetLevelRewardValue(needLevel);
        // Достать из настроек локализацию, подставить значение в перевод
        AchievData achData = GE.Achievs.GetAchievData(m_Achiev.m_Type);
        string captionTranslated = string.Format(LocalizationManager.GetTermTranslation(achData.m_DescriptionKey), needValue);

        if (!string.IsNullOrEmpty(captionTranslated))
        {
            m_Caption.text = string.Format(captionTranslated, needValue);
        }

        // The completed marker is hidden first and shown again only at the end, when the last
        // level is reached.
        m_CompletedObj.gameObject.SetActive(false);

        // Отображение если награда забирается
        if (m_Achiev.GetValue() >= needValue)
        {

            m_RewardRoot.gameObject.SetActive(false);
            m_GetButton.gameObject.SetActive(true);
            m_GetButtonValue.text = rewardValue.ToString();
        }
        // Отображение когда прогресс накапливается
        else
        {
            m_RewardRoot.gameObject.SetActive(true);
            m_GetButton.gameObject.SetActive(false);
            m_RewardValue.text = rewardValue.ToString();
        }

        // Установка и отображение прогресса
        m_Progressbar.value = (float)m_Achiev.GetValue() / needValue;
        m_ProgressbarValue.text = string.Format("{0} / {1}", m_Achiev.GetValue(), needValue);

        // Star i lights when the level is at least i+1. Level 2 with three stars lights two and
        // greys the third at 150/255.
        for (int i = 0; i < m_Stars.Length; i++)
        {
            if (m_Achiev.m_Level >= i + 1)
            {
                m_Stars[i].spriteName = "Star active";
                m_Stars[i].color = new Color(1, 1, 1);
            }
            else
            {
                m_Stars[i].spriteName = "Star not active";
                m_Stars[i].color = new Color(150f / 255f, 150f / 255f, 150f / 255f);
            }
        }

        // на последнем уровне все награды и прогресс берутся от целевого уровня, а не от следующего, что логично )
        bool isCompletedAll = m_Achiev.m_Level >= needLevel;

        // This branch runs after the others and overrides them. It hides both reward views and
        // shows the target as full progress, such as 50 / 50.
        if (isCompletedAll)
        {
            m_CompletedObj.gameObject.SetActive(true);
            m_RewardRoot.gameObject.SetActive(false);
            m_GetButton.gameObject.SetActive(false);
            m_ProgressbarValue.text = string.Format("{0} / {1}", needValue, needValue);
        }
    }

    private void Sync()
    {
        if (m_Achiev == null)
        {
            Debug.LogError("Achiev is null");
            return;
        }
        // Missing data clears the achievement so the row stays inert instead of failing later in
        // Refresh.
        AchievData achievData = GE.Achievs.GetAchievData(m_Achiev.m_Type);
   
        if (achievData == null)
        {
            Debug.LogError(string.Format("Error. Can't find achiev data of type {0}", m_Achiev.m_Type));
            m_Achiev = null;
            return;
        }

        if (!string.IsNullOrEmpty(achievData.m_IconName))
        {
            m_Icon.spriteName = achievData.m_IconName;
        }
    }
}
