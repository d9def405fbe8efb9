/*
 * Turns presses on the map into modes on GE.Map.MapMover. Two touches select zoom, while a
 * left-button press selects move and records where the pointer ray meets the map plane. Release
 * clears the mode that matches the touch count, and DoUpdate stays true while either mode is on.
 */
using UnityEngine;

public class MoveAndZoomMap : MonoBehaviour
{
    public MoveAndZoomMap()
    {

    }

    protected virtual void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            if (Input.touchCount == 2)
            {
                GE.Map.MapMover.DoZoom = true;
                GE.Map.MapMover.JustZoom = true;
                GE.Map.MapMover.DoMove = false;
            }
            else if (Input.GetMouseButton(0)) //its LeftBut
            {
                GE.Map.MapMover.DoMove = true;
                GE.Map.MapMover.DoZoom = false;

                Ray r = GE.Map.Cam.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                // A miss within 100 units leaves lastHitPosition at its old value.
                if (GE.Map.MapPlaneCollider.Raycast(r, out hit, 100f))                
                    GE.Map.MapMover.lastHitPosition = hit.point;

            }
        }
        else
        {
            if (Input.touchCount == 2)
                GE.Map.MapMover.DoZoom = false;
            else
                GE.Map.MapMover.DoMove = false;
        }

        GE.Map.MapMover.DoUpdate = GE.Map.MapMover.DoZoom || GE.Map.MapMover.DoMove;
    }

}
