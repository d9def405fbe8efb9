/*
 * Runs the options page: a language popup, music and sound sliders, a referral code label and a
 * log text box. The popup's five display names map to LocalizationManager languages in both
 * directions. Start fills the popup and hooks OnValueChange, and Prepare syncs the controls to the
 * current settings.
 */
using UnityEngine;
using I2.Loc;
using System.Collections.Generic;

public class TPageOptions : TBasePage
{
	public UILabel Log;
	public UILabel Log2;
	public UIInput LogInput;

	public UIInput templab;
	
	public UISlider MusicVolume;
	public UISlider SoundsVolume;

	/*
	GERMAN
	FRENCH
	ITALIAN
	RUSSIAN
	ENGLISH
	*/

	public UIPopupList LangList;

	static Dictionary<string, int> TestWords = new Dictionary<string, int>() {{ "sex", 1 }, {"Fuck!", 2}};
	

	static Dictionary<string, int> TestWords2 = new Dictionary<string, int>() { { "Fuck1!", 2 }, { "sex1", 3 } };
	

	public void TempClick()
	{
		// float.TryParse writes 0 when the text is not a number.
		float.TryParse(templab.value, out GE.Const.Map.CamZoomSpeedPinch);
	}

	void Start()
	{
		LangList.items.Clear();
		LangList.items.Add("Deutsch");
		LangList.items.Add("English");
		LangList.items.Add("Français");
		LangList.items.Add("Italiano");
		LangList.items.Add("Русский");

		EventDelegate.Add(LangList.onChange, OnValueChange);
	}

	public void OnValueChange()
	{
		// A value not listed here leaves the language unchanged.
		switch(UIPopupList.current.value)
		{
			case "Deutsch": LocalizationManager.CurrentLanguage = "German"; break;
			case "English": LocalizationManager.CurrentLanguage = "English"; break;
			case "Français": LocalizationManager.CurrentLanguage = "French"; break;
			case "Italiano": LocalizationManager.CurrentLanguage = "Italian"; break;
			case "Русский": LocalizationManager.CurrentLanguage = "Russian"; break;
		}

		// Toggling GUIRoot off and on makes its components rerun OnDisable and OnEnable after the
		// language change.
		GE.GUI.GUIRoot.SetActive(false);
		GE.GUI.GUIRoot.SetActive(true);

		GE.GA.LogEvent("Language", "Select language", LocalizationManager.CurrentLanguage);
	}

	public void OnMusicValueChange()
	{
		GE.Audio.Music.volume = MusicVolume.value;
	}

	public void OnSoundsValueChange()
	{
		GE.Audio.Sounds.volume = SoundsVolume.value;
		// One slider sets the volume of both Sounds and Gererator.
		GE.Audio.Gererator.volume = SoundsVolume.value;
	}





	public GameObject ContentRefCode;
	public UILabel LabRefCode;
	
	public void GoBack()
	{
		GE.Game.Save();
		GE.GUI.ShowPageLast();
	}

	public override void Prepare()
	{
		switch (LocalizationManager.CurrentLanguage)
		{
			case "English"	:	LangList.value = "English"; 	break;
			case "German"	: 	LangList.value = "Deutsch"; 	break;
			case "French"	:	LangList.value = "Français"; 	break;
			case "Italian"	: 	LangList.value = "Italiano"; 	break;
			case "Russian"	: 	LangList.value = "Русский"; 	break;
		}
		
		SoundsVolume.gameObject.SetActive(false);
		
		MusicVolume.value = GE.Audio.Music.volume;
		SoundsVolume.value = GE.Audio.Sounds.volume;
		
		SoundsVolume.gameObject.SetActive(true);


		// An ID below 1, such as UID "0", hides the referral block. Otherwise the block shows
		// B58.EncodeBase58 of the ID.
		int id = int.Parse(GE.Soc.UID);

		if (id < 1) {
			ContentRefCode.SetActive(false);
		} else {
			ContentRefCode.SetActive(true);
			LabRefCode.text = B58.EncodeBase58(id);
		}
	}

	public void ClearLog()
	{
		LogInput.value = string.Empty;
	}

	public void AddLog(string message)
	{
		// Each message is appended on its own line, and ClearLog empties the box.
		LogInput.value += message + "\n";
	}
}
