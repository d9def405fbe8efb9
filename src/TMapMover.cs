/*
 * Moves and zooms the map camera: the mouse wheel adjusts the field of view on every frame, while
 * a pinch or a drag, chosen by DoZoom and DoMove, runs only when DoUpdate is on and
 * GE.Game.FreezMoveTime has run out. Drag and pinch raycast screen points onto
 * GE.Map.MapPlaneCollider and shift GE.Map.RootCam by the change in the hit point, so the map
 * point under the cursor or fingers stays put.
 */
using UnityEngine;

public class TMapMover : MonoBehaviour
{
	public Transform MovedObj;
	
	public bool DoZoom = false;
	public bool JustZoom = false;
	
	public bool DoMove = false;
	
	public bool DoUpdate = false;
	
	public Vector3 lastHitPosition;
	
	void Move ()
	{
		Vector3 mousePos = Input.mousePosition;
		
		Ray ray = GE.Map.Cam.ScreenPointToRay(mousePos);
		RaycastHit hit;
		if (GE.Map.MapPlaneCollider.Raycast(ray, out hit, 100.0f))
		{
			// The plane point under the cursor moved by this delta, so shifting the camera the
			// same way drags the map along; the result is clamped to RangeMoveX and RangeMoveZ.
			Vector3 deltaPos = lastHitPosition - hit.point;
			
			Vector3 newPos = GE.Map.RootCam.localPosition + deltaPos;			
			
			float x = Mathf.Clamp(newPos.x, GE.Const.Map.RangeMoveX.x, GE.Const.Map.RangeMoveX.y);
			float z = Mathf.Clamp(newPos.z, GE.Const.Map.RangeMoveZ.x, GE.Const.Map.RangeMoveZ.y);
			GE.Map.RootCam.localPosition = new Vector3(x, newPos.y, z);

			// stars are scaled
			newPos = new Vector3(GE.Map.RootCam.localPosition.x / 10f, -GE.Map.RootCam.localPosition.z / 10f, GE.Map.CamStarfield.localPosition.z);
			GE.Map.CamStarfield.localPosition = newPos;
			
			// Re-sampling after the move stores the hit in the new camera frame, so the next delta
			// measures only new cursor motion; if the first ray misses, nothing moves.
			ray = GE.Map.Cam.ScreenPointToRay(mousePos);
			GE.Map.MapPlaneCollider.Raycast(ray, out hit, 100.0f);
			lastHitPosition = hit.point;			
		}

	}
	
	private void ZoomMouse()
	{
		float deltaZoom = Input.GetAxis("Mouse ScrollWheel");
		
		if (Mathf.Abs(deltaZoom) > 0.001f)
		{
			float newFOV = GE.Map.Cam.fieldOfView - deltaZoom * GE.Const.Map.CamZoomSpeedMouseWell;
			
			GE.Map.Cam.fieldOfView = Mathf.Clamp(newFOV, GE.Const.Map.CamFOVMin, GE.Const.Map.CamFOVMax);
		}
	}
	
	private void ZoomMultiTouch()
	{
		// dist/len between points
		float deltaZoom;
		Vector2 dx = new Vector2(0, 0);
		
		if (JustZoom)
		{
			deltaZoom = 0;
		}
		else
		{
			dx = Input.GetTouch(1).position - Input.GetTouch(0).position;
			// Subtracting each deltaPosition gives last frame's finger separation; spreading the
			// fingers makes deltaZoom positive, lowering the FOV.
			Vector2 dx0 = Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition - (Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition);
			deltaZoom = dx.magnitude - dx0.magnitude;
		}
		
		if (!JustZoom)
		{
			if (Mathf.Abs(deltaZoom) > 0.001f)
			{
				// calc zoom point in real screen coordinates
				Vector2 zoomPoint = Input.GetTouch(1).position - dx / 2;
				// convert to game point
				RaycastHit hit;
				Ray ray = GE.Map.Cam.ScreenPointToRay(zoomPoint);
				GE.Map.MapPlaneCollider.Raycast(ray, out hit, 100.0f);
			
				// change zoom
				float newFOV = GE.Map.Cam.fieldOfView - deltaZoom * GE.Const.Map.CamZoomSpeedPinch;
				GE.Map.Cam.fieldOfView = Mathf.Clamp(newFOV, GE.Const.Map.CamFOVMin, GE.Const.Map.CamFOVMax);
			
			
				// correct zoom point by calc game position
				ray = GE.Map.Cam.ScreenPointToRay(zoomPoint);
				RaycastHit hit2;
				GE.Map.MapPlaneCollider.Raycast(ray, out hit2, 100.0f);
			
				Vector3 delta = hit2.point - hit.point;
			
				Vector3 pos = GE.Map.RootCam.localPosition;
				GE.Map.RootCam.localPosition = new Vector3(pos.x - delta.x, pos.y, pos.z - delta.z);	
			}
		}
		else
		{
			// While JustZoom is set no zoom is applied; the flag is cleared, so the pinch acts
			// from the next frame.
			JustZoom = false;	
		}
	}
	
	void Update()
	{		
		ZoomMouse();
		
		if (!DoUpdate) 
			return;
		
		if (GE.Game.FreezMoveTime > 0.001f) 
			return;
		
		if (DoZoom)
		{
			ZoomMultiTouch ();
		}
		else if (DoMove)
		{
			Move();
		}
	}
}
