/*
 * Runs a dig minigame on a 6x6 grid of DigCellData. NextMap clears the grid and scatters rewards,
 * OpenCell spends one of the player's digs to reveal a cell and pay out its content, and Craft
 * turns collected dig resources into new digs. Init must run before the rest, because it registers
 * GE.DigManager and allocates the cells. The grid is kept in PlayerPrefs under "Dig.save" with the
 * same throttled save as BuffManager.
 */
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

public class DigCellData
{
	public bool m_IsOpened;
	/// <summary>
	/// -1 marks an empty cell; ids 1 to 4 are paid out in OpenCell, with 4 being speed-up points.
	/// </summary>
	public int  m_ResId;
	public long m_ResAmount;

	public DigCellData()
	{
	}

	public void SetContent(int resId, long resAmount)
	{
		m_ResId = resId;
		m_ResAmount = resAmount;
	}
}

public class DigManager : MonoBehaviour 
{
	public static int CELLS_SIZE = 6;
	//1 - tickets, 2 - exp, 3 - money
	private static int NEED_RESES_PER_DIG = 100;
	public static int CRAFT_STEPS = 1;
	public static int NEED_LEVEL = 16;

	private bool FDoSave    = false;

	public DigCellData[,] m_Cells;
	public int m_CurCraftStep;

	private float FSaveTime = -1;
	
	public void Init()
	{
		GE.DigManager = this;

		m_Cells = new DigCellData[CELLS_SIZE, CELLS_SIZE];
		for (int i = 0; i < CELLS_SIZE; ++i) {
			for (int j = 0; j < CELLS_SIZE; ++j) {
				m_Cells[i,j] = new DigCellData(){ m_ResId = -1 };
			}
		}
		m_CurCraftStep = 0;
	}

	public int GetNeedResesPerDig()
	{
		// With the DigCraft buff enabled its bonus of 20 gives 80; when the buff is off the bonus
		// is 0, giving 100.
		return (NEED_RESES_PER_DIG - GE.Buffs.m_DigCraftMinus);
	}

	public void ResetCells()
	{
		for (int i = 0; i < CELLS_SIZE; ++i) {
			for (int j = 0; j < CELLS_SIZE; ++j) {
				m_Cells[i,j].SetContent (-1, 0);
				m_Cells[i,j].m_IsOpened = false;
			}
		}
	}

	public void GenerateAwardOnCells()
	{
		// The single ticket cell is placed with no emptiness check, so it relies on ResetCells
		// having emptied the grid first, as NextMap does. Each exp, money and speed-up award then
		// gets up to 10 random picks to find an empty cell; if all ten miss, that award is
		// dropped. At most 7 of each kind are placed, so at most 22 of the 36 cells hold rewards.
		int tryCount = 10;

		//Tickets
		m_Cells[Random.Range(0, DigManager.CELLS_SIZE), Random.Range(0, DigManager.CELLS_SIZE)].SetContent(1, 1);

		//Exp
		long expAmount = GE.Formulas.QuestAwardExp( EQuestType.Nothing, 1, 1) / 4;
		// expAmount is a quarter of the quest award by integer division; for example, 150 gives
		// 37.
		for(int i=0; i<7; ++i)
		{
			for(int q=0; q<tryCount; ++q)
			{
				DigCellData cell = m_Cells[Random.Range(0, DigManager.CELLS_SIZE), Random.Range(0, DigManager.CELLS_SIZE)];
				if( cell.m_ResId < 0)
				{
					cell.SetContent(2, expAmount);
					break;
				}
			}
		}

		//Money
		long moneyAmount = GE.Formulas.QuestAwardMoney( EQuestType.Nothing, 1, 1 ) / 4;
		for(int i=0; i<7; ++i)
		{
			for(int q=0; q<tryCount; ++q)
			{
				DigCellData cell = m_Cells[Random.Range(0, DigManager.CELLS_SIZE), Random.Range(0, DigManager.CELLS_SIZE)];
				if( cell.m_ResId < 0)
				{
					cell.SetContent(3, moneyAmount);
					break;
				}
			}
		}

		//Speed Up Points
		long speedUpPointsAmount = 140;
		for(int i=0; i<7; ++i)
		{
			for(int q=0; q<tryCount; ++q)
			{
				DigCellData cell = m_Cells[Random.Range(0, DigManager.CELLS_SIZE), Random.Range(0, DigManager.CELLS_SIZE)];
				if( cell.m_ResId < 0)
				{
					cell.SetContent(4, speedUpPointsAmount);
					break;
				}
			}
		}
	}

