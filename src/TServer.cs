using System;
using System.Collections.Generic;
using UnityEngine;
using JsonFx;
using JsonFx.Json;


public class TServer : TBaseServer
    {
	/// <summary>
	/// Guards GetUID against overlapping calls. It is set before the request goes out and cleared
	/// in _GetUIDCallBack on both the failure and the success path, so a GetUID made while one is
	/// pending does nothing.
	/// </summary>
	private bool IsGettingUID = false;

    public TServer()
        {
        }

    public void Init()
        {
        // The built-in address is assigned first, and the GAME_SERVER_URL environment variable
        // replaces it when set. The ?? operator falls back only on null, so a variable set to an
        // empty string still wins.
        ServerUrl = "http://gameserver.example/server/app/";
        ServerUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? ServerUrl;
        GE.Server = this;
        }

    #region GET_UID

    /// <summary>
    /// Links a social-network account to the current uid on the server; the callback takes the
    /// numeric reply as the uid to use from then on.
    /// </summary>
    public void GetUID(string SocNetID, string SocUserID)
	    {
        // Returns silently while a previous GetUID is still waiting for its reply.
        if (IsGettingUID) return;

        // защита, что бы все забегали в свои аккаунты
        IsGettingUID = true; 


        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("uid", GE.Soc.UID);
        sendData.Add("soc_net", SocNetID);
        sendData.Add("soc_user_id", SocUserID);

        SendRequest("game/add_soc_net.php", sendData, _GetUIDCallBack);
        }

    private void _GetUIDCallBack(WWW www)
        {
	    // A failed request, or one that answers no number, leaves the stored UID as it was.
	    if (!string.IsNullOrEmpty(www.error) || !int.TryParse(www.text, out _))
		    {
		    GE.GUI.WindowShortMsg.ShowMessage(EMsgType.CouldNotConnectToServer);
		    IsGettingUID = false;
		    return;
		    }
	    // A stored positive uid that differs from the reply shows PleaseReEnter. For example,
	    // stored "15" with reply "42" shows the message, while stored "0" or "42" does not. The
	    // reply replaces the stored uid in every case that reaches this point.
	    if (int.Parse(GE.Soc.UID) > 0 && GE.Soc.UID != www.text )
		    GE.GUI.WindowShortMsg.ShowMessage(EMsgType.PleaseReEnter);

        // The order is save, then OnGetUID, then clear the guard. The flag stays set until
        // OnGetUID returns, so any GetUID it triggers is ignored.
        GE.Soc.UID = www.text;
        GE.Soc.SaveUID();
	    GE.Soc.OnGetUID();
	    IsGettingUID = false;
        }

    #endregion //GET_UID

    #region SAVE_LOAD


    /// <summary>
    /// Fetches the whole save for the current uid; _GetLevelCallBack also calls it when the
    /// server's level is ahead of the local one.
    /// </summary>
    public void LoadGame()
        {
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("uid", GE.Soc.UID);
        SendRequest("game/load_game.php", sendData, _LoadGameCallBack);
        }

    /// <summary>
    /// On success the JSON reply is decoded into JsonGameSave and applied by ServerSaveLoad before
    /// the current page is redrawn, so the page shows the loaded values. A failed request changes
    /// nothing and shows no message.
    /// </summary>
    private void _LoadGameCallBack(WWW www)
        {
        if (string.IsNullOrEmpty(www.error))
            {
            JsonReader reader = new JsonReader();
            JsonGameSave js = reader.Read<JsonGameSave>(www.text);

            ServerSaveLoad.LoadGameFromJson(js);
            GE.GUI.RefreshCurPage();
            
            GE.GUI.WindowShortMsg.ShowMessage(EMsgType.GameWasLoadedFromServer);
            }
        }

    public void SaveGame(JsonGameSave saveData)
        {
        // Without a uid ("0") nothing is sent: a uid is requested instead, and saveData is not
        // kept here, so the save has to be made again once the uid arrives.
        if (GE.Soc.UID == "0")
            {
            GE.Soc.GetUIDFromServer();
            return;
            }
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("uid", GE.Soc.UID);
	    // The level travels beside the JSON save string; _GetLevelCallBack later compares the
	    // server's level with the local one.
	    sendData.Add("level", GE.Player.Level.ToString());

        JsonWriter writer = new JsonWriter();
        sendData.Add("saves", writer.Write(saveData));
        SendRequest("game/save_game.php", sendData, _SaveGameCallBack);
        }

    private void _SaveGameCallBack(WWW www)
        {
        if (string.IsNullOrEmpty(www.error))
            {
            }
        }
	    
	    
    #endregion //SAVE_LOAD
    

    #region SPEC

    /// <summary>
    /// Fire-and-forget: no callback is passed, so the reply and any error are not looked at.
    /// UpdateScore2048, UpdateLevel and UpdateRating work the same way.
    /// </summary>
    public void SaveUserName()
        {
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("uid", GE.Soc.UID);
        sendData.Add("user_name", GE.Soc.UserName);
        SendRequest("game/update_user_name.php", sendData);
        }

    public void UpdateScore2048()
        {
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("uid", GE.Soc.UID);
        // Sends ScoreBest, the kept best score, rather than a running score.
        sendData.Add("score_2048", GE.Game2048.ScoreBest.ToString());
        SendRequest("game/update_score_2048.php", sendData);
        }

    public void UpdateLevel()
        {
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("uid", GE.Soc.UID);
        sendData.Add("level", GE.Player.Level.ToString());

	    // The name is added only when it has at least two characters. A null, empty or one-letter
	    // name leaves the field out, and the server gets uid and level only.
	    if(!string.IsNullOrEmpty (GE.Soc.UserName) && GE.Soc.UserName.Length > 1)
		sendData.Add("user_name", GE.Soc.UserName);		
		
        SendRequest("game/update_level.php", sendData);
        }

    public void UpdateRating()
        {
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("uid", GE.Soc.UID);
        sendData.Add("rating", GE.Player.Rating.ToString());
        // Unlike in UpdateLevel, the name is sent unfiltered here, even when empty.
        sendData.Add("user_name", GE.Soc.UserName);
        SendRequest("game/update_rating.php", sendData);
        }
    
    // server awards
    public void GetServerAwards()
        {
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("uid", GE.Soc.UID);
        // ref_code is the uid parsed as an int and passed through B58.EncodeBase58, so GE.Soc.UID
        // must be a plain integer string or int.Parse throws. UseRewards builds the same pair.
        sendData.Add("ref_code", B58.EncodeBase58(int.Parse(GE.Soc.UID)));

        SendRequest("game/get_server_awards.php", sendData, _GetServerAwardsCallBack);
        }

    /// <summary>
    /// Reads a reply such as "3:100; 7:5" by removing all spaces and splitting on ';' into "3:100"
    /// and "7:5". Each piece is an award type before the first ':' and an amount after it, giving
    /// {3→100, 7→5}.
    /// </summary>
    private void _GetServerAwardsCallBack(WWW www)
        {
        if (string.IsNullOrEmpty(www.error))
            {
            
            string rewards = www.text;
            // An empty reply or a lone space means no awards: m_AwardsFromServer keeps its earlier
            // contents and UseRewards is not called.
            if (!string.IsNullOrEmpty(rewards) && rewards != " ")
                {
                // парсим
                string[] needles = rewards.Replace(" ", string.Empty).Split(';');
                // A fresh dictionary is made for each non-blank reply, so awards from an earlier
                // call are discarded.
                GE.Game.m_AwardsFromServer = new Dictionary<int, Int64>();
                if (needles != null && needles.Length > 0)
                    {
                    for (int i = 0; i < needles.Length; i++)
                        {
                        int indexOfDel = needles[i].IndexOf(":");
                        // Pieces with no ':' are skipped, including the empty string left by a
                        // trailing ';'.
                        if (indexOfDel == -1) continue;
                        string typeAward = needles[i].Substring(0, indexOfDel);
                        string numAward = needles[i].Substring(indexOfDel + 1);
                        int type = -1;
                        Int64 num = 0;
                        // Entries are dropped when the type or amount fails to parse, the type is
                        // -1 or the amount is 0; for example "x:5", "4:0" and "-1:9" add nothing.
                        // Negative amounts pass, and a type that appears twice makes
                        // Dictionary.Add throw.
                        if (!int.TryParse(typeAward, out type) || !Int64.TryParse(numAward, out num) || type == -1 || num == 0)
                            {
                            continue;
                            }
                        GE.Game.m_AwardsFromServer.Add(type, num);
                        }
                    }


                // m_AwardsFromServer was just assigned, so this always goes on to UseRewards for a
                // non-blank reply, even when every piece was skipped and the dictionary is empty.
                if (GE.Game.m_AwardsFromServer != null) this.UseRewards();
                }
            }
        }

    /// <summary>
    /// Reports the awards as used, sending the same uid and ref_code as GetServerAwards.
    /// GE.Game.UseServerRewards runs only after this server call answers.
    /// </summary>
    public void UseRewards()
    {
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("uid", GE.Soc.UID);
        sendData.Add("ref_code", B58.EncodeBase58(int.Parse(GE.Soc.UID)));

        SendRequest("game/use_server_awards.php", sendData, _UseRewardsCallBack);
    }

    private void _UseRewardsCallBack(WWW www)
    {
        // Only a reply of exactly "1" without an error counts; anything else leaves
        // UseServerRewards uncalled.
        if (string.IsNullOrEmpty(www.error) && www.text == "1")
        {

            GE.Game.UseServerRewards();

        }
    }
    #endregion //SPEC
    

    #region SOCIAL


    public void GetFriends()
        {
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("uid", GE.Soc.UID);
        SendRequest("game/get_friends.php", sendData, _GetFriendsCallBack);
        }

    private void _GetFriendsCallBack(WWW www)
        {
        if (string.IsNullOrEmpty(www.error))
            {
            JsonReader reader = new JsonReader();
            // The reply is a JSON array, passed whole to PageSocial.
            JsonFullFriendInfo[] js = reader.Read<JsonFullFriendInfo[]>(www.text);
            GE.GUI.PageSocial.GetFriendsCallBack(js);
            }
        }

    public void GetFriendInfo(string FriendUID)
        {
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        // The friend's uid, not the current user's, goes in the uid field.
        sendData.Add("uid", FriendUID);
        SendRequest("game/get_friend_info.php", sendData, _GetFriendInfoCallBack);
        }

    private void _GetFriendInfoCallBack(WWW www)
        {
        if (string.IsNullOrEmpty(www.error))
            {
            print(www.text);
            JsonReader reader = new JsonReader();
            JsonFullFriendInfo[] js = reader.Read<JsonFullFriendInfo[]>(www.text);
            // Only the first element is passed on, so the reply must hold at least one entry.
            GE.GUI.PageSocial.GetFriendInfoCallBack(js[0]);
            }
        }

    public void GetRatingFriends()
        {
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("uid", GE.Soc.UID);
        SendRequest("game/get_rating_friends.php", sendData, _GetRatingFriends);
        }

    private void _GetRatingFriends(WWW www)
        {
        if (string.IsNullOrEmpty(www.error))
            {
            JsonReader reader = new JsonReader();
            // The decoded array is stored on PageRating before its callback runs, so
            // GetRatingFriendsCallBack reads FriendsRatings rather than getting it as an argument.
            // _GetRatingTotal does the same with TotalRatings.
            GE.GUI.PageRating.FriendsRatings = reader.Read<JsonRatingOneUser[]>(www.text);
            GE.GUI.PageRating.GetRatingFriendsCallBack();
            }
        }

    public void GetRatingTotal()
        {
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("uid", GE.Soc.UID);
        SendRequest("game/get_rating_total.php", sendData, _GetRatingTotal);
        }

    private void _GetRatingTotal(WWW www)
        {
        if (string.IsNullOrEmpty(www.error))
            {
            JsonReader reader = new JsonReader();
            GE.GUI.PageRating.TotalRatings = reader.Read<JsonRatingOneUser[]>(www.text);
            GE.GUI.PageRating.GetRatingTotalCallBack();
            }
        }

    public void GetInRequestsToFriends()
        {
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("uid", GE.Soc.UID);
        SendRequest("game/get_in_requests.php", sendData, _GetInRequestsToFriendsCallBack);
        }

    private void _GetInRequestsToFriendsCallBack(WWW www)
        {
        if (string.IsNullOrEmpty(www.error))
            {
            JsonReader reader = new JsonReader();
            JsonRequestsToFriends[] js = reader.Read<JsonRequestsToFriends[]>(www.text);
            GE.GUI.PageSocial.SubPageInRequests.GetInRequestsToFriendCallBack(js);
            }
        }

    public void GetLevel()
    {
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("uid", GE.Soc.UID);
        SendRequest("game/get_level.php", sendData, _GetLevelCallBack);
    }

    private void _GetLevelCallBack(WWW www)
    {
        if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
        {
            int num = 0;
            // Loads the server save only when the server's level is strictly higher. With local
            // level 5, a reply of "7" loads, while "5" or "abc" does nothing.
            if (int.TryParse(www.text, out num) && GE.Player.Level < num)           
                LoadGame();           
        }
    }

    public void GetLastNewsDate()
    {
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("uid", GE.Soc.UID);
        SendRequest("game/get_last_news_date.php", sendData, _GetLastNewsDateCallBack);
    }

    /// <summary>
    /// Compares the server's latest news date with the one kept under the PlayerPrefs key
    /// "LasrNewsDate" and turns on the news exclamation mark when they differ. With nothing stored,
    /// the comparison is against DateTime.Now, so a first valid reply nearly always shows the mark.
    /// Nothing here turns the mark off.
    /// </summary>
    private void _GetLastNewsDateCallBack(WWW www)
    {       
        if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
        {
            DateTime curSav = DateTime.Now;
            string value = PlayerPrefs.GetString("LasrNewsDate");
            if (!string.IsNullOrEmpty(value))
            {
                curSav = DateTime.Parse(value);
            }
            DateTime cur = DateTime.Now;
            // An unparsable reply leaves both the stored date and the mark alone.
            if (DateTime.TryParse(www.text, out cur))
            {
                if (curSav != cur)
                {
                    // The date is written with DateTime.ToString, which follows the current
                    // culture, and read back with DateTime.Parse on the next call.
                    PlayerPrefs.SetString("LasrNewsDate", cur.ToString());
                    GE.GUI.WindowNews.ExclamPoint.SetActive(true);
                }
            }
        }
       
    }

    public void GetOutRequestsToFriends()
        {
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("uid", GE.Soc.UID);
        SendRequest("game/get_out_requests.php", sendData, _GetOutRequestsToFriendsCallBack);
        }

    private void _GetOutRequestsToFriendsCallBack(WWW www)
        {
        if (string.IsNullOrEmpty(www.error))
            {
            JsonReader reader = new JsonReader();
            JsonRequestsToFriends[] js = reader.Read<JsonRequestsToFriends[]>(www.text);
            GE.GUI.PageSocial.SubPageOutRequests.GetOutRequestsToFriendCallBack(js);
            }
        }



    public void GetRequestsCount()
        {
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("uid", GE.Soc.UID);
        SendRequest("game/get_requests_counts.php", sendData, _GetRequestsCountCallBack);
        }

    private void _GetRequestsCountCallBack(WWW www)
        {
        if (string.IsNullOrEmpty(www.error))
            {
            JsonReader reader = new JsonReader();
            JsonRequestsCount js = reader.Read<JsonRequestsCount>(www.text);

            // The three counts arrive as strings and are each int.Parse'd; a missing or
            // non-numeric value throws before UpdateButsNums runs.
            GE.GUI.PageSocial.CountInRequests = int.Parse(js.InRequests);
            GE.GUI.PageSocial.CountOutRequests = int.Parse(js.OutRequests);
            GE.GUI.PageSocial.CountConfirmRequests = int.Parse(js.ConfirmRequests);

            GE.GUI.PageSocial.UpdateButsNums();
            }
        }

    public void AddRequestToFriend(string SocNetID, string SocUserID, string Name, string OwnerSocNetID, string OwnerSocUserID)
        {
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("uid", GE.Soc.UID);
        sendData.Add("soc_net", SocNetID);
        sendData.Add("soc_user_id", SocUserID);
        sendData.Add("name", Name);
	    sendData.Add("owner_socnet", OwnerSocNetID);
        sendData.Add("owner_soc_userid", OwnerSocUserID);
        SendRequest("game/add_friend_request.php", sendData, _AddRequestToFriendCallBack);
        }

    private void _AddRequestToFriendCallBack(WWW www)
        {
        GE.GUI.PageSocial.SubPageInvite.SuccessSendRequestToInviteCallBack(www.text);
        }

    public void DelRequestFromFriends(string SocNetID, string SocUserID, string SenderUID)
        {
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        // Same endpoint as DelRequestToFriends, but the uid field carries SenderUID instead of the
        // current uid. The two methods also differ in which sub-page their callback updates.
        sendData.Add("uid", SenderUID);
        sendData.Add("soc_net", SocNetID);
        sendData.Add("soc_user_id", SocUserID);
        SendRequest("game/del_friend_request.php", sendData, _DelRequestFromFriendsCallBack);
        }

    private void _DelRequestFromFriendsCallBack(WWW www)
        {
        // Success requires the reply to be exactly "1". The Lock is hidden after every reply,
        // errors included, so the sub-page is always unlocked again.
        if (www.text == "1")
            {
            GE.GUI.PageSocial.SubPageInRequests.SuccessDelRequestFromFriendsCallBack();
            }

        GE.GUI.PageSocial.SubPageInRequests.Lock.SetActive(false);
        }

    public void DelRequestToFriends(string SocNetID, string SocUserID)
        {
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("uid", GE.Soc.UID);
        sendData.Add("soc_net", SocNetID);
        sendData.Add("soc_user_id", SocUserID);
        SendRequest("game/del_friend_request.php", sendData, _DelRequestToFriendsCallBack);
        }

    private void _DelRequestToFriendsCallBack(WWW www)
        {
        // Same rule as _DelRequestFromFriendsCallBack, applied to the outgoing-requests sub-page.
        if (www.text == "1")
            {
            GE.GUI.PageSocial.SubPageOutRequests.SuccessDelRequestToFriendsCallBack();
            }

        GE.GUI.PageSocial.SubPageOutRequests.Lock.SetActive(false);
        }

    public void GetConfirmRequestsToFriends()
        {
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("uid", GE.Soc.UID);
        SendRequest("game/get_confirm_requests.php", sendData, _GetConfirmRequestsToFriendsCallBack);
        }

    private void _GetConfirmRequestsToFriendsCallBack(WWW www)
        {
        if (string.IsNullOrEmpty(www.error))
            {
            print(www.text);
            JsonReader reader = new JsonReader();
            JsonFullUserInfo[] js = reader.Read<JsonFullUserInfo[]>(www.text);
            GE.GUI.PageSocial.SubPageConfirmRequests.GetConfirmRequestsCallBack(js);
            }
        }

    public void ConfirmRequestToFriend(string friend_uid, string friend_socnet, string friend_soc_userid)
        {
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        // The current user goes in my_uid here rather than uid.
        sendData.Add("my_uid", GE.Soc.UID);
        sendData.Add("friend_uid", friend_uid);
        sendData.Add("friend_socnet", friend_socnet);
        sendData.Add("friend_soc_userid", friend_soc_userid);
        SendRequest("game/confirm_invite.php", sendData, _ConfirmRequestToFriendCallBack);
        }

    private void _ConfirmRequestToFriendCallBack(WWW www)
        {
        GE.GUI.PageSocial.SubPageInRequests.SuccessConfirmRequestFromFriendsCallBack(www.text);
        }

    public void ConfirmInvitedFriend(string friend_uid, string friend_socnet, string friend_soc_userid)
        {
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("my_uid", GE.Soc.UID);
        sendData.Add("friend_uid", friend_uid);
        sendData.Add("friend_socnet", friend_socnet);
        sendData.Add("friend_soc_userid", friend_soc_userid);
        // Sends the same fields as ConfirmRequestToFriend to a different endpoint, and the reply
        // goes to SubPageConfirmRequests.
        SendRequest("game/confirm_that_we_are_added.php", sendData, _ConfirmInvitedFriendCallBack);
        }

    private void _ConfirmInvitedFriendCallBack(WWW www)
        {
        GE.GUI.PageSocial.SubPageConfirmRequests.SuccessConfirmThatFriendAddedCallBack(www.text);
        }


    #endregion SOCIAL

    public void AddRequestToFriendByCode(string RefCode)
        {
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("uid", GE.Soc.UID);
        sendData.Add("name", GE.Soc.UserName);
        sendData.Add("ref_code", RefCode);

        SendRequest("game/add_friend_by_code.php", sendData, _AddRequestToFriendCallBack);
        }

	/// <summary>
	/// Sends one invite from the FriendsInrogress list. Its callback advances FriendsInrogressStep
	/// and calls this method again for the next entry, so the list is sent one request at a time,
	/// each waiting for the previous reply.
	/// </summary>
	public void AddRequestToFriendInFb(string SocNetID, string SocUserID, string Name, string OwnerSocNetID, string OwnerSocUserID)
		{
		Dictionary<string, string> sendData = new Dictionary<string, string>();
		sendData.Add("uid", GE.Soc.UID);
		sendData.Add("soc_net", SocNetID);
		sendData.Add("soc_user_id", SocUserID);
		sendData.Add("name", Name);
		sendData.Add("owner_socnet", OwnerSocNetID);
		sendData.Add("owner_soc_userid", OwnerSocUserID);
		SendRequest("game/add_friend_request.php", sendData, _AddRequestToFriendCallBackInFb);
	}
	
	private void _AddRequestToFriendCallBackInFb(WWW www)
		{
		GE.GUI.PageSocial.SubPageInvite.SuccessSendRequestToInviteCallBack(www.text);

		// A reply of "1" or "2" counts as sent, and that friend's photo is downloaded for the
		// outgoing-requests list. The step is read before it is incremented, so it still points at
		// the friend this reply belongs to.
		if ( www.text == "1" || www.text == "2" )
		{
			int step = GE.Soc.fb.FriendsInrogressStep;
			GE.Soc.PhotoDownloader.Download(GE.Soc.fb.FriendsInrogress[step].photo_url, EFriendsLists.OutRequests, GE.Soc.fb.FriendsInrogress[step].soc_userid, "2");
		}

		// переход к следующему другу
		GE.Soc.fb.FriendsInrogressStep++;
		int num  = GE.Soc.fb.FriendsInrogressStep;

		// With 3 friends, the replies at steps 0 and 1 each send the next invite, and the reply
		// for step 2 moves the step to 3 and shows the invite-dialog button again. The step also
		// advances after a failed reply, so one failure does not stop the chain.
		if ( num < GE.Soc.fb.FriendsInrogress.Count )
		{
			// InProgressUserInfo is set to the next friend before that friend's request goes out.
			GE.GUI.PageSocial.SubPageInvite.InProgressUserInfo =new JsonRequestsToFriends();
			GE.GUI.PageSocial.SubPageInvite.InProgressUserInfo.soc_userid = GE.Soc.fb.FriendsInrogress[num].soc_userid;
			GE.GUI.PageSocial.SubPageInvite.InProgressUserInfo.socnet = "2";
			GE.GUI.PageSocial.SubPageInvite.InProgressUserInfo.user_name = GE.Soc.fb.FriendsInrogress[num].user_name;

			GE.Server.AddRequestToFriendInFb("2", GE.Soc.fb.FriendsInrogress[num].soc_userid, GE.Soc.fb.FriendsInrogress[num].user_name, GE.Soc.SelNet.SocNetID, GE.Soc.SelNet.GetUserID());
		}
		else
		{
			GE.GUI.PageSocial.SubPageInvite.ButShowFbInviteDialog.SetActive(true);
		}
		}

    public void TestRequest()
        {
        // Uses SendSimpleRequest with no form data; the callback only logs the reply text.
        SendSimpleRequest("get_uid.php", _TestCallBack);
        }

    private void _TestCallBack(WWW www)
        {
        Debug.Log(www.text);
        }
    }
