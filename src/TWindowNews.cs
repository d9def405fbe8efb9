/*
 * Wraps a news panel: Prepare activates the root of m_NewsObj, HidePage deactivates the window and
 * that root together, and OK also hides ExclamPoint.
 */
using UnityEngine;

public class TWindowNews : TBasePage 
{
    public News m_NewsObj;
    public GameObject ExclamPoint;


    /// <summary>
    /// Hide page and pause.
    /// </summary>
    public override void HidePage()
    {
        gameObject.SetActive(false);
        m_NewsObj.m_Root.SetActive(false);
    }




    public override void Prepare()
    {
        m_NewsObj.m_Root.SetActive(true);
    }




    public void ButOkClick()
    {
        HidePage();
        ExclamPoint.SetActive(false);
    }
}
