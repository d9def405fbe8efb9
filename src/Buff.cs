/*
 * Describes one timed bonus that can be bought. Each Buff holds its type, an enabled flag and the
 * seconds it has left, and answers fixed per-type tables for duration, unlock level, bonus value
 * and ticket cost that BuffManager reads.
 */
using UnityEngine;
using JsonFx.Json;

[System.Serializable]
public enum BuffType
{
	SpecOrders = 0,
	StorageVolume,
	Generator,
	FriendsSpeedUpPoints,
	DigCraft,
	TotalTop,
	Max
}

[System.Serializable]
public class Buff
{
	public BuffType m_BuffType;
	public bool m_Enable;
	/// <summary>
	/// Seconds left while enabled; the constructor sets -1, and ResetTime refills it with
	/// GetMaxTime.
	/// </summary>
	public float FTime;

	public Buff( BuffType buffType )
	{
		m_BuffType = buffType;
		m_Enable = false;
		FTime = -1;
	}

	public int GetMaxTime()
	{
		switch(m_BuffType)
		{
		case BuffType.SpecOrders:
			// 2 * 24 * 3600 is 172800 seconds; the FriendsSpeedUpPoints case triples it to 518400.
			// Max and unlisted values return 0.
			return 2 * 24 * 3600;
		case BuffType.StorageVolume:
			return 2 * 24 * 3600;
		case BuffType.Generator:
			return 2 * 24 * 3600;
		case BuffType.FriendsSpeedUpPoints:
			return 2 * 24 * 3600 * 3;
		case BuffType.DigCraft:
			return 2 * 24 * 3600;
		case BuffType.TotalTop:
			return 2 * 24 * 3600;
		}
		return 0;
	}

	public bool IsAvailable()
	{
		switch(m_BuffType)
		{
		case BuffType.SpecOrders:
			return GE.Player.Level >= 36;
		case BuffType.StorageVolume:
			return GE.Player.Level >= 36;
		case BuffType.Generator:
			return GE.Player.Level >= 36;
		case BuffType.FriendsSpeedUpPoints:
			return GE.Player.Level >= 36;
		case BuffType.DigCraft:
			return GE.Player.Level >= 36;
		case BuffType.TotalTop:
			return GE.Player.Level >= 36;
		}
		return false;
	}

	public void ResetTime()
	{
		FTime = GetMaxTime();
	}

	/// <summary>
	/// Returns the value that BuffManager copies into a coefficient field. It uses the first table
	/// when enabled and the second otherwise; for example, FriendsSpeedUpPoints gives 120 instead
	/// of 100, which FriendsInterplay divides by 100.
	/// </summary>
	public int GetBonusValue()
	{
		if (m_Enable)
		{
			switch( m_BuffType )
			{
			case BuffType.SpecOrders:
				return 2;
			case BuffType.StorageVolume:
				return 50;
			case BuffType.Generator:
				return 2;
			case BuffType.FriendsSpeedUpPoints:
				return 120;
			case BuffType.DigCraft:
				return 20;
			case BuffType.TotalTop:
				return 10;
			}
		}
		else
		{
			switch( m_BuffType )
			{
			case BuffType.SpecOrders:
				return 1;
			case BuffType.StorageVolume:
				return 0;
			case BuffType.Generator:
				return 1;
			case BuffType.FriendsSpeedUpPoints:
				return 100;
			case BuffType.DigCraft:
				return 0;
			case BuffType.TotalTop:
				return 1;
			}
		}
		return 1;
	}

	public int GetCost()
	{
		switch( m_BuffType )
		{
		case BuffType.SpecOrders:
			return 2;
		case BuffType.StorageVolume:
			return 2;
		case BuffType.Generator:
			return 2;
		case BuffType.FriendsSpeedUpPoints:
			return 2;
		case BuffType.DigCraft:
			return 2;
		case BuffType.TotalTop:
			return 2;
		}
		// Max and unlisted values cost 1000000, far above the 2 tickets each listed type costs.
		return 1000000;
	}
}
