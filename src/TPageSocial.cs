/*
 * Social page that keeps the Friends array of leaderboard entries and feeds it to the level and
 * 2048 leaderboard subpages and the friends interplay page. GetFriendsCallBack builds the whole
 * array: the server's friend list, then the player, two fixed bots and GE.Game.m_SubBotsCount
 * extra bots. It then requests photos from VK or Facebook. GetFriendInfoCallBack and
 * AddLastBotToFriendsList each append one entry. PhotoLoaded and UpdateName match entries by
 * social network code and ID, while UpdateLevel and UpdateScore2048 rewrite the player's own entry
 * at PlayerIndex.
 */
using UnityEngine;
using System;

public class TPageSocial : TBasePage
{
	//--------------------------------------------------------

	//Боковые кнопки
	public GameObject NavButHighlight;
	public UIToggle ButSocInvite;
	public UIToggle ButSocLogins;
	public UITweener ButSocLoginsStar;
    public UITweener ButSocInviteStar;

	public TSocSubPageInvite SubPageInvite;
	public TSocSubPageConfirmRequests SubPageConfirmRequests;
	public TSocSubPageInRequests SubPageInRequests;
	public TSocSubPageOutRequests SubPageOutRequests;
	public TSocSubSocials SocSubSocials;
	public TSocSubPageLevelLeaders SocSubPageLevelLeaders;
	public TSocSubPage2048Leaders SocSubPage2048Leaders;

	//Твины
	public UITweener PanelTweenBottom;
	public UITweener PanelTweenCenter;

	//скрываемые объекты
	public GameObject m_HideableObjs;

	//--------------------------------------------------------
	//Свойства друзей
	public FullFriendInfo[] Friends;
	/// <summary>
	/// Set once any entry has been added; from then on Prepare stops requesting the friend list and
	/// UpdateLevel and UpdateScore2048 write to Friends.
	/// </summary>
	public bool ListGenerated = false;
	/// <summary>
	/// Equals the server friend count, since the player is placed right after the server friends.
	/// </summary>
	public int PlayerIndex = 0; //потому что не всегда 0-й элемент это я;

	public int CountInRequests = 0;
	public int CountOutRequests = 0;
	public int CountConfirmRequests = 0;

	public GameObject ExcPoint;

	public GameObject PopupFreeLicense;
	public GameObject PopupGetFreeLicense;
	public GameObject PopupGetFreeLicenseItemInvite;
	public GameObject PopupGetFreeLicenseItemShare;

	public UILabel GetFreeLicenseNowFriends;
	public UILabel GetFreeLicenseNeedFriends;
	public UILabel GetFreeLicenseSteps;


    #region bots
	/// <summary>
	/// Names for the extra bots; bot number n uses entry n-1, so at most six extra bots have names.
	/// </summary>
	string[] m_BotNames = new string[] { "Funny bot", "Cool bot", "Crazy bot", "Power bot", "Smart bot", "Mega bot" };
    #endregion

