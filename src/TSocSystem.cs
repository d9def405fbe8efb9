/*
 * Central social hub, registered as GE.Soc in Init. It holds the Facebook and VK networks and the
 * selected one, SelNet, and starts logins and shares. It asks the server for the game UID using
 * whichever network's saved login flag is set. It turns loaded friend lists into photo downloads
 * and routes finished downloads to the social page and its subpages by list type. It also grants
 * free-license rewards for friend-count thresholds and for the first share, and keeps UID and
 * UserName in PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;

public class TSocSystem : MonoBehaviour
{
    public TPhotoDownloader PhotoDownloader;

    public ESocNets SelNetType;
    public TBaseSocNetwork SelNet;    
    public FBSocNetwork fb;    
    public TVkSocNetwork vk;

    public string UID = "0";
    public string UserName = string.Empty;
    public string ApplicationLink = "https://play.google.com/store/apps/details?id=com.PelleVel.Amneka";

    /// <summary>
    /// SelNet defaults to VK until SelectSocNet changes it.
    /// </summary>
    public void Init()
    {
        GE.Soc = this;
        GE.Soc.SelNet = GE.Soc.vk;
        LoadUID();
    }

    /// <summary>
    /// Facebook is checked by its SDK session and VK by its saved flag; a network that is already
    /// logged in is not logged in again.
    /// </summary>
    public void LoginToSocNet(ESocNets SocType)
    {
        TBaseSocNetwork SocNet = null;
        switch (SocType)
        {
            case ESocNets.fb:
                if (!FB.IsLoggedIn)
                    SocNet = fb;
                break;
            case ESocNets.vk:
                if (!vk.isUserLoggedIn)
                    SocNet = vk;
                break;
        }
        if (SocNet != null)
            SocNet.Login();
    }
	
    /// <summary>
    /// VK wins when both flags are set. Returns false, with no server call, when neither network
    /// has logged in.
    /// </summary>
    public bool GetUIDFromServer()
    {
        if (vk.isUserLoggedIn)
        {
            GE.Server.GetUID(vk.SocNetID, vk.GetUserID());
            return true;
        }
        else if (fb.isUserLoggedIn)
        {
            GE.Server.GetUID(fb.SocNetID, fb.GetUserID());
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same server call as GetUIDFromServer but with ids given by the caller; both login callbacks
    /// use it.
    /// </summary>
    public void AddSocNetToServer(string SocNetID, string SocUserID)
    {
        GE.Server.GetUID(SocNetID, SocUserID);
    }

    public void LoadUID()
    {
        UID = PlayerPrefs.GetString("UID", "0");
        UserName = PlayerPrefs.GetString("UserName", string.Empty);
    }
    
    /// <summary>
    /// An empty UserName is not written, so the last saved name stays.
    /// </summary>
    public void SaveUID()
    {
        PlayerPrefs.SetString("UID", UID);
        if (!String.IsNullOrEmpty(UserName))
            PlayerPrefs.SetString("UserName", UserName);
    }

    /// <summary>
    /// When the leaders list has fewer than two children, the invite-star button is shown and its
    /// animation restarts; the level is requested either way.
    /// </summary>
    public void OnGetUID()
    {
        if (GE.GUI.PageSocial.SocSubPageLevelLeaders.RootList.childCount < 2)
        {
            GE.GUI.PageSocial.ButSocInviteStar.gameObject.SetActive(true);
            GE.GUI.PageSocial.ButSocInviteStar.ResetToBeginning();
            GE.GUI.PageSocial.ButSocInviteStar.PlayForward();
        }
        GE.Server.GetLevel();
    }

    /// <summary>
    /// FreeLicenseFriends holds the friend count from the previous call and is first raised to
    /// Friends.Length - 1 if lower. It sets the next threshold: 0 gives 1, 1 gives 2, 2-3 give 4,
    /// 4-6 give 7, 7-9 give 10, and higher counts give the next multiple of 5 above (12 gives
    /// 12/5*5+5 = 15). The stored count then becomes Friends.Length. Reaching the threshold grants
    /// one LicenseAutoSend and 4 tickets; for example, a stored 3 with Friends.Length 4 gives
    /// threshold 4 and a reward.
    /// </summary>
    public void FriendWasAdded()
    {
        int NewFriendsCount = GE.GUI.PageSocial.Friends.Length - 1;
        if (GE.Game.FreeLicenseFriends < NewFriendsCount)
            GE.Game.FreeLicenseFriends = NewFriendsCount;
        int FreeLicenseFriendsCount;
        if (GE.Game.FreeLicenseFriends == 0)
            FreeLicenseFriendsCount = 1;
        else if (GE.Game.FreeLicenseFriends == 1)
            FreeLicenseFriendsCount = 2;
        else if (GE.Game.FreeLicenseFriends < 4)
            FreeLicenseFriendsCount = 4;
        else if (GE.Game.FreeLicenseFriends < 7)
            FreeLicenseFriendsCount = 7;
        else if (GE.Game.FreeLicenseFriends < 10)
            FreeLicenseFriendsCount = 10;
        else FreeLicenseFriendsCount = GE.Game.FreeLicenseFriends / 5 * 5 + 5;
        int NewFriendsLength = GE.GUI.PageSocial.Friends.Length;
        GE.Game.FreeLicenseFriends = NewFriendsLength;
        GE.Game.Save();
        if (NewFriendsLength >= FreeLicenseFriendsCount)
        {
            GE.Player.LicenseAutoSend++;
            GE.Player.Tickets += 4;
            GE.Player.Save();
            GE.Game.SaveGameToServer();
            GE.GUI.PageSocial.ShowPopupGetFreeLicense(true);
        }
        GE.GA.LogEvent("Social", "TotalFriends", NewFriendsLength.ToString(), 1);
        GE.Game.Save();
        GE.Achievs.CheckProgress(AchievType.Friends);
    }

    /// <summary>
    /// Only FindedFriends lists are handled; all other list types are ignored.
    /// </summary>
    public void OnFriendsListLoaded(TSocUserInfo[] Friends, EFriendsLists FriendsList)
    {
        switch (FriendsList)
        {
            case EFriendsLists.FindedFriends:
                GE.GUI.PageSocial.SubPageInvite.Friends = Friends;
                GE.GUI.PageSocial.SubPageInvite.GenerateFriendsList();
                break;
        }
    }

    public void OnPhotoUrlLoaded(TSocUserInfo Friend, EFriendsLists FriendsList, string SocNet)
    {
        GE.Soc.PhotoDownloader.Download(Friend.Photo, FriendsList, Friend.SocID, SocNet);
    }

    /// <summary>
    /// Index gets the SocID and Validation the network id; results come back through OnPhotoLoaded.
    /// </summary>
    public void OnPhotosListLoaded(TSocUserInfo[] Friends, EFriendsLists FriendsList, string SocNet)
    {
        for (int i = 0; i < Friends.Length; i++)
            GE.Soc.PhotoDownloader.Download(Friends[i].Photo, FriendsList, Friends[i].SocID, SocNet);
    }
    
    /// <summary>
    /// Subscribed to DownloadFinished in Start; each list type goes to its own page or subpage.
    /// </summary>
    private void OnPhotoLoaded(object sender, TPhotoDownloaderArgs Args)
    {
        switch (Args.FriendsList)
        {
            case EFriendsLists.Leaderboard:
                GE.GUI.PageSocial.PhotoLoaded( Args);
                break;
            case EFriendsLists.FindedFriends:
                GE.GUI.PageSocial.SubPageInvite.PhotoLoaded(Args);
                break;
            case EFriendsLists.InvitedFriends:
                GE.GUI.PageSocial.SubPageConfirmRequests.PhotoLoaded(Args);
                break;
            case EFriendsLists.InRequests:
                GE.GUI.PageSocial.SubPageInRequests.PhotoLoaded(Args);
                break;
            case EFriendsLists.OutRequests:
                GE.GUI.PageSocial.SubPageOutRequests.PhotoLoaded(Args);
                break;
        }        
    }

    /// <summary>
    /// SelNet is switched before the login check, so it points at the chosen network even if that
    /// login fails.
    /// </summary>
    public void SelectSocNet(ESocNets SocType)
    {
        SelNetType = SocType;
        switch (SocType)
        {
            case ESocNets.fb:
                SelNet = fb;
                if (!fb.isUserLoggedIn)
                {
                    fb.Login();
                }
                break;
            case ESocNets.vk:
                SelNet = vk;
                if (!vk.isUserLoggedIn)
                {
                    vk.Login();
                }
                break;
        }
    }

    /// <summary>
    /// The selected network's id is passed both for the invited user and for the sender.
    /// </summary>
    public void SendInvite(string UserID, string Name)
    {
        GE.Server.AddRequestToFriend(SelNet.SocNetID, UserID, Name, SelNet.SocNetID, SelNet.GetUserID());
    }

    public void SendInviteByCode(string UserCode)
    {
        GE.Server.AddRequestToFriendByCode(UserCode);
    }

    public void SendRequestFindFriends(string NamePart)
    {
        SelNet.SendRequestFindFriends(NamePart);
    }

    /// <summary>
    /// Counters and analytics update before sharing, and the reward coroutine then starts whatever
    /// the share's outcome.
    /// </summary>
    public void Share(ESocNets SocType)
    {
        TBaseSocNetwork SocNet=null;
        switch (SocType)
        {
            case ESocNets.fb:
                SocNet = fb;
                GE.Game.FbShare++;
				GE.GA.LogEvent("Social","FBShare",GE.Game.FbShare.ToString(),1);
                break;
            case ESocNets.vk:
                SocNet = vk;
                GE.Game.VkShare++;
				GE.GA.LogEvent("Social","VkShare",GE.Game.VkShare.ToString(),1);
                break;
        }
        if (SocNet != null)
        {
            SocNet.Share();
            StartCoroutine(Share_GetLicense());
            GE.Game.Save();
        }
    }

    /// <summary>
    /// After 10 seconds it grants the free license once. FreeLicenseDidShare, saved with the game,
    /// stops later shares from paying again.
    /// </summary>
    private IEnumerator Share_GetLicense()
    {
        yield return new WaitForSeconds(10);
        if (!GE.Game.FreeLicenseDidShare)
        {
            GE.Game.FreeLicenseDidShare = true;
            GE.Player.LicenseAutoSend++;
            GE.Player.Tickets += 4;
            GE.Game.Save();
            GE.Player.Save();
            GE.Game.SaveGameToServer();
            GE.GUI.PageSocial.SocSubSocials.Prepare();
            GE.GUI.PageSocial.ShowPopupGetFreeLicense(false);
        }
    }

    public void ShareInFb()
    {        
        Share(ESocNets.fb);
    }

	public void ShareInVk()
	{
        Share(ESocNets.vk);
	}

    void Start()
    {
        PhotoDownloader.DownloadFinished += OnPhotoLoaded;
    }

    public void onLoginSuccess()
    {
        GE.GUI.PageSocial.SocSubSocials.Prepare();
    }

    public void UpdateLevel()
    {
        GE.Server.UpdateLevel();
        GE.GUI.PageSocial.UpdateLevel();
    }

    public void UpdateScore2048()
    {
        GE.Server.UpdateScore2048();
        GE.GUI.PageSocial.UpdateScore2048();
    }

	public void UpdateScoreSnake()
	{
		GE.Game.SaveGameToServer ();
	}   
}
