/*
 * Tracks a daily allowance of speed-up points taken from friends: the ids already used and a
 * remaining count, both kept in PlayerPrefs. Load restores them and detects a new day, either from
 * the saved IsNewDay flag or from a day-of-month differing from GE.Game.LastRunDay. On a new day
 * it calls Reset, which clears the list and refills the count to 5.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FriendsInterplay : MonoBehaviour 
{
	private const int SpeedUpID      = 4;
    public GameObject ExclPointForButLuck;

	private int m_LastRunDay;

	public int IsNewDay = 1; // 1 - true
	private int m_MaxCounts = 5;
	public int m_Counts = 5;
	public List<string> m_SpeedUpPointsFrendsList = new List<string>();

	public static int NEED_LEVEL = 20;

	public void Init()
	{
		GE.FriendsInterplay = this;
	}

	public bool IsFriendSpeedUpPointsUsed(string friendId)
	{
		foreach(string id in m_SpeedUpPointsFrendsList)
		{
			if(id == friendId)
			{
				return true;
			}
		}
		return false;
	}

	public void StartSpeedUpPointsFromFriend(string friendId)
	{
        int speedUpPoints = GetSpeedUpPointsAmount(GE.GUI.PageSocial.GetFriend(friendId).Level);
		GE.Player.SpeedUpPoints += speedUpPoints;
		m_SpeedUpPointsFrendsList.Add(friendId);
		--m_Counts;
		Save();
		GE.GUI.WindowCustomAward.AwardList.Add( FriendsInterplay.SpeedUpID, speedUpPoints );
		GE.GUI.WindowCustomAward.ShowPage();
	}

    public int GetSpeedUpPointsAmount(int level)
    {
        // m_FriendsSpeedUpCoef is a percentage. A level 10 friend gives 2*10 = 20 points at 100,
        // and 24 points at 120 with the buff enabled.
        float buffAmount = (float)GE.Buffs.m_FriendsSpeedUpCoef/100f;
        int fromFriendWithLevel = 2*level;

        return Mathf.RoundToInt(buffAmount*fromFriendWithLevel);
    }

	public void Load()
	{
		// The list is stored as ids joined by ';'. An empty or missing string leaves the current
		// list untouched.
		string SpeedUpPointsFriendsList = PlayerPrefs.GetString( "FriendsInterplay_Frends", null );
		if(!String.IsNullOrEmpty(SpeedUpPointsFriendsList))
		{
			string[] ids = SpeedUpPointsFriendsList.Split(new []{';'});
			m_SpeedUpPointsFrendsList.Clear();
			foreach(string id in ids)
			{
				m_SpeedUpPointsFrendsList.Add(id);
			}
		}

		m_LastRunDay = GE.Game.LastRunDay;
		IsNewDay = PlayerPrefs.GetInt( "FriendsInterplay_IsNewDay", 1 );
		if (IsNewDay == 0) {
			int currentDay = DateTime.Now.Day;
			if( currentDay != m_LastRunDay )
			{
				IsNewDay = 1;
				m_LastRunDay = currentDay;
			}
		}

		m_Counts = PlayerPrefs.GetInt( "FriendsInterplay_Count", m_MaxCounts );

        ExclPointForButLuck.SetActive(IsNewDay == 1 && GE.Player.Level >= NEED_LEVEL);

		if( IsNewDay == 1 )
		{
			Reset();
		}
	}

	public void Save()
	{

		int currentDay = DateTime.Now.Day;
		// Only the day of the month is compared. A change of day sets IsNewDay, and the next Load
		// acts on that flag by calling Reset.
		if( currentDay != m_LastRunDay )
		{
			IsNewDay = 1;
			m_LastRunDay = currentDay;
		}

		PlayerPrefs.SetInt( "FriendsInterplay_IsNewDay", IsNewDay );

		string[] Friends = new string[m_SpeedUpPointsFrendsList.Count];
		for(int i=0; i<m_SpeedUpPointsFrendsList.Count; ++i)
		{
			Friends[i] = m_SpeedUpPointsFrendsList[i];
		}
		PlayerPrefs.SetString( "FriendsInterplay_Frends", string.Join( ";", Friends ));
		PlayerPrefs.SetInt( "FriendsInterplay_Count", m_Counts );

	}

	public void Reset()
	{
		IsNewDay = 0;
		m_SpeedUpPointsFrendsList.Clear();
		m_Counts = m_MaxCounts;
		Save();
	}


}
