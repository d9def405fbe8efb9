using UnityEngine;
using System;
using System.Collections;
using I2.Loc;
using JsonFx.Json;

[Serializable]
public class VkTokenInfo : EventArgs
{
    public string access_token;
    public int expires_in;
    public string user_id;
    public DateTime tokenRecievedTime;
}

/// <summary>
/// Carries a request and its response to event handlers; FriendsList routes the result to a page.
/// </summary>
[Serializable]
public class TVkResponseArgs : EventArgs
{
    public string request;
    public string response;
    public string Method;
    public EFriendsLists FriendsList;
	public string wwwerror;
}

/// <summary>
/// The VK network (SocNetID "1"). It calls VK's API with GET requests through WWW and routes the
/// replies to GE.Soc and the social pages, as FBSocNetwork routes Facebook's. The API base is the
/// setting VK_API_URL, or VK's own address when that is not set.
/// </summary>
public class TVkSocNetwork : TBaseSocNetwork
{
	/// <summary>
	/// VK application id, set in the inspector.
	/// </summary>
	public string AppID;
	public string Scope = "friends,wall";
	public VkTokenInfo Token = new VkTokenInfo();

	/// <summary>
	/// Saved login flag; the token itself is asked for again by Login at each start.
	/// </summary>
	[SerializeField] private bool _isUserLoggedIn;

	public bool isUserLoggedIn { get { return _isUserLoggedIn; } }

	private string ApiUrl { get { return Environment.GetEnvironmentVariable("VK_API_URL") ?? "https://api.vk.com/"; } }

	// Nothing calls an Init for VK, and the login flag is read before the game starts.
	void Awake()
	{
		SocNetID = "1";
		// The default -1 means the flag was never saved, which counts as logged out.
		_isUserLoggedIn = PlayerPrefs.GetInt("vk_isUserLoggedIn", -1) == 1;
	}

	/// <summary>
	/// Empty until the first successful login stores it.
	/// </summary>
	public override string GetUserID()
	{
		return PlayerPrefs.GetString("vk_user_id", string.Empty);
	}

	public override void Login()
	{
		StartCoroutine(SendRequest("authorize", "client_id=" + AppID + "&scope=" + Scope, LoginCallBack));
	}

	/// <summary>
	/// A reply without a token counts as a failure and shows the offline panel, as for Facebook.
	/// </summary>
	private void LoginCallBack(TVkResponseArgs Args)
	{
		VkTokenInfo NewToken = string.IsNullOrEmpty(Args.wwwerror) ? new JsonReader().Read<VkTokenInfo>(Args.response) : null;
		if (NewToken == null || string.IsNullOrEmpty(NewToken.access_token))
		{
			Debug.Log("Vk login failed: " + Args.wwwerror + " " + Args.response);
			GE.GUI.WindowShortMsg.ShowMessage(EMsgType.Failure, Args.wwwerror);
			GE.GUI.PageSocial.SocSubSocials.ContentVkOffline.SetActive(true);
			return;
		}
		NewToken.tokenRecievedTime = DateTime.Now;
		Token = NewToken;
		// Id and flag are stored before the server call and onLoginSuccess, as FBSocNetwork does.
		PlayerPrefs.SetString("vk_user_id", Token.user_id);
		_isUserLoggedIn = true;
		PlayerPrefs.SetInt("vk_isUserLoggedIn", 1);
		GE.Soc.AddSocNetToServer(SocNetID, Token.user_id);
		GE.Soc.onLoginSuccess();
	}

	public override void SendRequestFindFriends(string NamePart = "")
	{
		StartCoroutine(SendRequest("method/friends.search", "q=" + Uri.EscapeDataString(NamePart) + "&fields=photo_100&access_token=" + Token.access_token, FindFriendsCallBack, EFriendsLists.FindedFriends));
	}

	private void FindFriendsCallBack(TVkResponseArgs Args)
	{
		if (!string.IsNullOrEmpty(Args.wwwerror))
		{
			Debug.Log("Vk " + Args.Method + " error: " + Args.wwwerror);
			return;
		}
		VkReply<VkUserList> Reply = new JsonReader().Read<VkReply<VkUserList>>(Args.response);
		if (Reply.response == null)
		{
			Debug.Log("Vk " + Args.Method + " error: " + Args.response);
			return;
		}
		GE.Soc.OnFriendsListLoaded(ToUserInfo(Reply.response.items), Args.FriendsList);
	}

	public override void SendRequestGetPhotoForFriend(string IDs)
	{
		SendRequestGetUsers(IDs, EFriendsLists.Leaderboard);
	}

	public override void SendRequestGetPhotosForFriends(string IDs)
	{
		SendRequestGetUsers(IDs, EFriendsLists.Leaderboard);
	}

