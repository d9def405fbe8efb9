/*
 * Page for buying the selected map cell. Prepare, called from ShowPage, computes the price into
 * CellPrice, shows it and shows a lock when money is short. BuyCell later uses that stored price.
 * A successful purchase deducts money, marks the cell ReadyToBuild, saves map and player, grants
 * experience, opens the build page and records quest and analytics progress.
 */
using UnityEngine;

public class TPageSelCellToBuy : TBasePage
{
	//Цена клетки
	public GameObject ObjLock;
	public long CellPrice;
	public UILabel CellPriceLabel;

	//Твины
	public TweenPosition ButPanelTween;

	public GameObject RootHideableObjs;


	//------------------------------------------------------------------
	public override void HidePage()
	{
		ButPanelTween.PlayReverse();
		RootHideableObjs.SetActive(false);

		if (GE.Game.TutorialCompleted)
		{
			GE.GUI.PanelTop.RootHelpBut.SetActive(true);
		}
	}
	//------------------------------------------------------------------
	public override void ShowPage()
	{
		GE.GUI.PanelTop.RootHelpBut.SetActive(false);
		gameObject.SetActive(true);
		Prepare();
		ButPanelTween.gameObject.SetActive(true);
		ButPanelTween.PlayForward();
		RootHideableObjs.SetActive(true);
	}
	//------------------------------------------------------------------
	public void ButBuyLockClick()
	{
		GE.GUI.PanelTop.UpdateMoney(0, true);
		GE.GameMsg.AddMsg(TMessage.NotEnoughMoney);
	}
	//------------------------------------------------------------------
	public void BuyCell()
	{
		// Buying is allowed when the price equals the money; the price is the one cached by
		// Prepare, not recomputed.
		if (CellPrice <= GE.Player.Money)
		{
			GE.Player.BuyedCells++;
			GE.Player.Money = GE.Player.Money - CellPrice;
			GE.Map.SelCell.State = TCellState.ReadyToBuild;
			GE.Map.Save(false);
			GE.Renders.FullRecreateRendersFromCell(GE.Map.SelCell.ID);
			GE.Player.AddExp((int)GE.Formulas.ExpForCellBuy(CellPrice));
			GE.Player.Save(false);
			// Switching pages here leads straight to choosing a factory for the cell just bought.
			GE.GUI.ShowPage(TGuiPageType.SelCellToBuild);
			GE.GUI.PanelTop.UpdateMoney(-CellPrice, false);
			GE.QM.AddProgress(EQuestType.BuyCell, 1, 0);
			GE.GA.LogEvent("Player", "Cell count", GE.Player.BuyedCells + " cells", 1);
		}
		else
		{
			GE.GUI.PanelTop.UpdateMoney(0, true);
			GE.GameMsg.AddMsg(TMessage.NotEnoughMoney);
		}
	}
	//------------------------------------------------------------------
	public override void Prepare()
	{
		CellPrice = GE.Formulas.CellPrice();
		CellPriceLabel.text = GE.Misc.ShortMoneyText(CellPrice) + " ";
		ObjLock.SetActive(CellPrice > GE.Player.Money);
	}
}
