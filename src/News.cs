/*
 * Shows localized HTML news on a PowerUI WorldUI panel attached to this object, built once on
 * first enable or on a test request. NewsHelper limits how often URLs can be opened.
 */
using UnityEngine;
using PowerUI;

public class News : MonoBehaviour 
{
	public bool          InputEnabled;
	public TextAsset     WebNewsEng;
	public TextAsset     WebNewsRus;
	public TextAsset     WebNewsTest;

	public GameObject    m_Root;
	public Camera        m_CameraFor3DInput;

	private WorldUI  ui;

	private bool Inited = false;
	

    /// <summary>
    /// Inited makes Init run only once, however often the object is re-enabled.
    /// </summary>
    private void OnEnable()
    {
        if (Inited)
            return;
        Inited = true;
        Init();
    }

	private void Init()
	{
		ui = new WorldUI ("TVScreenContent");
		ui.Layer = 16;
		PowerUI.Input.CameraFor3DInput = m_CameraFor3DInput;
		ui.SetDimensions( 500, 350);
		ui.SetResolution( 210, 210 );
		ui.TextFilterMode = FilterMode.Bilinear;
		//5 Create 3D HTML.
		if( I2.Loc.LocalizationManager.CurrentLanguage == "Russian" )
		{
			// Any language other than Russian gets the English text, and a missing asset leaves
			// the panel empty.
			if (WebNewsRus)
			{
				ui.document.innerHTML = WebNewsRus.text;
			}
		}
		else
		{
			if (WebNewsEng)
			{
				ui.document.innerHTML = WebNewsEng.text;
			}
		}

		ui.transform.parent = transform;
		ui.transform.localRotation = Quaternion.AngleAxis(180, Vector3.up);
		if (InputEnabled)
		{
			UI.WorldInputMode = InputMode.Screen;
		}
	}

	public void ShowTestNews()
	{
		if (Inited == false)
		{
			Inited = true;
			Init();
		}

		ui.document.innerHTML = WebNewsTest.text;
        GE.Navigation.GoToNewsWindow();
	}
}

public static class NewsHelper
{
	private static float m_OpenUrlCanTime = 0;
	private static int m_OpenUrlDelay = 2;

	public static void OperUrl(string url)
	{
		// Opening is refused for 2 seconds after each successful call. The time is measured with
		// realtimeSinceStartup, so time scale does not affect it.
		if (m_OpenUrlCanTime < Time.realtimeSinceStartup) {
			m_OpenUrlCanTime = Time.realtimeSinceStartup + m_OpenUrlDelay;
			Application.OpenURL (url);
		}
	}
}
