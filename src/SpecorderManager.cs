/*
 * Owns the fixed set of special orders and registers itself as GE.Orders. Init must run first: it
 * gives every order three resource slots and its Index, which Load and GenerateOrder rely on. Load
 * restores each order's status, cooldown, reward and slot values from flat "Order{i}..." keys,
 * read from an INI file for older game versions or from a JSON string in PlayerPrefs otherwise.
 * Saves are throttled: after a write, further requests only set a flag until the SaveDelay timer
 * in Update runs out. Update also ticks every order once per second of unpaused game time.
 */
using System;
using System.Collections.Generic;
using System.Text;
using JsonFx.Json;
using UnityEngine;

public class SpecorderManager : MonoBehaviour
{

	public static int NEED_LEVEL = 10;

	/// <summary>
	/// Hides only the page-level exclamation mark; it is stored under its own PlayerPrefs key,
	/// outside the JSON blob.
	/// </summary>
	public bool DisableNotification = false;
	public Specorder[] Orders;
	
	/// <summary>
	/// Seconds until another write is allowed; -1 at start lets the first deferred save write at
	/// once. FDoSave marks a request made while waiting.
	/// </summary>
	private float FSaveTime = -1;
	private bool FDoSave;
	/// <summary>
	/// Leftover time toward the next one-second order tick.
	/// </summary>
	private float fTime = 1;

	public void Init()
	{
		GE.Orders = this;
		for (int i = 0; i < Orders.Length; i++)
		{
			Specorder orderItem = Orders[i];
			
			// Overrides any inspector value for the cooldown.
			orderItem.CooldownSecs = 600;
			// GenerateOrder writes Reses[0] to Reses[2], so any other length is replaced by three
			// fresh slots, dropping the old entries.
			if (orderItem.Reses.Length != 3)
			{
				orderItem.Reses = new SpecorderResItem[3];
				for (int j = 0; j < orderItem.Reses.Length; j++)
				{
					orderItem.Reses[j] = new SpecorderResItem();
				}
			}
			orderItem.Index = i ;
		}
	} // end Init



	/// <summary>
	/// Reads the older INI-file format; every missing key falls back to 0.
	/// </summary>
	private void FLoad2(string FileName)
	{  
		System.Collections.Generic.Dictionary<string, string> IniData = new System.Collections.Generic.Dictionary<string, string>();
		if (!INI.LoadFromFile(IniData, FileName))
		{
			return;
		}
		for (int i = 0; i < Orders.Length; i++)
		{
			Specorder spo = Orders[i];
			spo.Status = (SpecorderStatus) INI.GetValueInt(IniData, "Order" + i + "Status", 0);
			spo.FCooldownSecs = INI.GetValueInt(IniData, "Order" + i + "FCooldownSecs", 0);
			spo.RewardMoney = INI.GetValueLong(IniData, "Order" + i + "RewardMoney", 0);
			for (int j = 0; j < spo.Reses.Length; j++)
			{
				spo.Reses[j].Amount = INI.GetValueInt(IniData, "Order" + i + "_" + j + "Amount", 0);
				spo.Reses[j].AmountNeed = INI.GetValueInt(IniData, "Order" + i + "_" + j + "AmountNeed", 0);
				spo.Reses[j].Grade = INI.GetValueInt(IniData, "Order" + i + "_" + j + "Grade", 0);
			}
		}
	}

	void FLoad3(string FileName)
	{
		string Stg = PlayerPrefs.GetString(FileName);
		// With nothing stored, the orders keep their scene values.
		if (Stg == string.Empty) 
		{
			return;
		}
		
		JsonReader br = new JsonReader();
		System.Collections.Generic.Dictionary<string, string> IniData = br.Read<System.Collections.Generic.Dictionary<string, string>>(Stg);
		if (IniData == null) 
		{
			return;
		}
		// The notification flag is read only once the stored JSON parses to a dictionary.
		DisableNotification = PlayerPrefs.GetInt("Orders_DisableNotification") == 1 ;
		for (int i = 0; i < Orders.Length; i++)
		{	
			Specorder spo = Orders[i];
			spo.Status = (SpecorderStatus) INI.GetValueInt(IniData, "Order" + i + "Status", 0);
			spo.FCooldownSecs = INI.GetValueInt(IniData, "Order" + i + "FCooldownSecs", 0);
			spo.RewardMoney = INI.GetValueLong(IniData, "Order" + i + "RewardMoney", 0);
			for (int j = 0; j < spo.Reses.Length; j++)
			{
				spo.Reses[j].Amount = INI.GetValueInt(IniData, "Order" + i + "_" + j + "Amount", 0);
				spo.Reses[j].AmountNeed = INI.GetValueInt(IniData, "Order" + i + "_" + j + "AmountNeed", 0);
				spo.Reses[j].Grade = INI.GetValueInt(IniData, "Order" + i + "_" + j + "Grade", 0);
			}
			// Orders still waiting to be accepted get their exclamation marks back after loading.
			if (spo.Status == SpecorderStatus.Enabled)
			{
				GE.Orders.ShowExcPoint(i);				
			}
		}   
	}

	/// <summary>
	/// Example with SaveDelay 2: a save at t=0 writes, saves at t=0.5 and t=1 only set FDoSave, and
	/// Update writes once more at t=2.
	/// </summary>
	void FSave(string FileName)
	{
		if (FSaveTime <= 0)
		{
			SaveImmediately3("Orders.save");
		}
		else
		{
			FDoSave = true;
		}
	}


