/*
 * Shows one special order's status tile. Sync first hides every status element and then turns on
 * only those for the order's current status from GE.Orders. For an order in progress, it also
 * prints the combined progress over all its resources as a percentage.
 */
using UnityEngine;

public class TGUIItemSpecorder : MonoBehaviour
{
    public GameObject BlackBack;
    public GameObject ExcPoint;
    public GameObject Highlight;
    public GameObject IconLock;
    public GameObject IconOK;
    public int Index;
    public UILabel LabNeedLvl;
    public UILabel LabOrderIndex;
    public UILabel LabText;

    public void Sync()
    {
        BlackBack.SetActive(false);
        IconLock.SetActive(false);
        IconOK.SetActive(false);
        LabNeedLvl.gameObject.SetActive(false);
        LabText.gameObject.SetActive(false);

        switch (GE.Orders.Orders[Index].Status)
        {
            case SpecorderStatus.AccessDenied:
                BlackBack.SetActive(true);
                IconLock.SetActive(true);
                LabNeedLvl.gameObject.SetActive(true);
                break;
            case SpecorderStatus.Complete:
                IconOK.SetActive(true);
                break;

            case SpecorderStatus.Cooldown:
                LabText.gameObject.SetActive(true);
                break;

            // An enabled order keeps the plain tile with nothing extra shown.
            case SpecorderStatus.Enabled:
                break;

            case SpecorderStatus.InProgres:
                LabText.gameObject.SetActive(true);
                int amount = 0;
                int amountNeed = 0;
                
                Specorder specOrd = GE.Orders.Orders[Index];

                for (int i = 0; i < specOrd.Reses.Length; i++)
                {
                    amount += specOrd.Reses[i].Amount;
                    amountNeed += specOrd.Reses[i].AmountNeed;
                }

                // Amounts are summed over all resources before dividing. 30 of 120 gives 25 %, and
                // the int cast truncates, so 2 of 3 gives 66 %. When nothing is needed, the tile
                // shows 100 %.
                int proc = 100;
                if (amountNeed != 0)
                {
                    proc = (int)(((float)amount / (float)amountNeed) * 100);
                }
                else
                {
                    proc = 100;
                }
                LabText.text = proc + " %";
                break;
        }
    }
}
