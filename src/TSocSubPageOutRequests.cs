/*
 * Lists the player's outgoing friend requests and lets the player withdraw one. Prepare asks the
 * server for the list, or first for a uid when the uid is "0". GetOutRequestsToFriendCallBack
 * stores the array, rebuilds the rows and asks the VK and Facebook helpers for photos, which
 * arrive through PhotoLoaded. Rows are found again by the SocID and SocUserID on their
 * SocUserCoord. Withdrawing takes three calls in order: ButClickDelRequestToFtiends, then
 * ButClickConfirmDelRequestToFtiends, then SuccessDelRequestToFriendsCallBack.
 */
using UnityEngine;


public class TSocSubPageOutRequests : TBasePage {
	
	public GameObject PrefListItem;
	public Transform RootList;

	public JsonRequestsToFriends[] Requests;
	/// <summary>
	/// Set when the list is built; while it is true, Prepare does not ask the server again.
	/// </summary>
	public bool ListGenerated;
	UIScrollView ScrollView;
	public GameObject Lock;


	/// <summary>
	/// The request being withdrawn. ButClickDelRequestToFtiends sets it, and the confirm and
	/// success handlers read it, so they must run after that call.
	/// </summary>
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
	/// Appends one request whose photo is already known. It copies Requests into an array one
	/// longer, adds a row and scrolls to the top. Requests must already hold an array, possibly
	/// empty, since its Length is read.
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
		xform.localPosition = new Vector3(0, PrefListItem.transform.GetChild(PrefListItem.transform.childCount-1).localPosition.y + 20, 0);
		
		xform.FindChild("Name").GetComponent<UILabel>().text = requestInfo.user_name;
		
		// Socnet "1" shows the VK icon and "2" the Facebook icon; any other value shows neither.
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
		u.verticalScrollBar.value = 0;
		u.Scroll(0.001f);
	}


	public void ButClickConfirmDelRequestToFtiends() {
        WindowConfirm.SetActive(false);
        Lock.SetActive(true);
		GE.Server.DelRequestToFriends(InProgressUserInfo.socnet, InProgressUserInfo.soc_userid);
    }

	/// <summary>
	/// Nothing is deleted yet. The target is stored, and the name and photo of the first row with
	/// the same network and user id are copied into the confirm window. If no row matches, the
	/// window opens with its previous contents.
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

	/// <summary>
	/// Destroys all rows and rebuilds them from Requests, without photos. On a null or empty array
	/// the list stays empty. The grid is repositioned once, after all rows are added.
	/// </summary>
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


	public void GetOutRequestsToFriendCallBack(JsonRequestsToFriends[] requests) {

		Requests = requests;

		GenerateRequestsList();

		// Joins the user ids of each network with commas. For example, ids 11 and 12 on "1" and 30
		// on "2" give vkIDs "11,12" and fbIDs "30". A network with no ids sends no photo request.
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
	/// Hides the lock and the confirm window. When the uid is "0", it asks the server for a uid
	/// instead of the list.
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
		// Saving the current count means UpdateItemsCount shows no new items until the count grows
		// past it.
		PlayerPrefs.SetInt("CountOutRequests", GE.GUI.PageSocial.CountOutRequests);
	}
	
	/// <summary>
	/// Args.Validation is matched against the network and Args.Index against the user id; only the
	/// first matching row gets the texture.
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
	/// New items are the count above the one saved by the last Prepare or deletion. For example, 5
	/// now and 3 saved shows "+2", and lights ExcPoint unless the Social page is open.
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
	/// The row is only deactivated and stays under RootList until the list is rebuilt. The count
	/// drops by one and is saved, so the drop is not shown as new items.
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

		GE.GUI.PageSocial.CountOutRequests--;
		PlayerPrefs.SetInt("CountOutRequests", GE.GUI.PageSocial.CountOutRequests);
		GE.GUI.PageSocial.UpdateButsNums();

		GE.Game.DelOutRequests++;
		GE.GA.LogEvent("Social", "DelOutRequests", GE.Game.DelOutRequests.ToString(), 1);
		GE.Game.Save();

		Lock.SetActive(false);
	}
}