	public override void SendRequestGetPhotosForConfirmRequests(string IDs)
	{
		SendRequestGetUsers(IDs, EFriendsLists.InvitedFriends);
	}

	public override void SendRequestGetPhotosForInRequests(string IDs)
	{
		SendRequestGetUsers(IDs, EFriendsLists.InRequests);
	}

	public override void SendRequestGetPhotosForOutRequests(string IDs)
	{
		SendRequestGetUsers(IDs, EFriendsLists.OutRequests);
	}

	/// <summary>
	/// IDs is a comma-separated id list. Names and photos go to the given list.
	/// </summary>
	private void SendRequestGetUsers(string IDs, EFriendsLists FriendsList)
	{
		StartCoroutine(SendRequest("method/users.get", "user_ids=" + IDs + "&fields=photo_100&access_token=" + Token.access_token, GetUsersCallBack, FriendsList));
	}

	/// <summary>
	/// Photo downloads start for every list; names are updated for the same three lists as for
	/// Facebook.
	/// </summary>
	private void GetUsersCallBack(TVkResponseArgs Args)
	{
		if (!string.IsNullOrEmpty(Args.wwwerror))
		{
			Debug.Log("Vk " + Args.Method + " error: " + Args.wwwerror);
			return;
		}
		VkReply<VkUser[]> Reply = new JsonReader().Read<VkReply<VkUser[]>>(Args.response);
		if (Reply.response == null)
		{
			Debug.Log("Vk " + Args.Method + " error: " + Args.response);
			return;
		}
		TSocUserInfo[] Friends = ToUserInfo(Reply.response);
		GE.Soc.OnPhotosListLoaded(Friends, Args.FriendsList, SocNetID);
		for (int i = 0; i < Friends.Length; i++)
		{
			switch (Args.FriendsList)
			{
				case EFriendsLists.Leaderboard:
					GE.GUI.PageSocial.UpdateName(Friends[i], SocNetID);
					break;
				case EFriendsLists.InvitedFriends:
					GE.GUI.PageSocial.SubPageConfirmRequests.UpdateName(Friends[i], SocNetID);
					break;
				case EFriendsLists.InRequests:
					GE.GUI.PageSocial.SubPageInRequests.UpdateName(Friends[i], SocNetID);
					break;
			}
		}
	}

	/// <summary>
	/// Posts the invite message with the game's link on the invited friend's wall.
	/// </summary>
	public override void SendInviteToWall(string UserID)
	{
		WallPost(UserID, LocalizationManager.GetTermTranslation("Social/To invite message Less 60"));
	}

	/// <summary>
	/// Posts the game's short description with its link on the player's own wall.
	/// </summary>
	public override void Share()
	{
		WallPost(GetUserID(), LocalizationManager.GetTermTranslation("In app purchase/Amneka short descr"));
	}

	private void WallPost(string OwnerID, string Message)
	{
		string Text = Message + " " + GE.Soc.ApplicationLink;
		StartCoroutine(SendRequest("method/wall.post", "owner_id=" + OwnerID + "&message=" + Uri.EscapeDataString(Text) + "&access_token=" + Token.access_token, WallPostCallBack));
	}

	private void WallPostCallBack(TVkResponseArgs Args)
	{
		Debug.Log("Vk " + Args.Method + ": " + Args.wwwerror + " " + Args.response);
	}

	/// <summary>
	/// GETs the API method with its query and hands the reply to CallBack; FriendsList tells which
	/// list the reply is for.
	/// </summary>
	private IEnumerator SendRequest(string Method, string Query, Action<TVkResponseArgs> CallBack, EFriendsLists FriendsList = default(EFriendsLists))
	{
		TVkResponseArgs Args = new TVkResponseArgs();
		Args.Method = Method;
		Args.FriendsList = FriendsList;
		Args.request = ApiUrl + Method + "?" + Query;
		WWW www = new WWW(Args.request);
		yield return www;
		Args.wwwerror = www.error;
		Args.response = www.text;
		CallBack(Args);
	}

	private static TSocUserInfo[] ToUserInfo(VkUser[] Users)
	{
		TSocUserInfo[] Result = new TSocUserInfo[Users.Length];
		for (int i = 0; i < Users.Length; i++)
		{
			Result[i].SocID = Users[i].id.ToString();
			Result[i].FirstName = Users[i].first_name;
			Result[i].LastName = Users[i].last_name;
			Result[i].Photo = Users[i].photo_100;
		}
		return Result;
	}
}

/// <summary>
/// A VK API reply; response is null when VK answers with an error.
/// </summary>
[Serializable]
public class VkReply<T>
{
	public T response;
}

[Serializable]
public class VkUserList
{
	public int count;
	public VkUser[] items;
}

[Serializable]
public class VkUser
{
	public long id;
	public string first_name;
	public string last_name;
	public string photo_100;
}