	//------------------------------------------------------------------
	public void ButClickHidePopupFreeLicense()
	{
		PopupFreeLicense.SetActive(false);
	}
	//------------------------------------------------------------------
	public void ButClickHidePopupGetFreeLicense()
	{
		PopupGetFreeLicense.SetActive(false);
	}
	//------------------------------------------------------------------
	public void ButClickShowPopupFreeLicense()
	{
		PopupFreeLicense.SetActive(true);
	}
	//------------------------------------------------------------------
	public void GetFriendInfoCallBack(JsonFullFriendInfo friendInfo)
	{
		ListGenerated = true;
		// Grows Friends by one by copying into a new array, so Friends must already be non-null.
		FullFriendInfo[] friendsOld = Friends;
		int Len = Friends.Length + 1;
		Friends = new FullFriendInfo[Len];
		for (int i = 0; i < friendsOld.Length; i++)
		{
			Friends[i] = friendsOld[i];
		}

		// int.Parse throws if the level or score text is not a whole number.
		int Last = Friends.Length - 1;
		Friends[Last] = new FullFriendInfo
		{
			UID = friendInfo.uid,
			Name = friendInfo.user_name,
			Level = int.Parse(friendInfo.level),
			Score2048 = int.Parse(friendInfo.score_2048),
			SocNet = friendInfo.friend_socnet,
			SocNetID = friendInfo.friend_soc_userid,
			vk_id = friendInfo.vk_id,
			fb_id = friendInfo.fb_id
		};

		SocSubPageLevelLeaders.AddNewFriendItem(Friends[Last]);
		SocSubPage2048Leaders.AddNewFriendItem(Friends[Last]);
		GE.GUI.PageFriendsInterplay.AddNewFriendItem(Friends[Last]);

		// Photo source: SocNet "1" asks VK and "2" asks Facebook, each only when logged in and the
		// ID is not "0"; any other entry with a vk_id other than "0" is tried through VK.
		if (Friends[Last].SocNet == "1")
		{
			if (Friends[Last].SocNetID != "0" && GE.Soc.vk.isUserLoggedIn)
			{
				GE.Soc.vk.SendRequestGetPhotoForFriend(Friends[Last].SocNetID);
			}
		}
		else if (Friends[Last].SocNet == "2")
		{
			if (Friends[Last].SocNetID != "0" && GE.Soc.fb.isUserLoggedIn)
			{
				GE.Soc.fb.SendRequestGetPhotoForFriend(Friends[Last].SocNetID);
			}
		}
		else if (friendInfo.vk_id != "0" && GE.Soc.vk.isUserLoggedIn)
		{
			GE.Soc.vk.SendRequestGetPhotoForFriend(friendInfo.vk_id);
		}
	
		// Subpages are resorted after each added entry.
		SocSubPageLevelLeaders.SortLeaderboard();
		SocSubPage2048Leaders.SortLeaderboard();
		GE.GUI.PageFriendsInterplay.SortFriends();
	}

    public void AddLastBotToFriendsList()
    {
		ListGenerated = true;
		FullFriendInfo[] friendsOld = Friends;
		int Len = Friends.Length + 1;
		Friends = new FullFriendInfo[Len];
		for (int i = 0; i < friendsOld.Length; i++)
		{
			Friends[i] = friendsOld[i];
		}

		int Last = Friends.Length - 1;

		// Expects m_SubBotsCount to already include this bot: with count 2 it gets UID "-5", name
		// m_BotNames[1], level 200 and score 28200.
		int count = GE.Game.m_SubBotsCount;
		int botUID = -3 - count;

		Friends[Last] = new FullFriendInfo
		{
			UID =  botUID.ToString(),
			Name = m_BotNames[count - 1],
			Level = 100 + 50 * count,
			Score2048 = 26200 + 1000 * count
		};

		SocSubPageLevelLeaders.AddNewFriendItem(Friends[Last]);
		SocSubPage2048Leaders.AddNewFriendItem(Friends[Last]);
		GE.GUI.PageFriendsInterplay.AddNewFriendItem(Friends[Last]);

		SocSubPageLevelLeaders.SortLeaderboard();
		SocSubPage2048Leaders.SortLeaderboard();
		GE.GUI.PageFriendsInterplay.SortFriends();
	}

