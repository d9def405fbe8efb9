/*
 * Shows the purchase details for one buff and lets the player buy it. SetContent stores the buff
 * and fills in the ticket cost, the player's current tickets, a localized description and a
 * duration. BuyBuff sends the stored buff's type to GE.Buffs and then refreshes the current GUI
 * page. SetContent must run before BuyBuff, because both read m_Buff.
 */
using UnityEngine;

public class BuyBuffPopup : MonoBehaviour
{
    [SerializeField]
    UILabel m_BuffDescription;
    [SerializeField]
    UILabel m_TimeValue;
    [SerializeField]
    UILabel m_CostTickets;
    [SerializeField]
    UILabel m_CurTickets;

    [SerializeField]
    GameObject m_LockObj;

    Buff m_Buff;

    public void HidePopup()
    {
        gameObject.SetActive(false);
    }

    public void SetContent(Buff buff)
    {
        m_Buff = buff;
        RefreshTickets();
        RefreshDescription();
        RefreshTime();
    }

    public void BuyBuff()
    {
        GE.Buffs.BuyBuff(m_Buff.m_BuffType);
        GE.GUI.RefreshCurPage();
    }

    private void RefreshDescription()
    {
        switch (m_Buff.m_BuffType)
        {
            case BuffType.SpecOrders:
                // The translated term's format placeholder is filled with the fixed value 10.
                m_BuffDescription.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("Menu/Profit x3", false), 10);
                break;
            // StorageVolume, FriendsSpeedUpPoints and DigCraft keep whatever text the label
            // already had, while the default case clears it.
            case BuffType.StorageVolume:
                break;
            case BuffType.Generator:
                m_BuffDescription.text = I2.Loc.LocalizationManager.GetTermTranslation("Buff/Descr_Generator", false);
                break;
            case BuffType.FriendsSpeedUpPoints:
                break;
            case BuffType.DigCraft:
                break;
            case BuffType.TotalTop:
                m_BuffDescription.text = I2.Loc.LocalizationManager.GetTermTranslation("Buff/Descr_TotalTop", false);
                break;
            default:
                m_BuffDescription.text = string.Empty;
                break;
        }

    }

    private void RefreshTickets()
    {
        int cost = m_Buff.GetCost();
        m_CostTickets.text = cost.ToString();
        m_CurTickets.text = GE.Player.Tickets.ToString();

        // The lock shows only when the player has fewer tickets than the cost. With 5 tickets and
        // a cost of 8 it is active; with exactly 8 tickets it is hidden.
        m_LockObj.SetActive(GE.Player.Tickets < cost);
    }

    private void RefreshTime()
    {
        int timeSec = m_Buff.GetMaxTime();

        int days = timeSec / 86400;
        // This is the total number of hours. It is only used when days is 0, so it is then below
        // 24.
        int hours = timeSec / 3600;
        int minutes = (timeSec - hours * 3600) / 60;

        string timeString = "-";

        // Only the largest nonzero unit is shown. For 5400 s, days is 0, hours is 1 and minutes is
        // 30, so only the hours text appears. Under 60 s, the label shows "-".
        if (days > 0)
        {
            timeString = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("Menu/Days:", false), days);
        }
        else if (hours > 0)
        {
            timeString = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("Menu/Hours:", false), hours);
        }
        else if (minutes > 0)
        {
            timeString = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("Menu/Minutes:", false), minutes);
        }

        m_TimeValue.text = timeString;
    }
}
