/*
 * Turns itself off when no target camera is set, and otherwise tracks the current screen height.
 */
using UnityEngine;

public class StarfieldCameraSettings : MonoBehaviour
{

	public Camera TargetCamera;
	private float lastHeight;
	
	void OnEnable()
	{
		if (!TargetCamera)
		{
			Debug.Log("Camera is not set");
			enabled = false;
		}
	}

	void Update()
	{
		if (lastHeight != Screen.height)
		{
			lastHeight = Screen.height;
		}
	}
}
