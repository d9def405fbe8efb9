/*
 * Fills one luck-pack shop entry from its Index. Indexes 0 to 7 each take a pack size from
 * GE.Const and a fixed free portion. From index 4 up, the entry also shows the speed-up points
 * that come with the pack. The title splits the total into paid and free parts. The price label is
 * written only when Price is set.
 */
using UnityEngine;

public class TGUIItemBuyLuck : MonoBehaviour
{
    public int Index;
    public UILabel LabTValue;
    public UILabel LabTittle;
    public UILabel LabPrice;
    /// <summary>
    /// Starts as "---" and holds whatever string was last assigned. It is shown with PriceCode only
    /// when it is not empty.
    /// </summary>
    public string Price = "---";
    public string PriceCode = string.Empty;
    public int Amount;
    public int AmountFree;
    public GameObject m_SpeedupPointsIcon;
    public UILabel m_SpeedupPointsValue;

    public void UpdateInfo()
    {
        // An Index outside 0 to 7 matches no case, so Amount and AmountFree keep their earlier
        // values.
        switch (Index)
        {
            case 0: Amount = GE.Const.Luck_Bank_1; AmountFree = 0; break;
            case 1: Amount = GE.Const.Luck_Bank_2; AmountFree = 2; break;
            case 2: Amount = GE.Const.Luck_Bank_3; AmountFree = 6; break;

            case 3: Amount = GE.Const.Luck_Bank_4; AmountFree = 15; break;
            case 4:
                Amount = GE.Const.Luck_Bank_5; AmountFree = 35;

                // The icon and points label are optional. Null checks let entries without them
                // still work.
                if (m_SpeedupPointsIcon != null)
                {
                    m_SpeedupPointsIcon.SetActive(true);
                }

                if (m_SpeedupPointsValue != null)
                {
                    m_SpeedupPointsValue.text = GE.Const.Luck_Bank_5_Points.ToString();
                }
                break;
            case 5:
                Amount = GE.Const.Luck_Bank_6;
                AmountFree = 80;

                if (m_SpeedupPointsIcon != null)
                {
                    m_SpeedupPointsIcon.SetActive(true);
                }

                if (m_SpeedupPointsValue != null)
                {
                    m_SpeedupPointsValue.text = GE.Const.Luck_Bank_6_Points.ToString();
                }
                break;

            case 6:
                Amount = GE.Const.Luck_Bank_7; AmountFree = 180;

                if (m_SpeedupPointsIcon != null)
                {
                    m_SpeedupPointsIcon.SetActive(true);
                }

                if (m_SpeedupPointsValue != null)
                {
                    m_SpeedupPointsValue.text = GE.Const.Luck_Bank_7_Points.ToString();
                }
                break;
            case 7:
                Amount = GE.Const.Luck_Bank_8; AmountFree = 400; 

                if (m_SpeedupPointsIcon != null)
                {
                    m_SpeedupPointsIcon.SetActive(true);
                }

                if (m_SpeedupPointsValue != null)
                {
                    m_SpeedupPointsValue.text = GE.Const.Luck_Bank_8_Points.ToString();
                }
                break;
        }

        LabTValue.text = Amount.ToString();

        // The paid part is the total minus the free bonus. Amount 100 with 15 free reads "(85 + 15
        // free)", using the localized word. With no bonus, the title is blank.
        if (AmountFree != 0)
        {
            string captionPiece = I2.Loc.LocalizationManager.GetTermTranslation("Menu/freeExc");

            int paidAmount = Amount - AmountFree;

            LabTittle.text = string.Format("({0} + {1} {2})", paidAmount, AmountFree, captionPiece);    
        }
        else
        {
            LabTittle.text = string.Empty;
        }

        if (!string.IsNullOrEmpty(Price))
        {
            LabPrice.text = Price + " " + PriceCode;
        }
    }
}
