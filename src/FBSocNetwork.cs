/*
 * Connects the game to Facebook as the social network with id "2". Login takes two steps: FB.Login
 * first, then a Graph request for the player's own id. That second callback stores the id and a
 * logged-in flag in PlayerPrefs, registers the id with the game server through GE.Soc and
 * refreshes the socials page. The other requests ask the Graph API for the id, name and picture of
 * each user in a comma-separated id list, then pass the parsed users to GE.Soc and to the social
 * page chosen by list type. Share posts a feed story, and the invite dialog's reply leads on to
 * the friend-info request.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook;
using System;
using I2.Loc;

public class FBSocNetwork : TBaseSocNetwork
{
    /// <summary>
    /// Permissions passed to FB.Login.
    /// </summary>
    public string Scope = "public_profile,user_friends";
	
    /// <summary>
    /// Both are filled only by GetFriendsInfoAfterInviteCallBack, which clears the list, adds one
    /// entry per returned user and resets the step to 0.
    /// </summary>
    public int FriendsInrogressStep;
    public List<FbFriendInfo> FriendsInrogress = new List<FbFriendInfo>();

    /// <summary>
    /// Serialized copy of the PlayerPrefs key fb_isUserLoggedIn. It becomes true only after the
    /// second login step has stored the user id, not when FB.Login itself succeeds.
    /// </summary>
    [SerializeField] private bool _isUserLoggedIn;

    /// <summary>
    /// Empty until LoginGetIdCallBack has stored an id.
    /// </summary>
    public override string GetUserID()
    {
        return PlayerPrefs.GetString("fb_user_id", string.Empty);
    }

    /// <summary>
    /// SocNetID must be set here because the server calls and GetUIDFromServer read it; the literal
    /// "2" passed elsewhere in this class is the same value. A missing flag key returns -1, so on a
    /// fresh install the flag is false.
    /// </summary>
    public void Init()
    {
        SocNetID = "2";
        FB.Init(OnInit);
        _isUserLoggedIn = PlayerPrefs.GetInt("fb_isUserLoggedIn", -1) == 1;
    }

    private void OnInit()
    {

    }

    /// <summary>
    /// Restores the session. When the saved flag says the player logged in before but the SDK has
    /// no session, the whole two-step login runs again.
    /// </summary>
    public void CheckTokens()
    {
        if (_isUserLoggedIn && !FB.IsLoggedIn)
        {
            Login();
        }
    }

    public bool isUserLoggedIn { get { return _isUserLoggedIn; } }

    public override void Login()
    {
        FB.Login(Scope, LoginCallback); //== Refer Facebook SDK == //
    }

    /// <summary>
    /// Step one of login. On an error or a cancel, the Facebook offline content of the socials page
    /// is shown. Only an active SDK session leads on to fetching the id, and sMsg is only logged.
    /// </summary>
    private void LoginCallback(FBResult result)
    {
        string sMsg;
        if (result.Error != null)
        {
            sMsg = "Error fb Response:\n" + result.Error;
            GE.GUI.WindowShortMsg.ShowMessage(EMsgType.Failure, result.Error);
            GE.GUI.PageSocial.SocSubSocials.ContentFbOffline.SetActive(true);                
        }
        else
        {
            if (!FB.IsLoggedIn)
            {
                sMsg = "Login fb cancelled by Player";
                GE.GUI.PageSocial.SocSubSocials.ContentFbOffline.SetActive(true);
            }
            else
            {
                LoginGetId();                
                sMsg = "Login fb part 1 was successful!";
            }
        }
        Debug.Log(sMsg);
    }

    /// <summary>
    /// Step two: asks the Graph API for the logged-in player's own id.
    /// </summary>
    private void LoginGetId()
    {
        FB.API("me?fields=id", HttpMethod.GET, LoginGetIdCallBack);
    }

    /// <summary>
    /// On success it stores the id and the flag, then calls AddSocNetToServer, which calls
    /// GE.Server.GetUID with this network's id and the user id. It then calls onLoginSuccess, which
    /// prepares the socials page again. An error, a missing id or an empty reply is only logged.
    /// </summary>
    private void LoginGetIdCallBack(FBResult result)
    {
        string sMsg = null;

        if (!String.IsNullOrEmpty(result.Error))
        {
            sMsg = "Error Response:\n" + result.Error;
        }
        else if (!String.IsNullOrEmpty(result.Text))
        {
            // The reply text must parse to a JSON object; the id is read as a string from its "id"
            // key.
            var dict = (Dictionary<string, object>)Facebook.MiniJSON.Json.Deserialize(result.Text);
            if (dict.ContainsKey("id"))
            {
                sMsg = "Login fb part 2 was successful!";
                var fb_user_id = (string)dict["id"];
                PlayerPrefs.SetString("fb_user_id", fb_user_id);
                _isUserLoggedIn = true;
                PlayerPrefs.SetInt("fb_isUserLoggedIn", 1);
                GE.Soc.AddSocNetToServer(SocNetID, fb_user_id);
                GE.Soc.onLoginSuccess();
            }
            else
            {
                sMsg = "Error: not ContainsKey(id)";
            }
        }
        else
        {
            sMsg = "Empty Response\n";
        }
        if (!String.IsNullOrEmpty(sMsg))
        {
            Debug.Log("Fb.ShowFeedDialog " + sMsg);
        }
    }

    /// <summary>
    /// friendsIds is a comma-separated list. The Graph reply to an ids query is one object keyed by
    /// each id: for example, ids "11,22" gives keys "11" and "22", each holding id, name and
    /// picture.
    /// </summary>
    public void GetFriendsInfoAfterInvite(string friendsIds)
    {
        FB.API("?fields=id,name,picture&ids=" + friendsIds, HttpMethod.GET, GetFriendsInfoAfterInviteCallBack);
    }

    public void GetFriendsInfoAfterInviteCallBack(FBResult result)
    {
        string sMsg = null;

        if (!String.IsNullOrEmpty(result.Error))
        {
            sMsg = "Error Response:\n" + result.Error;
        }
        else if (!String.IsNullOrEmpty(result.Text))
        {
            sMsg = "Success Response:\n" + result.Text;
            var dict = (Dictionary<string, object>)Facebook.MiniJSON.Json.Deserialize(result.Text);
            // Clearing first means the list holds only the users of the latest invite reply.
            FriendsInrogress.Clear();
            foreach (var keyvalue in dict)
            {
                var user = (Dictionary<string, object>)keyvalue.Value;
                FbFriendInfo FriendInfo = new FbFriendInfo();
                FriendInfo.soc_userid = (string)user["id"];
                var name = (string)user["name"];
                // An empty name leaves user_name at its default.
                if (!string.IsNullOrEmpty(name)) FriendInfo.user_name = name;
                // The picture URL sits two levels deep, under picture.data.url. A user entry that
                // lacks any of these keys makes the dictionary indexer throw, which ends the
                // callback.
                var PictureData = (Dictionary<string, object>)user["picture"];
                var urlData = (Dictionary<string, object>)PictureData["data"];
                FriendInfo.photo_url = (string)urlData["url"];
                FriendsInrogress.Add(FriendInfo);
            }
            FriendsInrogressStep = 0;
            
            // Only the first invited user is stored as InProgressUserInfo and sent to the server
            // as a friend request here. The call passes this network as the target's network and
            // the selected network's id and user id as the sender's.
            if (FriendsInrogress.Count > 0)
            {
                GE.GUI.PageSocial.SubPageInvite.InProgressUserInfo = new JsonRequestsToFriends() { soc_userid = FriendsInrogress[0].soc_userid, user_name = FriendsInrogress[0].user_name, socnet = "2" };
                GE.Server.AddRequestToFriendInFb("2", FriendsInrogress[0].soc_userid, FriendsInrogress[0].user_name,
                    GE.Soc.SelNet.SocNetID, GE.Soc.SelNet.GetUserID());
            }
        }
        else
        {
            sMsg = "Empty Response\n";
        }
        if (!String.IsNullOrEmpty(sMsg))
        {
            Debug.Log("Fb.ShowFeedDialog " + sMsg);
        }
    }    

    /// <summary>
    /// Names and photos come back for the InvitedFriends list, which the switch routes to
    /// SubPageConfirmRequests.
    /// </summary>
    public override void SendRequestGetPhotosForConfirmRequests(string IDs)
    {
        FB.API("?fields=id,name,picture&ids=" + IDs, HttpMethod.GET, SendRequestGetPhotosForConfirmRequestsCallBack);
    }

    private void SendRequestGetPhotosForConfirmRequestsCallBack(FBResult result)
    {
        SendRequestGetPhotosCallBack(result, EFriendsLists.InvitedFriends);
    }

    /// <summary>
    /// Uses the same Leaderboard callback as SendRequestGetPhotosForFriends; the two differ only in
    /// the extra log line there.
    /// </summary>
    public override void SendRequestGetPhotoForFriend(string IDs)
    {
        FB.API("?fields=id,name,picture&ids=" + IDs, HttpMethod.GET, SendRequestGetPhotosForFriendsCallBack);
    }

    public override void SendRequestGetPhotosForFriends(string IDs)
    {
        Debug.Log("?fields=id,name,picture&ids=" + IDs);
        FB.API("?fields=id,name,picture&ids=" + IDs, HttpMethod.GET, SendRequestGetPhotosForFriendsCallBack);
    }

    private void SendRequestGetPhotosForFriendsCallBack(FBResult result)
    {
        SendRequestGetPhotosCallBack(result, EFriendsLists.Leaderboard);
    }

    public override void SendRequestGetPhotosForInRequests(string IDs)
    {
        FB.API("?fields=id,name,picture&ids=" + IDs, HttpMethod.GET, SendRequestGetPhotosForInRequestsCallBack);
    }

    private void SendRequestGetPhotosForInRequestsCallBack(FBResult result)
    {
        SendRequestGetPhotosCallBack(result, EFriendsLists.InRequests);
    }

    public override void SendRequestGetPhotosForOutRequests(string IDs)
    {
        print("?fields=id,name,picture&ids=" + IDs);
        FB.API("?fields=id,name,picture&ids=" + IDs, HttpMethod.GET, SendRequestGetPhotosForOutRequestsCallBack);
    }

    private void SendRequestGetPhotosForOutRequestsCallBack(FBResult result)
    {
        SendRequestGetPhotosCallBack(result, EFriendsLists.OutRequests);
    }

    /// <summary>
    /// Shared by all four photo requests, with FriendsList deciding where results go. Every user
    /// gets a photo download through OnPhotosListLoaded, which passes SocID as Index and SocNetID
    /// as Validation to TPhotoDownloader.Download. Names are pushed only for Leaderboard,
    /// InvitedFriends and InRequests, so OutRequests gets photos alone.
    /// </summary>
    private void SendRequestGetPhotosCallBack(FBResult result, EFriendsLists FriendsList)
    {
        string sMsg = null;

        if (!String.IsNullOrEmpty(result.Error))
        {
            sMsg = "Error Response:\n" + result.Error;
        }
        else if (!String.IsNullOrEmpty(result.Text))
        {
            sMsg = "Success Response:\n" + result.Text;
            var dict = (Dictionary<string, object>)Facebook.MiniJSON.Json.Deserialize(result.Text);
            // The array is sized to the number of keys and filled in dictionary order, with i as
            // the write position.
            int Count = dict.Count;
            TSocUserInfo[] Friends = new TSocUserInfo[Count];
            int i = 0;
            foreach (var keyvalue in dict)
            {
                var user = (Dictionary<string, object>)keyvalue.Value;
                // The element is copied out, filled and written back to Friends[i].
                TSocUserInfo Friend = Friends[i];
                Friend.SocID = (string)user["id"];
                var name = (string)user["name"];
                // The whole name goes into FirstName and LastName is cleared, so the checks below
                // test just that text.
                if (!string.IsNullOrEmpty(name)) { Friend.FirstName = name; Friend.LastName = string.Empty; }
                var PictureData = (Dictionary<string, object>)user["picture"];
                var urlData = (Dictionary<string, object>)PictureData["data"];
                Friend.Photo = (string)urlData["url"];
                Friends[i] = Friend;
                i++;
            }
            GE.Soc.OnPhotosListLoaded(Friends, FriendsList, SocNetID);

            switch (FriendsList)
            {
                case EFriendsLists.Leaderboard:
                    for (int j = 0; j < Count; j++)
                    {
                        // Users without a name are skipped, since FirstName was left unset for
                        // them.
                        string Name = Friends[j].FirstName + Friends[j].LastName;
                        if (!string.IsNullOrEmpty(Name)) GE.GUI.PageSocial.UpdateName(Friends[j], "2");
                    }
                    break;
                case EFriendsLists.InvitedFriends:
                    for (int j = 0; j < Count; j++)
                    {
                        string Name = Friends[j].FirstName + Friends[j].LastName;
                        if (!string.IsNullOrEmpty(Name)) GE.GUI.PageSocial.SubPageConfirmRequests.UpdateName(Friends[j], "2");
                    }
                    break;
                case EFriendsLists.InRequests:
                    for (int j = 0; j < Count; j++)
                    {
                        string Name = Friends[j].FirstName + Friends[j].LastName;
                        if (!string.IsNullOrEmpty(Name)) GE.GUI.PageSocial.SubPageInRequests.UpdateName(Friends[j], "2");
                    }
                    break;
            }
        }
        else
        {
            sMsg = "Empty Response\n";
        }
        if (!String.IsNullOrEmpty(sMsg))
        {
            Debug.Log("Fb.GetPhotosCallBac " + sMsg);
        }
    }     

    /// <summary>
    /// Posts a feed story with GE.Soc.ApplicationLink, the localized app name twice, the short
    /// description and a fixed picture URL. The first argument and the last four are empty.
    /// </summary>
    public override void Share()
    {
        string AppName = LocalizationManager.GetTermTranslation("In app purchase/Amneka");
        string AppMessage = LocalizationManager.GetTermTranslation("In app purchase/Amneka short descr");
        string pic = "http://games.example/amneka/pictures/picture_for_fb.jpg";

        FB.Feed(  //== Refer Facebook SDK == //
                            string.Empty,
                            GE.Soc.ApplicationLink,
                            AppName,
                            AppName,
                            AppMessage,
                            pic,
                            string.Empty,
                            string.Empty,
                            string.Empty,
                            string.Empty
                        );
    }

	/// <summary>
	/// Opens the app-request dialog with the localized invite message and no preset recipients; the
	/// reply goes to ShowInviteRequestDialogCallback.
	/// </summary>
	public void ShowInviteRequestDialog()
    {
        string message = LocalizationManager.GetTermTranslation("Social/To invite message Less 60");
        FB.AppRequest(
            message: message,
            to: null,
            filters: null,
            excludeIds: null,
            maxRecipients: null,
            data: string.Empty,
            title: string.Empty,
            callback: ShowInviteRequestDialogCallback
        );
    }

    /// <summary>
    /// When the reply names recipients under "to", their ids are joined and looked up through
    /// GetFriendsInfoAfterInvite. A reply without "to" is only logged.
    /// </summary>
    protected void ShowInviteRequestDialogCallback(FBResult result) //== Refer Facebook SDK == //
    {
        string sMsg = null;

        if (!String.IsNullOrEmpty(result.Error))
        {
            sMsg = "Error Response:\n" + result.Error;
        }
        else if (!String.IsNullOrEmpty(result.Text))
        {
            sMsg = "Success Response:\n" + result.Text;
            var dict = (Dictionary<string, object>)Facebook.MiniJSON.Json.Deserialize(result.Text);
            if (dict.ContainsKey("to"))
            {
                // Joins the ids with commas: for example, ["11","22","33"] gives "11,22,33". An
                // empty list yields an empty string, which is still passed on.
                var toDatas = (List<object>)dict["to"];
                string ToIDs = string.Empty;
                if (toDatas.Count > 0) ToIDs = (string)toDatas[0];
                for (int i = 1; i < toDatas.Count; i++) ToIDs = ToIDs + ',' + (string)toDatas[i];
                GetFriendsInfoAfterInvite(ToIDs);
            }
        }
        else
        {
            sMsg = "Empty Response\n";
        }
        if (!String.IsNullOrEmpty(sMsg))
        {
            Debug.Log("Fb.ShowFeedDialog " + sMsg);
        }
    }
}
