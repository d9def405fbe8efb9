/*
 * Fills a sliding info panel with figures for the factory on the selected map cell and lets the
 * player send that factory's dig resources. The panel slides in and out with a position tween
 * instead of being deactivated.
 */
using UnityEngine;
using I2.Loc;

public class TSubPageFactoryShortDescr : MonoBehaviour
{
	public UILabel LevelLabel;
	public UILabel EnergyLabel;
	public UILabel TimeLabel;
	public UILabel AmountLabel;
	public UILabel PriceResLabel;
	public UILabel DigResLabel;
	public GameObject DigResMaxLabel;
	public GameObject DigResButton;
	public UIButton AutoChargePic;
	public UIButton AutoSendPic;
	public UIButton IncProductionPic;
	public UILabel IncProductionLevel;
	public TweenPosition PanelTween;
	public GameObject AnimPicEnergy;
	
	/// <summary>
	/// Plays the tween backwards. The object stays active.
	/// </summary>
	public void HidePage()
	{
		PanelTween.PlayReverse();
	}

	/// <summary>
	/// Snaps the tween to its start with no animation.
	/// </summary>
	public void HidePageImmediately()
	{
		PanelTween.ResetToBeginning();
	}
	
	/// <summary>
	/// Activated before the tween plays, since a tween on an inactive object would not run.
	/// </summary>
	public void ShowPage()
	{
		gameObject.SetActive(true);
		PanelTween.PlayForward();
	}
	
	public void ButSendDigResesClick()
	{
		// Hidden before sending, so the button cannot be pressed twice.
		DigResButton.SetActive(false);
		
		GE.Map.SelCell.Factory.SendDigReses();
		
		GE.GUI.m_PageDig.StartFlyIcon();
	}

	//	UI

	public void UpdateAll()
	{
		// Only factory cells are shown. For any other cell state the labels keep their previous
		// values.
		if (GE.Map.SelCell.State == TCellState.Factory)
		{
			LevelLabel.text = GE.Map.SelCell.Factory.Level + " " + LocalizationManager.GetTermTranslation("Menu/level");
			UpdateEnergy();
			TimeLabel.text = GE.Gameplay.SecToMinSec(GE.Map.SelCell.Factory.ProduceTime);
			AmountLabel.text = GE.Map.SelCell.Factory.ProduceAmount.ToString();
			PriceResLabel.text = GE.Misc.ShortMoneyText(GE.Formulas.ResPrice(GE.Map.SelCell.Factory.GradeRes));


			// Below the dig level, the send button stays hidden whatever amount the factory holds.
			if (GE.Player.Level >= DigManager.NEED_LEVEL)
			{
				int factorySpecResAmount = GE.Map.SelCell.Factory.SpecResAmount;
				if (factorySpecResAmount > 0)
				{
					DigResButton.SetActive(true);
					DigResLabel.text = factorySpecResAmount.ToString();
				}
				else
					DigResButton.SetActive(false);
				
				// The max marker shows once the stored amount reaches the factory's cap.
				DigResMaxLabel.SetActive(factorySpecResAmount >= TFactory.m_SpecResAmountMax);
			}
			else
				DigResButton.SetActive(false);

			AutoChargePic.normalSprite = GE.Map.SelCell.Factory.AutoCharge ? "Auto charge buyed" : "Auto charge";
			AutoSendPic.normalSprite = GE.Map.SelCell.Factory.AutoSendRes ? "Auto send buyed" : "Auto send";

			// Once the special upgrade reaches its maximum, the "buyed" sprite and the pale label
			// colour are used. Otherwise the yellow colour is used.
			bool isBuyedAll = GE.Map.SelCell.Factory.SpecUpgradeVolume >= TFactory.SpecUpgradeVolumeMax;
			IncProductionPic.normalSprite = isBuyedAll ? "Inc production buyed" : "Inc production";
			IncProductionLevel.text = GE.Map.SelCell.Factory.GetSpecUpgradeVolumeNextLevel().ToString();
			if (isBuyedAll)
				IncProductionLevel.color = new Color(0.81960785f, 0.93333334f, 0.972549f);
			else
				IncProductionLevel.color = new Color(0.9647059f, 0.84705883f, 0.08235294f);
		}
	}
	public void UpdateEnergy()
	{
		EnergyLabel.text = GE.Map.SelCell.Factory.EnergyNeed.ToString();
	}
	
}
