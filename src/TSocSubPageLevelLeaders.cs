using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;

/// <summary>
/// Ranked list of friends: rows are built from PageSocial.Friends and ordered by the level shown on
/// each row, highest first.
/// </summary>
public class TSocSubPageLevelLeaders : TBasePage {

	public GameObject PrefListItem;
	public Transform RootList;
	UIGrid Grid;
	public Transform[] FriendItems;
	public bool ListGenerated;
	UIScrollView ScrollView;

	void Awake() {
		if (!ScrollView)
			ScrollView = RootList.transform.parent.GetComponent<UIScrollView>();
	}

	/// <summary>
	/// Places are renumbered only after a list has been built; the half-second wait gives the grid
	/// time to lay rows out again before numbering.
	/// </summary>
	void OnEnable() {
		if (ListGenerated)
			StartCoroutine(UpdatePlacesAfterHalfSec());
	}

	public void ShowFriends() {
		GenerateFriendsList();
	}

	/// <summary>
	/// Appends one row without rebuilding the list; the array grows by one each call, so
	/// FriendItems stays index-aligned with the rows added so far. The row is not sorted or
	/// numbered here.
	/// </summary>
	public void AddNewFriendItem(FullFriendInfo friendInfo) {
		int newLength = FriendItems.Length + 1;
		Transform[] oldFriendItems = FriendItems;
		FriendItems = new Transform[newLength];
		
		for (int i = 0; i < oldFriendItems.Length; i++) {
			FriendItems[i] = oldFriendItems[i];
		}
		
		GameObject newItem = NGUITools.AddChild(RootList.gameObject, PrefListItem);
		Transform xform = newItem.transform;
		xform.localPosition = new Vector3(0, -10, 0);
		
		xform.FindChild("1 Value").GetComponent<UILabel>().text = friendInfo.Level.ToString();
		UILabel tmplabel = xform.FindChild("Name").GetComponent<UILabel>();
		tmplabel.text = friendInfo.Name;
		if (friendInfo.UID == GE.Soc.UID) tmplabel.color = GE.Const.ColorGreen;
		
		// An id of "0" means the friend has no account on that network, so its icon stays hidden.
		xform.FindChild("SocNets/vk").gameObject.SetActive(friendInfo.vk_id != "0");
		xform.FindChild("SocNets/fb").gameObject.SetActive(friendInfo.fb_id != "0");
		
		FriendItems[newLength - 1] = xform;
	}

	/// <summary>
	/// Rebuilds every row from PageSocial.Friends. FriendItems[i] matches Friends[i], which
	/// PhotoLoaded and UpdateName rely on; sorting moves rows in the grid but not in this array.
	/// </summary>
	void GenerateFriendsList() {
		ListGenerated = true;
		
		// Destroy is deferred to the end of the frame, so the old rows are detached at once, out of
		// the new rows' sorting, numbering and count.
		foreach (Transform child in RootList) {
			Destroy(child.gameObject);
		}
		RootList.DetachChildren();

		if (!ScrollView)
			ScrollView = RootList.transform.parent.GetComponent<UIScrollView>();

		ScrollView.ResetPosition();
		
		FullFriendInfo[] friends = GE.GUI.PageSocial.Friends;
		// With no friends the old rows are cleared and FriendItems keeps its previous contents.
		if (friends == null || friends.Length == 0) return;
		
		int friendsLength = friends.Length;
		FriendItems = new Transform[friendsLength];
		for (int i = 0; i < friendsLength; i++) {
			GameObject newItem = NGUITools.AddChild(RootList.gameObject, PrefListItem);
			Transform xform = newItem.transform;
			xform.localPosition = new Vector3(0, i + 20, 0);
			
			xform.FindChild("1 Value").GetComponent<UILabel>().text = friends[i].Level.ToString();
			UILabel tmplabel = xform.FindChild("Name").GetComponent<UILabel>();
			tmplabel.text = friends[i].Name;
			if (friends[i].UID == GE.Soc.UID) tmplabel.color = GE.Const.ColorGreen;
			
			xform.FindChild("SocNets/vk").gameObject.SetActive(friends[i].vk_id != "0");
			xform.FindChild("SocNets/fb").gameObject.SetActive(friends[i].fb_id != "0");
			
			FriendItems[i] = xform;
		}
		
		SortLeaderboard();

		// Fewer than two rows (only the player) and the invite page closed: the invite button is
		// shown and its tween restarted from the start.
		if (!GE.GUI.PageSocial.SubPageInvite.gameObject.activeSelf && GE.GUI.PageSocial.SocSubPageLevelLeaders.RootList.childCount < 2) {
			GE.GUI.PageSocial.ButSocInviteStar.gameObject.SetActive(true);
			GE.GUI.PageSocial.ButSocInviteStar.ResetToBeginning();
			GE.GUI.PageSocial.ButSocInviteStar.PlayForward();
		}
	}

