/*
 * Each GUI pass draws an empty, zero-sized text field named by this object's hash code.
 */
using UnityEngine;

public class ConsoleNamedKeyBugFix : MonoBehaviour
{
	void OnGUI()
	{
		var controlName = gameObject.GetHashCode().ToString();
		GUI.SetNextControlName(controlName);
		GUI.TextField(new Rect(0, 0, 0, 0), string.Empty, 0);
	}
}
