/*
 * Handles one resource row of the order open on the spec-orders page. A click delivers that
 * resource and first accepts the order if it is only enabled.
 */
using UnityEngine;

public class TGUIItemSpecordersPFXItem : MonoBehaviour
{
    public UnityEngine.ParticleRenderer PFX;
    public UILabel LabAmount;
    public GameObject ButBringRes;
    public int OrderResIndex;
    
    public void ButClickBringRes()
    {
        // The order comes from the page's active item, not from a value stored on this row.
        Specorder order = GE.Orders.Orders[GE.GUI.PageSpecOrders.ActiveItemIndex];

        if (order.Status == SpecorderStatus.Enabled)
        {
            order.AcceptOrder();
        }

        order.BringRes(OrderResIndex);
    }
}
