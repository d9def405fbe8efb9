/*
 * Shows, on a tweened panel, how the selected map cell's factory gets its energy need, production
 * time and production amount: each row lists the default value, the player's skill part, the
 * factory feature's part and the total. UpdateAll reads everything afresh from
 * GE.Map.SelCell.Factory and GE.Player on each call, so it needs a cell with a factory selected.
 * ShowPage activates the object before playing the tween forward, and HidePage plays it back.
 */
using I2.Loc;
using UnityEngine;

public class TSubPageFactoryDetailDescr : MonoBehaviour {

	public UILabel LevelLabel;
	public Transform ContentRoot;
	
	public TweenPosition PanelTween;

	public void HidePage() {
		PanelTween.PlayReverse();
	}

	/// <summary>
	/// Snaps the tween to its start without animating.
	/// </summary>
	public void HidePageImmediately() {
		PanelTween.ResetToBeginning();
	}

	public void ShowPage() {
		gameObject.SetActive(true);
		
		PanelTween.PlayForward();
	}

	public void UpdateAll() {
		TFactory tmpFactory = GE.Map.SelCell.Factory;
		LevelLabel.text = tmpFactory.Level + " " + LocalizationManager.GetTermTranslation("Menu/level");
		TFactoryFeature tmpFeature;
		
		tmpFeature = GE.Map.SelCell.Factory.FeatureNeedEnergy;
		ContentRoot.FindChild("1 Energy/1 Value Def").GetComponent<UILabel>().text = tmpFactory.EnergyNeedDef.ToString();
		ContentRoot.FindChild("1 Energy/2 Value player").GetComponent<UILabel>().text = "-" + GE.Player.SkillNeedEnergy.CurValue;
		ContentRoot.FindChild("1 Energy/3 Value build").GetComponent<UILabel>().text = "-" + tmpFeature.CurValue;
		
		ContentRoot.FindChild("1 Energy/4 Value").GetComponent<UILabel>().text = tmpFactory.EnergyNeed.ToString();
		GameObject tmpLabel = ContentRoot.FindChild("1 Energy/1 min value").gameObject;
		// Using <= makes the floor note show when the need is at or below the minimum.
		if (tmpFactory.EnergyNeed <= GE.Const.Factory.MinEnergyNeed) {
			tmpLabel.SetActive(true);
			tmpLabel.GetComponent<UILabel>().text = "(" + LocalizationManager.GetTermTranslation("Sentence part/not less") + " " + GE.Const.Factory.MinEnergyNeed + ")";
		} else {
			tmpLabel.SetActive(false);
		}
		
		
		tmpFeature = GE.Map.SelCell.Factory.FeatureProduceTime;
		ContentRoot.FindChild("2 Produce time/1 Value Def").GetComponent<UILabel>().text = GE.Gameplay.SecToMinSec(tmpFactory.ProduceTimeDef);
		ContentRoot.FindChild("2 Produce time/2 Value player").GetComponent<UILabel>().text = "-" + GE.Gameplay.SecToMinSec(GE.Player.SkillProduceTime.CurValue);
		ContentRoot.FindChild("2 Produce time/3 Value build").GetComponent<UILabel>().text = "-" + GE.Gameplay.SecToMinSec(tmpFeature.CurValue);
		ContentRoot.FindChild("2 Produce time/4 Value").GetComponent<UILabel>().text = GE.Gameplay.SecToMinSec(tmpFactory.ProduceTime);
		tmpLabel = ContentRoot.FindChild("2 Produce time/5 min value").gameObject;
		// Unlike the energy row, this note shows only when the time exactly equals the minimum.
		tmpLabel.SetActive(tmpFactory.ProduceTime == GE.Const.Factory.MinProduceTime);
		if (tmpFactory.ProduceTime == GE.Const.Factory.MinProduceTime) {
			tmpLabel.GetComponent<UILabel>().text = "(" + LocalizationManager.GetTermTranslation("Sentence part/not less") + " " + GE.Gameplay.SecToMinSec(GE.Const.Factory.MinProduceTime) + ")";
		}

		
		tmpFeature = GE.Map.SelCell.Factory.FeatureProduceAmount;
		ContentRoot.FindChild("3 Produce amount/1 Value Def").GetComponent<UILabel>().text = tmpFactory.ProduceAmountDef.ToString();
		ContentRoot.FindChild("3 Produce amount/2 Value player").GetComponent<UILabel>().text = "+" + GE.Player.SkillProduceAmount.CurValue;
		ContentRoot.FindChild("3 Produce amount/3 Value build").GetComponent<UILabel>().text = "+" + tmpFeature.CurValue;
		// This sum is built only to derive the boost part; the total label shows
		// tmpFactory.ProduceAmount. Example: default 10, feature 2, skill 3 and upgrade 5 give 20,
		// and a BoostValue of 12 adds CeilToInt(20 * 12 / 100f) = CeilToInt(2.4) = 3.
		int allProduceAmount = tmpFactory.ProduceAmountDef + tmpFactory.FeatureProduceAmount.CurValue + GE.Player.SkillProduceAmount.CurValue;

		int upgradeProductionValue = tmpFactory.GetSpecUpgradeVolumeValue(tmpFactory.SpecUpgradeVolume);
		allProduceAmount += upgradeProductionValue;
		int boostAmountAddon = Mathf.CeilToInt(allProduceAmount * GE.Player.BoostValue / 100f);
		
		ContentRoot.FindChild("3 Produce amount/4 Value upgrade").GetComponent<UILabel>().text = "+" + upgradeProductionValue;
		ContentRoot.FindChild("3 Produce amount/5 Value boost").GetComponent<UILabel>().text = "+" + boostAmountAddon;
		ContentRoot.FindChild("3 Produce amount/6 Value").GetComponent<UILabel>().text = tmpFactory.ProduceAmount.ToString();
	}

	public void UpdateEnergy() {
		
	}
}