	public void Load ()
	{
		// The game version chooses between the INI file and the PlayerPrefs string.
		if (GE.Game.Version < TGame.NewVersion)
		{
			FLoad2 ("Orders.save");
		}
		else
		{
			FLoad3 ("Orders.save");
		}
	} // end Load


	/// <summary>
	/// Writes the same key layout the loaders read, but to an INI file.
	/// </summary>
	private void SaveImmediately2(string FileName)
	{
		System.Collections.Generic.Dictionary<string, string> IniData = new System.Collections.Generic.Dictionary<string, string>();
		
		for (int i = 0; i < Orders.Length; i++)
		{
			Specorder spo = Orders[i];
			INI.SetValueInt(IniData, "Order" + i + "Status", ((int)spo.Status));
			INI.SetValueInt(IniData, "Order" + i + "FCooldownSecs", spo.FCooldownSecs);			
			INI.SetValueLong(IniData, "Order" + i + "RewardMoney", spo.RewardMoney);
			for (int j = 0; j < spo.Reses.Length; j++)
			{
				INI.SetValueInt(IniData, "Order" + i + "_" + j + "Amount", spo.Reses[j].Amount);
				INI.SetValueInt(IniData, "Order" + i + "_" + j + "AmountNeed", spo.Reses[j].AmountNeed);
				INI.SetValueInt(IniData, "Order" + i + "_" + j + "Grade", spo.Reses[j].Grade);
			}
		}
		INI.SaveToFile(IniData, FileName);
		FDoSave = false;
		// Starts the wait during which later FSave calls are only flagged.
		FSaveTime = GE.Const.SaveDelay;
	}

	private void SaveImmediately3(string FileName)
	{
		System.Collections.Generic.Dictionary<string, string> IniData = new System.Collections.Generic.Dictionary<string, string>();
		PlayerPrefs.SetInt("Orders_DisableNotification", DisableNotification? 1: 0);
		for (int i = 0; i < Orders.Length; i++)
		{			
			Specorder spo = Orders[i];
			INI.SetValueInt(IniData, "Order" + i + "Status", ((int)spo.Status));
			INI.SetValueInt(IniData, "Order" + i + "FCooldownSecs", spo.FCooldownSecs);			
			INI.SetValueLong(IniData, "Order" + i + "RewardMoney", spo.RewardMoney);
			for (int j = 0; j < spo.Reses.Length; j++)
			{
				INI.SetValueInt(IniData, "Order" + i + "_" + j + "Amount", spo.Reses[j].Amount);
				INI.SetValueInt(IniData, "Order" + i + "_" + j + "AmountNeed", spo.Reses[j].AmountNeed);
				INI.SetValueInt(IniData, "Order" + i + "_" + j + "Grade", spo.Reses[j].Grade);
			}
		}

		JsonWriter wr =  new JsonWriter();		

		// The key/value dictionary is stored as one JSON string under FileName as a PlayerPrefs
		// key.
		string sd = wr.Write(IniData);
		PlayerPrefs.SetString(FileName, sd);
		
		FDoSave = false;
		FSaveTime = GE.Const.SaveDelay;
	}

	/// <summary>
	/// Saves are deferred unless the caller asks for an immediate write.
	/// </summary>
	public void Save(bool DoSaveImmediately = false)
	{
		if (DoSaveImmediately)
		{
			SaveImmediately3("Orders.save");
		}
		else
		{
			FSave("Orders.save");
		}
	}

	public void ShowExcPoint(int OrderIndex)
	{	
		// The page-level mark appears only when the player is on another page and notifications
		// are on; the item mark appears whenever that order is not the selected item, whatever
		// DisableNotification says.
		if (GE.GUI.CurPage != TGuiPageType.SpecOrders)
		{
			if (!DisableNotification)
			{
				GE.GUI.PageSpecOrders.ExcPoint.SetActive(true);
			}
		}
		if (GE.GUI.PageSpecOrders.ActiveItemIndex != OrderIndex)
		{
			GE.GUI.PageSpecOrders.Items[OrderIndex].ExcPoint.SetActive(true);
		}
	}
	

	public void UpdateAccess()
	{
		foreach (Specorder so in Orders)
		{
			// Only locked (AccessDenied) orders unlock, once the player reaches NeedLevel.
			if (so.Status == SpecorderStatus.AccessDenied)
			{
				if (GE.Player.Level >= so.NeedLevel)
				{				
					// GenerateOrder sets Enabled, so each order unlocks only once.
					so.GenerateOrder();
				} 			
			}
		}
	}

	private void Update()
	{
		// The save timer runs before the pause check, so pending saves are still written while the
		// game is paused.
		if (FSaveTime > 0)
		{
			FSaveTime -= Time.deltaTime;
			if (FSaveTime <= 0)
			{
				// Clamping to zero lets the next FSave write at once.
				FSaveTime = 0;
				if (FDoSave)
				{
					SaveImmediately3("Orders.save");
				}
			}
		}
		if (GE.Game.Pause)
		{
			return;
		}		
		fTime -= Time.deltaTime;
		if (fTime >= 0)
		{
			return; 
		}
		// Adding 1 keeps the overshoot: with 0.3 s frames, fTime goes 1, 0.7, 0.4, 0.1, -0.2,
		// ticks, then continues from 0.8. A long frame still gives only one tick.
		fTime += 1;
		foreach (Specorder so in Orders)
		{
			so.Tick();
		}
	}
} // end  class SpecorderManager
