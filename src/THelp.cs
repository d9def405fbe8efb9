using UnityEngine;

/// <summary>
/// Help overlays, the children of this object; IsShowed is true while one of them is open.
/// </summary>
public class THelp : MonoBehaviour
{
	public bool IsShowed;

	public void Init()
	{
		GE.Help = this;
	}

	public void HideAll()
	{
		foreach (Transform Child in transform)
			Child.gameObject.SetActive(false);
		IsShowed = false;
	}
}