	public void Load()
	{
		string raw = PlayerPrefs.GetString ("Dig.save");
		
		if (raw == string.Empty) {
			return;
		}
				
		JsonReader jsonReader = new JsonReader ();
		
		Dictionary<string,string> ini = jsonReader.Read<Dictionary<string,string>>(raw);
		if (ini == null) {
			return;
		}
				
		ResetCells();
		for(int i=0; i<m_Cells.GetLength(0); ++i)
		{
			for(int q=0; q<m_Cells.GetLength(1); ++q)
			{
				// A cell counts as opened only if its key holds "Y"; a cell with no saved keys
				// gets ResId 0 and amount 0.
				m_Cells[i, q].m_IsOpened = INI.GetValue( ini, "Cell_"+i+"_"+q+"_IsOpened", string.Empty ) == "Y";
				m_Cells[i, q].m_ResId = INI.GetValueInt( ini, "Cell_"+i+"_"+q+"_ResId", 0 );
				m_Cells[i, q].m_ResAmount = INI.GetValueLong( ini, "Cell_"+i+"_"+q+"_ResAmount", 0 );
			}
		}
	}

	public void Save(bool DoSaveImmediately = false)
	{
		if (DoSaveImmediately) {
			SaveImmediately ("Dig.save");
		} else {
			FSave ("Dig.save");
		}
	}
	
	private void FSave(string FileName)
	{
		if(FSaveTime <= 0)
		{
			SaveImmediately(FileName);
		}
		else
		{
			FDoSave    = true;
		}
	}
	
	private void SaveImmediately(string FileName)
	{
		Dictionary<string,string> ini = new Dictionary<string, string> ();
		for(int i=0; i<m_Cells.GetLength(0); ++i)
		{
			for(int q=0; q<m_Cells.GetLength(1); ++q)
			{
				// ResAmount is 0 after a reset, so every cell is written unless its amount is
				// negative.
				if(m_Cells[i, q].m_ResAmount >= 0 )
				{
					if(m_Cells[i, q].m_IsOpened)
					{
						ini["Cell_"+i+"_"+q+"_IsOpened"] = "Y";
					}
					INI.SetValueInt( ini, "Cell_"+i+"_"+q+"_ResId", m_Cells[i, q].m_ResId );
					INI.SetValueLong( ini, "Cell_"+i+"_"+q+"_ResAmount", m_Cells[i, q].m_ResAmount );
				}
			}
		}
		
		JsonWriter w = new JsonWriter ();
		string val = w.Write (ini);
		
		PlayerPrefs.SetString (FileName, val);
		
		FDoSave = false;
		FSaveTime = GE.Const.SaveDelay;
	}

	private void Update()
	{
		if (FSaveTime > 0) {
			FSaveTime -= Time.deltaTime;
			if (FSaveTime <= 0) {
				FSaveTime = 0;
				if (FDoSave) {
					SaveImmediately ("Dig.save");
				}
			}
		}
	}

	public void NextMap()
	{
		ResetCells ();
		GenerateAwardOnCells ();
		Save (false);
	}

	public void OpenCell( int x, int y )
	{
		// A dig is spent even when the cell turns out empty.
		if (GE.Player.Digs<1) {
			return;		
		}
		GE.Player.Digs--;
		DigCellData cell = m_Cells[x, y];
		cell.m_IsOpened = true;
		if (cell.m_ResId > -1) {
			switch(cell.m_ResId)
			{
			//tickets
			case 1:
				GE.Player.Tickets += (int)cell.m_ResAmount;
				GE.Achievs.AddProgress( AchievType.Dig, 1 );
				break;
			//exp
			case 2:
				GE.Player.AddExp(cell.m_ResAmount);
				break;
			//money
			case 3:
				GE.Player.Money += cell.m_ResAmount;
				GE.GUI.PanelTop.UpdateMoney(cell.m_ResAmount, false);
				break;
			//Speed Up Points
			case 4:
				GE.Player.SpeedUpPoints += (int)cell.m_ResAmount;
				break;
			}
			// A rewarded open saves the whole game immediately, while an empty one only queues the
			// dig grid save below.
			GE.Game.SaveImmediately();
			// Only the ticket reward opens the award window.
			if( cell.m_ResId == 1 ){
				GE.GUI.WindowCustomAward.AwardList.Add( cell.m_ResId, cell.m_ResAmount );
				GE.GUI.WindowCustomAward.ShowPage();
			}
		} else {
			Save (false);		
		}
	}

	public void Craft()
	{
		// CRAFT_STEPS is 1, so each call that passes this check yields a dig. For example, with
		// 250 resources and a need of 100, Digs rises by one and 150 resources remain.
		if (GE.Player.DigReses >= GetNeedResesPerDig()) {
			++m_CurCraftStep;
			if( m_CurCraftStep >= CRAFT_STEPS )
			{
				GE.Player.Digs ++;
				GE.Player.DigReses -= GetNeedResesPerDig();
				m_CurCraftStep = 0;
				GE.Player.Save ();
			}
		}
	}
}