	//------------------------------------------------------------------
	public void GetFriendsCallBack(JsonFullFriendInfo[] friends)
	{
		ListGenerated = true;
		// With 5 server friends and 1 extra bot this is 9 slots: the player at index 5, the fixed
		// bots at 6 and 7, the extra bot at 8.
		int len = friends.Length + 1 + 2 + GE.Game.m_SubBotsCount; //+ 1 для меня, + 2 для ботов
		Friends = new FullFriendInfo[len];

		int i;
		for (i = 0; i < friends.Length; i++)
		{
			Friends[i] = new FullFriendInfo
			{
				UID = friends[i].uid,
				Name = friends[i].user_name,
				Level = int.Parse(friends[i].level),
				Score2048 = int.Parse(friends[i].score_2048),
				SocNet = friends[i].friend_socnet,
				SocNetID = friends[i].friend_soc_userid,
				vk_id = friends[i].vk_id,
				fb_id = friends[i].fb_id
			};
		}

		string vkIds = string.Empty;
		string fbIds = string.Empty;

		PlayerIndex = friends.Length;
		// The player entry gets both social IDs; SocNet stays "0" unless a network is logged in,
		// with VK taking priority over Facebook.
		Friends[PlayerIndex] = new FullFriendInfo
		{
			UID = GE.Soc.UID,
			Level = GE.Player.Level,
			Score2048 = GE.Game2048.ScoreBest,
			Name = (I2.Loc.LocalizationManager.GetTermTranslation("Menu/You", false)),
			fb_id = GE.Soc.fb.GetUserID(),
			vk_id = GE.Soc.vk.GetUserID()
		};

		if (GE.Soc.vk.isUserLoggedIn)
		{
			Friends[PlayerIndex].SocNet = "1";
			Friends[PlayerIndex].SocNetID = GE.Soc.vk.GetUserID();
			Friends[PlayerIndex].vk_id = Friends[PlayerIndex].SocNetID;
		}
		else if (GE.Soc.fb.isUserLoggedIn)
		{
			Friends[PlayerIndex].SocNet = "2";
			Friends[PlayerIndex].SocNetID = GE.Soc.fb.GetUserID();
		}

        int index = friends.Length + 1;
		Friends[index] = new FullFriendInfo
		{
			UID = "-2",
			Level = 19,
			Score2048 = 8100,
			Name = "Newbie bot"
		};

		index++;
		Friends[index] = new FullFriendInfo
		{
			UID = "-3",
			Level = 100,
			Score2048 = 26200,
			Name = "Happy bot"
		};

		// Extra bots continue the UID series after "-3": j = 1 gives "-4", level 150 and score
		// 27200.
		for (int j = 1; j <= GE.Game.m_SubBotsCount; j++)
		{
			index++;

			int count = j;
			int botUID = -3 - count;

			Friends[index] = new FullFriendInfo
			{
				UID = botUID.ToString(),
				Level = 100 + 50 * count,
				Score2048 = 26200 + 1000 * count,
				Name = m_BotNames[count - 1]
			};
		}

		// Builds comma-separated ID lists for one batch photo request per network; bots keep
		// SocNet and vk_id at "0" and are skipped, while the player's entry can be included.
		for (i = 0; i < Friends.Length; i++)
		{
			if (Friends[i].SocNet == "1")
			{
				if (vkIds != string.Empty)
				{
					vkIds += "," + Friends[i].SocNetID;
				}
				else
				{
					vkIds = Friends[i].SocNetID;
				}
			}
			else if (Friends[i].SocNet == "2")
			{
				if (fbIds != string.Empty)
				{
					fbIds += "," + Friends[i].SocNetID;
				}
				else
				{
					fbIds = Friends[i].SocNetID;
				}
			}
			else if (Friends[i].vk_id != "0")
			{
				if (vkIds != string.Empty)
				{
					vkIds += "," + Friends[i].vk_id;
				}
				else
				{
					vkIds = Friends[i].vk_id;
				}
			}
		}

		if (vkIds != string.Empty && GE.Soc.vk.isUserLoggedIn)
		{
			GE.Soc.vk.SendRequestGetPhotosForFriends(vkIds);
		}

		if (fbIds != string.Empty && GE.Soc.fb.isUserLoggedIn)
		{
			GE.Soc.fb.SendRequestGetPhotosForFriends(fbIds);
		}

		SocSubPageLevelLeaders.ShowFriends();
		SocSubPage2048Leaders.ShowFriends();
		GE.GUI.PageFriendsInterplay.ShowFriends();
	}
	//------------------------------------------------------------------
	public void GoToSubPageInvite(int index)
	{
		ButClickHidePopupFreeLicense();
		ButSocInvite.value = true;
		SubPageInvite.Prepare();
		StopTween(ButSocInviteStar);
		// 0, 1 and 2 select code, VK or Facebook invites; any other value, such as -1 from
		// GoToSubPageInviteEmpty, only opens the invite subpage.
		switch (index)
		{
			case 0: SubPageInvite.ButClickSelInCode(); SubPageInvite.ButInviteInCode.value = true; break; //по номеру кода

			case 1: SubPageInvite.ButClickSelSocVK(); SubPageInvite.ButInviteInVk.value = true; break;
			case 2: SubPageInvite.ButClickSelSocFb(); SubPageInvite.ButInviteInFb.value = true; break;
		}


	}
	public void GoToSubPageInviteEmpty() { GoToSubPageInvite(-1); }
	public void GoToSubPageInviteCode() { GoToSubPageInvite(0); }
	public void GoToSubPageInviteVk() { GoToSubPageInvite(1); }
	public void GoToSubPageInviteFb() { GoToSubPageInvite(2); }
	//------------------------------------------------------------------
	public override void HidePage()
	{
		m_HideableObjs.SetActive(false);

		ButClickHidePopupFreeLicense();
		ButClickHidePopupGetFreeLicense();

		NavButHighlight.SetActive(false);
		PanelTweenBottom.PlayReverse();
		PanelTweenCenter.PlayReverse();
	}
	//------------------------------------------------------------------
	public void PhotoLoaded(TPhotoDownloaderArgs Args)
	{
		int len = Friends.Length;
		for (int i = 0; i < len; i++)
		{
			FullFriendInfo item = Friends[i];
			// Every entry whose SocNet equals Args.Validation and whose SocNetID equals Args.Index
			// gets the texture, and both leaderboards are told its index.
			if (item.SocNet == Args.Validation && Friends[i].SocNetID == Args.Index)
			{
				item.Photo = Args.www.texture;

				SocSubPageLevelLeaders.PhotoLoaded(i);
				SocSubPage2048Leaders.PhotoLoaded(i);
			}
		}
	}
	//------------------------------------------------------------------
	public override void Prepare()
	{
		ExcPoint.SetActive(false);
		PopupFreeLicense.SetActive(false);
		PopupGetFreeLicense.SetActive(false);

		// A UID of "0" means no account yet; if GetUIDFromServer returns false the list is built
		// empty, leaving just the player and bots, and the login star is animated.
		if (GE.Soc.UID == "0")
		{
			if (!GE.Soc.GetUIDFromServer())
			{
				GetFriendsCallBack(new JsonFullFriendInfo[] { });
			}

			ButSocLoginsStar.gameObject.SetActive(true);
			ButSocLoginsStar.ResetToBeginning();
			ButSocLoginsStar.PlayForward();
		}
		else if (!ListGenerated)
		{
			GE.Server.GetRequestsCount();
			GE.Server.GetFriends();
		}
		else if (!SubPageInvite.gameObject.activeSelf && SocSubPageLevelLeaders.RootList.childCount < 2)
		{
			ButSocInviteStar.gameObject.SetActive(true);
			ButSocInviteStar.ResetToBeginning();
			ButSocInviteStar.PlayForward();
		}

		UpdateButsNums();
	}
	//------------------------------------------------------------------
	public override void ShowPage()
	{
		NavButHighlight.SetActive(true);
		gameObject.SetActive(true);

		m_HideableObjs.SetActive(true);
		Prepare();

		PanelTweenBottom.gameObject.SetActive(true);
		PanelTweenCenter.gameObject.SetActive(true);

		PanelTweenBottom.PlayForward();
		PanelTweenCenter.PlayForward();


		GE.Soc.fb.CheckTokens();
	}
	//------------------------------------------------------------------
	public void ShowPopupGetFreeLicense(bool isFriendInvite)
	{
		PopupGetFreeLicense.SetActive(true);
		PopupGetFreeLicenseItemInvite.SetActive(isFriendInvite);
		PopupGetFreeLicenseItemShare.SetActive(!isFriendInvite);

		if (isFriendInvite)
		{
			GetFreeLicenseNowFriends.text = GE.Game.FreeLicenseFriends.ToString();
			GetFreeLicenseSteps.text = GE.Game.FreeLicenseFriends + " / " + GE.Game.FreeLicenseFriends;
			GetFreeLicenseNeedFriends.text = GE.Game.FreeLicenseFriends.ToString();
		}
	}
	//------------------------------------------------------------------
	public void StopTween(UITweener tween)
	{
		// Stops the star only by deactivating its object; Prepare reactivates and restarts it when
		// needed.
		tween.gameObject.SetActive(false);
	}
	//------------------------------------------------------------------
	public void UpdateButsNums()
	{
		SubPageConfirmRequests.UpdateItemsCount();
		SubPageInRequests.UpdateItemsCount();
		SubPageOutRequests.UpdateItemsCount();
	}
	//------------------------------------------------------------------
	public void UpdateName(TSocUserInfo userInfo, string socNet)
	{
		int len = Friends.Length;
		for (int i = 0; i < len; i++)
		{
			FullFriendInfo item = Friends[i];
			// Other players' matching entries take the social name and refresh all three subpages.
			// For the player's own entry, GE.Soc.UserName is replaced only when missing or one
			// character long, and only if the joined name is longer than one character. An empty
			// first and last name joins to " ", which is rejected; the accepted name is saved to
			// the server.
			if (item.SocNet == socNet && Friends[i].SocNetID == userInfo.SocID)
			{
				//Если это не я
				if (item.UID != GE.Soc.UID)
				{
					Friends[i].Name = userInfo.FirstName + " " + userInfo.LastName;
					SocSubPageLevelLeaders.UpdateName(i);
					SocSubPage2048Leaders.UpdateName(i);
					GE.GUI.PageFriendsInterplay.UpdateName(i);
				}
				else if (string.IsNullOrEmpty(GE.Soc.UserName) || GE.Soc.UserName.Length < 2)
				{
					string name = userInfo.FirstName + " " + userInfo.LastName;
					if (name.Length > 1)
					{
						GE.Soc.UserName = name;
						GE.Server.SaveUserName();
					}
				}
			}
		}
	}
	//------------------------------------------------------------------
	public void UpdateLevel()
	{
		// Nothing is stored before a list exists; GetFriendsCallBack reads the current level when
		// it builds the player entry.
		if (!ListGenerated) return;

		Friends[PlayerIndex].Level = GE.Player.Level;
		SocSubPageLevelLeaders.RootList.GetChild(PlayerIndex).FindChild("1 Value").GetComponent<UILabel>().text = GE.Player.Level.ToString();
		SocSubPageLevelLeaders.SortLeaderboard();
	}
	//------------------------------------------------------------------
	public void UpdateScore2048()
	{
		if (!ListGenerated) return;

		Friends[PlayerIndex].Score2048 = GE.Game2048.ScoreBest;
		SocSubPage2048Leaders.RootList.GetChild(PlayerIndex).FindChild("1 Value").GetComponent<UILabel>().text = GE.Game2048.ScoreBest.ToString();
		SocSubPage2048Leaders.SortLeaderboard();
	}
	//------------------------------------------------------------------
	public FullFriendInfo GetFriend(string friendId)
	{
		// Linear search by UID that returns the first match, or null when none matches.
		foreach (var friend in Friends)
		{
			if (friend.UID == friendId)
			{
				return friend;
			}
		}

		return null;
	}
}
