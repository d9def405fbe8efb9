/*
 * Base page that shows or hides its own object, running the overridable Prepare after each show.
 */
using UnityEngine;


public class TBasePage : MonoBehaviour 
{
	virtual public void HidePage()
	{
		gameObject.SetActive(false);
	}
	
	virtual public void ShowPage()
	{
		gameObject.SetActive(true);
		Prepare();
	}
	
	virtual public void Prepare()
	{
	}
}