	/// <summary>
	/// Without a server UID nothing can be fetched, so the UID is requested first; otherwise
	/// friends are fetched once per generated list.
	/// </summary>
	public override void Prepare() {
		if (GE.Soc.UID == "0") {
			GE.Soc.GetUIDFromServer();
		} else {
			if (!ListGenerated) GE.Server.GetFriends();
		}
	}

	/// <summary>
	/// Sorts by the level text on each row, descending, so the label must hold a plain integer or
	/// int.Parse throws.
	/// </summary>
	public int SortByLevel(Transform a, Transform b) {
		int iA = int.Parse(a.FindChild("1 Value").GetComponent<UILabel>().text);
		int iB = int.Parse(b.FindChild("1 Value").GetComponent<UILabel>().text);
		
		if (iA > iB) {
			return -1;
		} else if (iA < iB) {
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Index refers to Friends and FriendItems, not to the displayed place after sorting.
	/// </summary>
	public void PhotoLoaded(int Index) {
		FriendItems[Index].FindChild("Photo center/Texture").GetComponent<UITexture>().mainTexture = GE.GUI.PageSocial.Friends[Index].Photo;
	}

	/// <summary>
	/// The custom sort must be set before Reposition so the grid orders rows by level.
	/// </summary>
	public void SortLeaderboard() {
		if (Grid == null) Grid = RootList.GetComponent<UIGrid>();
		
		Grid.onCustomSort = SortByLevel;
		Grid.Reposition();
		ScrollView.ResetPosition();
		Grid.enabled = true;

		UpdateNumbers();
	}

	public void UpdateName(int Index) {
		FriendItems[Index].FindChild("Name").GetComponent<UILabel>().text = GE.GUI.PageSocial.Friends[Index].Name;
	}

	/// <summary>
	/// Places follow grid order, so this must run after sorting; place 1 is the first child.
	/// </summary>
	public void UpdateNumbers() {
		if (Grid == null) Grid = RootList.GetComponent<UIGrid>();
		List<Transform> childs = Grid.GetChildList();
		int count = childs.Count;
		for (int i = 0; i < count; i++) {
			int place = i+1;
			childs[i].FindChild("Place").GetComponent<UILabel>().text = place.ToString();
		}
	}

	IEnumerator UpdatePlacesAfterHalfSec() {
		yield return new WaitForSeconds(0.5f);
		UpdateNumbers();
	}

}

/// <summary>
/// Outgoing friend requests, with a confirmation step before one is deleted. Rows are matched by
/// network id plus user id held in SocUserCoord.
/// </summary>
public class TSocSubPageOutRequests : TBasePage {
	
	public GameObject PrefListItem;
	public Transform RootList;

	public JsonRequestsToFriends[] Requests;
	public bool ListGenerated;
	UIScrollView ScrollView;
	public GameObject Lock;


	JsonRequestsToFriends InProgressUserInfo;

    public GameObject WindowConfirm;
	public UILabel InfoConfirmName;
	public UITexture InfoConfirmPhoto;
	public UILabel LabItemsCount;
	public UILabel LabNewItemsCount;

	void Awake() {
		if (!ScrollView)
			ScrollView = RootList.transform.parent.GetComponent<UIScrollView>();
	}

	/// <summary>
	/// Adds one request to Requests and the list; Requests must not be null here.
	/// </summary>
	public void AddSingleRequestItem(JsonRequestsToFriends requestInfo, Texture photoTexture) {
		JsonRequestsToFriends[] oldArray = Requests;
		Requests = new JsonRequestsToFriends[oldArray.Length + 1];

		for (int i = 0; i < oldArray.Length; i++) {
			Requests[i] = oldArray[i];
		}
		Requests[Requests.Length - 1] = requestInfo;
		
		GameObject newItem = NGUITools.AddChild(RootList.gameObject, PrefListItem);
		Transform xform = newItem.transform;
		// The y offset only gives the new row a start spot; the grid repositions it on the next
		// update.
		xform.localPosition = new Vector3(0, PrefListItem.transform.GetChild(PrefListItem.transform.childCount-1).localPosition.y + 20, 0);
		
		xform.FindChild("Name").GetComponent<UILabel>().text = requestInfo.user_name;
		
		// Network "1" shows the vk icon and "2" the fb icon; other values show neither.
		switch (requestInfo.socnet) {
			case "1":	xform.FindChild("SocNets/vk").gameObject.SetActive(true); break;
			case "2":	xform.FindChild("SocNets/fb").gameObject.SetActive(true);	break;
		}
		
		SocUserCoord tmpCoord = newItem.GetComponent<SocUserCoord>();
		tmpCoord.SocID = requestInfo.socnet;
		tmpCoord.SocUserID = requestInfo.soc_userid;
		
		xform.FindChild("Photo center/Texture").GetComponent<UITexture>().mainTexture = photoTexture;
		
		RootList.GetComponent<UIGrid>().repositionNow = true;
		UIScrollView u = RootList.parent.GetComponent<UIScrollView>();
		// Resets the scroll bar and nudges the view so it recalculates its bounds with the new
		// row.
		u.verticalScrollBar.value = 0;
		u.Scroll(0.001f);
	}


	/// <summary>
	/// Lock blocks input until SuccessDelRequestToFriendsCallBack clears it; the target comes from
	/// the last ButClickDelRequestToFtiends call.
	/// </summary>
	public void ButClickConfirmDelRequestToFtiends() {
        WindowConfirm.SetActive(false);
        Lock.SetActive(true);
		GE.Server.DelRequestToFriends(InProgressUserInfo.socnet, InProgressUserInfo.soc_userid);
    }

	/// <summary>
	/// Remembers the target for the confirm step and copies its name and photo into the dialog; if
	/// no row matches, the dialog keeps the previous contents.
	/// </summary>
	public void ButClickDelRequestToFtiends(string socNet, string socUserID) {
		InProgressUserInfo = new JsonRequestsToFriends();
		InProgressUserInfo.socnet = socNet;
		InProgressUserInfo.soc_userid = socUserID;

		int count = RootList.childCount;
		Transform child;

		for (int i = 0; i < count; i++) {
			child = RootList.GetChild(i);

			SocUserCoord tmpSocCoord = child.GetComponent<SocUserCoord>();
			if (tmpSocCoord.SocID == InProgressUserInfo.socnet && tmpSocCoord.SocUserID == InProgressUserInfo.soc_userid) {
				InfoConfirmName.text = child.FindChild("Name").GetComponent<UILabel>().text;
				InfoConfirmPhoto.mainTexture = child.FindChild("Photo center/Texture").GetComponent<UITexture>().mainTexture;
				break;
			}
		}
		
		WindowConfirm.SetActive(true);
    }

	void GenerateRequestsList() {
		ListGenerated = true;
		
		foreach (Transform child in RootList) {
			Destroy(child.gameObject);
		}

		if (!ScrollView)
			ScrollView = RootList.transform.parent.GetComponent<UIScrollView>();

		ScrollView.ResetPosition();

		if (Requests == null || Requests.Length == 0) {
			return;
		}

		int friendsLength = Requests.Length;
		for (int i = 0; i < friendsLength; i++) {
			GameObject newItem = NGUITools.AddChild(RootList.gameObject, PrefListItem);
			Transform xform = newItem.transform;
			xform.localPosition = new Vector3(0, i + 20, 0);
			
			xform.FindChild("Name").GetComponent<UILabel>().text = Requests[i].user_name;
			
			switch (Requests[i].socnet) {
				case "1":	xform.FindChild("SocNets/vk").gameObject.SetActive(true); break;
				case "2":	xform.FindChild("SocNets/fb").gameObject.SetActive(true);	break;
			}
			
			SocUserCoord tmpCoord = newItem.GetComponent<SocUserCoord>();
			tmpCoord.SocID = Requests[i].socnet;
			tmpCoord.SocUserID = Requests[i].soc_userid;
		}
		
		RootList.GetComponent<UIGrid>().Reposition();
		ScrollView.ResetPosition();
		RootList.GetComponent<UIGrid>().enabled = true;
	}


	/// <summary>
	/// Rebuilds the list and requests photos in batches, one comma-separated id string per network,
	/// e.g. ids 11 and 12 on network "2" give "11,12".
	/// </summary>
	public void GetOutRequestsToFriendCallBack(JsonRequestsToFriends[] requests) {

		Requests = requests;

		GenerateRequestsList();

		string fbIDs = string.Empty, vkIDs = "";
		for (int i = 0; i < requests.Length; i++) {
			switch (requests[i].socnet) {
				case "1":
					if (vkIDs != string.Empty) {
						vkIDs += "," + requests[i].soc_userid;
					} else {
						vkIDs = requests[i].soc_userid;
					}
					
					break;
					
				case "2":
					if (fbIDs != string.Empty) {
						fbIDs += "," + requests[i].soc_userid;
					} else {
						fbIDs = requests[i].soc_userid;
					}
					
					break;
			}
		}
		
		if (fbIDs != string.Empty) GE.Soc.fb.SendRequestGetPhotosForOutRequests(fbIDs);
		if (vkIDs != string.Empty) GE.Soc.vk.SendRequestGetPhotosForOutRequests(vkIDs);
	}

	/// <summary>
	/// Storing the current count marks all requests as seen, so UpdateItemsCount shows no new ones
	/// afterwards.
	/// </summary>
	public override void Prepare() {
		Lock.SetActive(false);
		if (GE.Soc.UID == "0") {
			GE.Soc.GetUIDFromServer();
		} else {
			if (!ListGenerated) GE.Server.GetOutRequestsToFriends();
		}
		
		WindowConfirm.SetActive(false);
		LabNewItemsCount.gameObject.SetActive(false);
		PlayerPrefs.SetInt("CountOutRequests", GE.GUI.PageSocial.CountOutRequests);
	}
	
	/// <summary>
	/// Validation carries the network id and Index the user id; the first matching row gets the
	/// photo.
	/// </summary>
	public void PhotoLoaded(TPhotoDownloaderArgs Args) {
		int count = RootList.childCount;
		Transform child;
		
		for (int i = 0; i < count; i++) {
			child = RootList.GetChild(i);
			
			SocUserCoord tmpSocCoord = child.GetComponent<SocUserCoord>();
			if (tmpSocCoord.SocID == Args.Validation && tmpSocCoord.SocUserID == Args.Index) {
				child.FindChild("Photo center/Texture").GetComponent<UITexture>().mainTexture = Args.www.texture;
				break;
			}
		}
	}

	/// <summary>
	/// New requests are the current count minus the count saved when the page was last opened, e.g.
	/// 5 - 3 shows "+2".
	/// </summary>
	public void UpdateItemsCount() {
		LabItemsCount.text = GE.GUI.PageSocial.CountOutRequests.ToString();
		int newItemsCount = GE.GUI.PageSocial.CountOutRequests - PlayerPrefs.GetInt("CountOutRequests", 0);
		if (newItemsCount > 0) {
			LabNewItemsCount.gameObject.SetActive(true);
			LabNewItemsCount.text = "+" + newItemsCount;
			if (GE.GUI.CurPage != TGuiPageType.Social)
				GE.GUI.PageSocial.ExcPoint.SetActive(true);
		} else {
			LabNewItemsCount.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The row is hidden rather than destroyed, so it stays a child of RootList but the grid skips
	/// it on reposition.
	/// </summary>
	public void SuccessDelRequestToFriendsCallBack() {
		int count = RootList.childCount;
		Transform child;
		
		for (int i = 0; i < count; i++) {
			child = RootList.GetChild(i);
			
			SocUserCoord tmpSocCoord = child.GetComponent<SocUserCoord>();
			if (tmpSocCoord.SocID == InProgressUserInfo.socnet && tmpSocCoord.SocUserID == InProgressUserInfo.soc_userid) {
				child.gameObject.SetActive(false);
				break;
			}
		}
		
		RootList.GetComponent<UIGrid>().Reposition();

		// The saved count drops too, so the deletion is not counted as a new request.
		GE.GUI.PageSocial.CountOutRequests--;
		PlayerPrefs.SetInt("CountOutRequests", GE.GUI.PageSocial.CountOutRequests);
		GE.GUI.PageSocial.UpdateButsNums();

		GE.Game.DelOutRequests++;
		GE.GA.LogEvent("Social", "DelOutRequests", GE.Game.DelOutRequests.ToString(), 1);
		GE.Game.Save();

		Lock.SetActive(false);
	}
}

public class TSocSubSocials : TBasePage {

	public GameObject ContentFbOffline;
	public GameObject ContentFbOnline;
	public GameObject ContentVkOffline;
	public GameObject ContentVkOnline;
	public GameObject RootFreeLicense;
	public GameObject FreeLicenseShareRoot;
	public UILabel FreeLicenseFriends;
	public UILabel FreeLicenseNowFriends;
	public UILabel FreeLicenseSteps;
	public UILabel FreeLicensePercent;
	public UISlider FreeLicenseProgressBar;

	public UILabel LabRefCode;
	
	public GameObject ContentRefCode;
	public GameObject ContentConnectAgitation;


	public void ButClickFbLogin() {
		ContentFbOffline.SetActive(false);
		FB.Init(FbLoginOnInitComplete);
	}
	
	void FbLoginOnInitComplete() {
		GE.Soc.fb.Login();
	}

	
	public void ButClickVkLogin() {
		ContentVkOffline.SetActive(false);
		GE.Soc.vk.Login();
	}

	
	/// <summary>
	/// int.Parse throws if UID is not numeric; a UID below 1 means no server account, so no
	/// referral code can be shown.
	/// </summary>
	public override void Prepare() {
		int uid = int.Parse(GE.Soc.UID);
		if (uid < 1) {
			ContentRefCode.SetActive(false);
			ContentConnectAgitation.SetActive(true);
			GE.Soc.GetUIDFromServer();
		} else {
			ContentRefCode.SetActive(true);
			ContentConnectAgitation.SetActive(false);
			LabRefCode.text = B58.EncodeBase58(uid);
		}
		if (GE.Soc.vk.isUserLoggedIn) {
			ContentVkOffline.SetActive(false);
			ContentVkOnline.SetActive(true);
		} else {
			ContentVkOffline.SetActive(true);
			ContentVkOnline.SetActive(false);
		}
		if (GE.Soc.fb.isUserLoggedIn) {
			ContentFbOffline.SetActive(false);
			ContentFbOnline.SetActive(true);
		} else {
			ContentFbOffline.SetActive(true);
			ContentFbOnline.SetActive(false);
		}

		UpdateFreeLicense();
	}

	/// <summary>
	/// Free-licence block: shown while fewer than 24 auto-send slots are in use, counting factories
	/// with AutoSendRes plus LicenseAutoSend.
	/// </summary>
	void UpdateFreeLicense () {
		int count = 0;
		foreach (TFactory factory in GE.Player.Factorys) {
			if (factory.AutoSendRes) count++;
		}
		count = count + GE.Player.LicenseAutoSend;
		count = 24 - count;
		RootFreeLicense.SetActive(count >= 1);

		FreeLicenseShareRoot.SetActive(!GE.Game.FreeLicenseDidShare);

		// Friends includes the player, so the friend count is Length - 1; the stored count only
		// ever rises.
		int tmpMaxFriendsIndex = GE.GUI.PageSocial.Friends.Length - 1;
		if (GE.Game.FreeLicenseFriends < tmpMaxFriendsIndex) GE.Game.FreeLicenseFriends = tmpMaxFriendsIndex;
		FreeLicenseNowFriends.text = GE.Game.FreeLicenseFriends.ToString();

		// Target thresholds are 1, 2, 4, 7, 10, then the next multiple of five above the count: 12
		// gives 15, 15 gives 20. The target is always above the count, so progress stays below
		// 100%.
		int tempFriendsCount = 0;
		if (GE.Game.FreeLicenseFriends == 0) {
			tempFriendsCount = 1;
		} else if (GE.Game.FreeLicenseFriends == 1) {
			tempFriendsCount = 2;
		} else if (GE.Game.FreeLicenseFriends < 4) {
			tempFriendsCount = 4;
		} else if (GE.Game.FreeLicenseFriends < 7) {
			tempFriendsCount = 7;
		} else if (GE.Game.FreeLicenseFriends < 10) {
			tempFriendsCount = 10;
		} else {
			tempFriendsCount = GE.Game.FreeLicenseFriends / 5 * 5 + 5;
		}
		FreeLicenseFriends.text = tempFriendsCount.ToString();

		FreeLicenseSteps.text = GE.Game.FreeLicenseFriends + " / " + tempFriendsCount;
		float tempPer = (float)GE.Game.FreeLicenseFriends / tempFriendsCount;
		FreeLicenseProgressBar.value = tempPer;
		tempPer = 100 * tempPer;
		FreeLicensePercent.text = Mathf.RoundToInt(tempPer) + "%";
	}
}
