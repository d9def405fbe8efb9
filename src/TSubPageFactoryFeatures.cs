/*
 * Drives the selected factory's three feature buttons (energy need, produce time, produce amount),
 * each showing its current and next value, its step count and a progress bar. UpdateAll refreshes
 * all three buttons from GE.Map.SelCell.Factory. A button click fills the description window for
 * one feature. Both hide methods close that window along with the panel.
 */
using I2.Loc;
using UnityEngine;

public class TSubPageFactoryFeatures : MonoBehaviour {

	public Transform ButsRoot;
	public Transform FeatureDescrWindow;

	public TweenPosition PanelTween;

	/// <summary>
	/// Index 1, 2 and 3 pick energy, produce time and produce amount. tmpFeature starts as the
	/// energy feature, so any other index leaves the texts as they were and the steps line shows
	/// the energy feature's steps.
	/// </summary>
	public void ButFuatureClick (int Index) {

		FeatureDescrWindow.gameObject.SetActive(true);
		TFactoryFeature tmpFeature = GE.Map.SelCell.Factory.FeatureNeedEnergy;
		switch (Index) {
			case 1:	tmpFeature = GE.Map.SelCell.Factory.FeatureNeedEnergy;
					FeatureDescrWindow.FindChild("Content/Descr").GetComponent<UILabel>().text = LocalizationManager.GetTermTranslation("Volume text/Feature energy descr");
					FeatureDescrWindow.FindChild("Content/Cur value").GetComponent<UILabel>().text = "-" + tmpFeature.CurValue;
					FeatureDescrWindow.FindChild("Content/Next value").GetComponent<UILabel>().text = "-" + tmpFeature.NextValue;
					FeatureDescrWindow.FindChild("Content/Action descr").GetComponent<UILabel>().text = LocalizationManager.GetTermTranslation("Menu/Action: energy feature");
					break;
			case 2: tmpFeature = GE.Map.SelCell.Factory.FeatureProduceTime;
					FeatureDescrWindow.FindChild("Content/Descr").GetComponent<UILabel>().text = LocalizationManager.GetTermTranslation("Volume text/Feature produce time descr");
					// Produce-time values are seconds shown through SecToMinSec; energy and time
					// carry "-" as reductions, amount "+" as an addition.
					FeatureDescrWindow.FindChild("Content/Cur value").GetComponent<UILabel>().text = "-" + GE.Gameplay.SecToMinSec(tmpFeature.CurValue);
					FeatureDescrWindow.FindChild("Content/Next value").GetComponent<UILabel>().text = "-" + GE.Gameplay.SecToMinSec(tmpFeature.NextValue);
					FeatureDescrWindow.FindChild("Content/Action descr").GetComponent<UILabel>().text = LocalizationManager.GetTermTranslation("Menu/Action: feature produce time");
					break;
			case 3: tmpFeature = GE.Map.SelCell.Factory.FeatureProduceAmount;
					FeatureDescrWindow.FindChild("Content/Descr").GetComponent<UILabel>().text = LocalizationManager.GetTermTranslation("Volume text/Feature produce amount descr");
					FeatureDescrWindow.FindChild("Content/Cur value").GetComponent<UILabel>().text = "+" + tmpFeature.CurValue;
					FeatureDescrWindow.FindChild("Content/Next value").GetComponent<UILabel>().text = "+" + tmpFeature.NextValue;
					FeatureDescrWindow.FindChild("Content/Action descr").GetComponent<UILabel>().text = LocalizationManager.GetTermTranslation("Menu/Action: feature produce amount");
					break;
		}
		FeatureDescrWindow.FindChild("Content/Steps value").GetComponent<UILabel>().text = tmpFeature.CurStep + " / " + tmpFeature.StepsCount;
	}

	/// <summary>
	/// Plays the panel back; HidePageImmediately instead snaps it to its start.
	/// </summary>
	public void HidePage() {
		FeatureDescrWindow.gameObject.SetActive(false);
		PanelTween.PlayReverse();
	}
	
	public void HidePageImmediately() {
		FeatureDescrWindow.gameObject.SetActive(false);
		PanelTween.ResetToBeginning();
	}

	public void ShowPage() {
		gameObject.SetActive(true);
		
		PanelTween.PlayForward();
	}
	
	/// <summary>
	/// Each feature gets the same layout: current value, next value, step text and progress bar.
	/// </summary>
	public void UpdateAll() {

		TFactoryFeature tmpFeature;
		
		tmpFeature = GE.Map.SelCell.Factory.FeatureNeedEnergy;
		ButsRoot.FindChild("01 But energy/1 Min num").GetComponent<UILabel>().text = "-" + tmpFeature.CurValue;
		ButsRoot.FindChild("01 But energy/2 Max num").GetComponent<UILabel>().text = "-" + tmpFeature.NextValue;
		ButsRoot.FindChild("01 But energy/Progress Bar/3 Steps").GetComponent<UILabel>().text = tmpFeature.CurStep + " / " + tmpFeature.StepsCount;
		// The value is CurStep / StepsCount: step 2 of 5 gives 1/5 * 2 = 0.4. numberOfSteps is
		// StepsCount + 1, so the slider snaps to positions 0 through StepsCount, six positions for
		// five steps.
		ButsRoot.FindChild("01 But energy/Progress Bar").GetComponent<UISlider>().value = 1f / tmpFeature.StepsCount * tmpFeature.CurStep;
		ButsRoot.FindChild("01 But energy/Progress Bar").GetComponent<UISlider>().numberOfSteps = tmpFeature.StepsCount + 1;
		
		tmpFeature = GE.Map.SelCell.Factory.FeatureProduceTime;
		ButsRoot.FindChild("02 But produce time/1 Min num").GetComponent<UILabel>().text = "-" +GE.Gameplay.SecToMinSec(tmpFeature.CurValue);
		ButsRoot.FindChild("02 But produce time/2 Max num").GetComponent<UILabel>().text = "-" + GE.Gameplay.SecToMinSec(tmpFeature.NextValue);
		ButsRoot.FindChild("02 But produce time/Progress Bar/3 Steps").GetComponent<UILabel>().text = tmpFeature.CurStep + " / " + tmpFeature.StepsCount;
		ButsRoot.FindChild("02 But produce time/Progress Bar").GetComponent<UISlider>().value = 1f / tmpFeature.StepsCount * tmpFeature.CurStep;
		ButsRoot.FindChild("02 But produce time/Progress Bar").GetComponent<UISlider>().numberOfSteps = tmpFeature.StepsCount + 1;
		
		tmpFeature = GE.Map.SelCell.Factory.FeatureProduceAmount;
		ButsRoot.FindChild("03 But produce Amount/1 Min num").GetComponent<UILabel>().text = "+" + tmpFeature.CurValue;
		ButsRoot.FindChild("03 But produce Amount/2 Max num").GetComponent<UILabel>().text = "+" + tmpFeature.NextValue;
		ButsRoot.FindChild("03 But produce Amount/Progress Bar/3 Steps").GetComponent<UILabel>().text = tmpFeature.CurStep + " / " + tmpFeature.StepsCount;
		ButsRoot.FindChild("03 But produce Amount/Progress Bar").GetComponent<UISlider>().value = 1f / tmpFeature.StepsCount * tmpFeature.CurStep;
		ButsRoot.FindChild("03 But produce Amount/Progress Bar").GetComponent<UISlider>().numberOfSteps = tmpFeature.StepsCount + 1;
	}
}
