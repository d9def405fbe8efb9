/*
 * Owns one Buff per BuffType, counts their time down and mirrors each buff's bonus into a public
 * coefficient field that other systems read. Init must run first: it registers GE.Buffs, builds
 * the array and fills the coefficients with the disabled values. BuyBuff spends tickets and
 * restarts a buff, and Process, driven by Update or SpendTime, switches off expired buffs. Saves
 * are throttled: a write either happens at once or is flagged and flushed by Update after
 * GE.Const.SaveDelay.
 */
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

public class BuffManager : MonoBehaviour 
{
	public Buff[] m_Buffs;

	public int   m_SpecOrderCoef;
	public int   m_AddStorageVolume;
	public int   m_GeneratorChargeCoef;
	public int   m_FriendsSpeedUpCoef;
	public int   m_DigCraftMinus = 0;
	public int   m_TotalTopCoef = 0;

	private bool FDoSave    = false;
	private float FSaveTime = -1;

	public void Init()
	{
		GE.Buffs = this;
		CreateBuffs ();
		RefreshBuffValues ();
	}

	public void CreateBuffs()
	{
		// The array index equals the enum value, which Load and SaveImmediately rely on for their
		// Buff_<index>_Time keys.
		m_Buffs = new Buff[(int)BuffType.Max];
		for (int i=0; i<m_Buffs.Length; ++i) {
			m_Buffs [i] = new Buff ( (BuffType)i );
		}
	}

	public void RefreshBuffValues()
	{
		for (int i=0; i<m_Buffs.Length; ++i) {
			RefreshBuffValue (m_Buffs [i]);
		}
	}

	public Buff BuyBuff( BuffType buffType )
	{
		for (int i=0; i<m_Buffs.Length; ++i) {
			if( m_Buffs[i].m_BuffType == buffType )
			{
				if( m_Buffs[i].GetCost() > GE.Player.Tickets )
				{
					return null;
				}
				GE.Player.Tickets -= m_Buffs[i].GetCost(); 
				m_Buffs[i].m_Enable = true;
				// Buying a buff that is already enabled restarts it at the full duration rather
				// than adding to the time left.
				m_Buffs[i].ResetTime();
				RefreshBuffValue( m_Buffs[i] );
				Save();
				GE.Player.Save();
				GE.GA.LogEvent("Player","Buy buff",buffType.ToString(),1);
				return m_Buffs[i];
			}
		}
		return null;
	}

	public Buff GetBuff(BuffType buffType)
	{
		for (int i=0; i<m_Buffs.Length; ++i) {
			if( m_Buffs[i].m_BuffType == buffType )
			{
				return m_Buffs[i];
			}
		}
		return null;
	}

	public void ProcessBuffs()
	{
		Process( Time.deltaTime );
	}

	public void SpendTime(float pastTime)
	{
		// Same countdown as ProcessBuffs but for any number of seconds; for example, 3600 takes an
		// hour off every enabled buff in one call.
		Process(pastTime);
	}

	private void Process(float time)
	{
		for( int i=0; i<m_Buffs.Length; ++i ) {
			Buff buff = m_Buffs [i];
			if (buff.m_Enable == false) {
				continue;
			}
			buff.FTime -= time;
			if (buff.FTime < 0) {
				buff.m_Enable = false;
				RefreshBuffValue (buff);
			}
		}
	}

	private void RefreshBuffValue( Buff buff )
	{
		switch (buff.m_BuffType) {
		case BuffType.SpecOrders:
			m_SpecOrderCoef = buff.GetBonusValue ();
			break;
		case BuffType.StorageVolume:
			m_AddStorageVolume = buff.GetBonusValue ();
			// GE.Map can be null; in that case only the coefficient is updated and the base is not
			// recalculated.
			if( GE.Map != null )
			{
				GE.Map.Base.RecalculateCapacityBonus ();
				GE.Map.Base.RecalculateStore ();
			}
			break;
		case BuffType.Generator:
			m_GeneratorChargeCoef = buff.GetBonusValue ();
			if( GE.Map != null )
			{
				GE.Map.Generator.RecalculateChargeBonus ();
			}
			break;
		case BuffType.FriendsSpeedUpPoints:
			m_FriendsSpeedUpCoef = buff.GetBonusValue ();
			break;
		case BuffType.DigCraft:
			m_DigCraftMinus = buff.GetBonusValue ();
			break;
		case BuffType.TotalTop:
			m_TotalTopCoef = buff.GetBonusValue ();
			break;
		}
	}

	public void Load()
	{
		string raw = PlayerPrefs.GetString ("Buffs.save");

		if (raw == string.Empty) {
			return;
		}
		
		JsonReader jsonReader = new JsonReader ();
		
		Dictionary<string,string> ini = jsonReader.Read<Dictionary<string,string>>(raw);
		if (ini == null) {
			return;
		}

		for (int i=0; i<m_Buffs.Length; ++i) {
			m_Buffs[i].m_Enable = false;
			m_Buffs[i].FTime = -1;
		}

		for (int i=0; i<m_Buffs.Length; ++i) {
			m_Buffs[i].FTime = INI.GetValueInt(ini, "Buff_"+i+"_Time", -1);
			// Missing keys read as -1, so only buffs saved with positive time come back enabled.
			m_Buffs[i].m_Enable = m_Buffs[i].FTime > 0;
		}

		RefreshBuffValues();
	}
	public void Save(bool DoSaveImmediately = false)
	{
	   if (DoSaveImmediately) {
			SaveImmediately ("Buffs.save");
	   } else {
			FSave ("Buffs.save");
	   }
	}
	
	private void FSave(string FileName)
	{
	   // A FSaveTime at or below 0 means no write happened in the last SaveDelay seconds, so this
	   // one is written now; otherwise Update writes it later.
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
		for (int i = 0; i < m_Buffs.Length; ++i) {
			if( m_Buffs[i].m_Enable )
			{
				// Only enabled buffs are written, with time truncated to whole seconds; for
				// example, 12.7 becomes 12.
				INI.SetValueInt( ini, "Buff_"+i+"_Time", (int)m_Buffs[i].FTime );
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
				// Clamping to 0 stops the countdown and lets the next FSave write straight away.
				FSaveTime = 0;
				if (FDoSave) {
					SaveImmediately ("Buffs.save");
				}
			}
		}
		ProcessBuffs ();
	}
}
