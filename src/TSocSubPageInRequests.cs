/*
 * Lists incoming friend requests, each one from another user on VK or Facebook. Like the other
 * request pages, it builds rows from Requests, fetches owner photos in batches, and keeps child
 * indices aligned with Requests by hiding handled rows instead of removing them. Confirming is a
 * single server call and needs player level 5. Deleting goes through WindowConfirm first.
 * IndexToDel carries the chosen row from the click to the server callback, and Lock blocks input
 * in between. Both callbacks decrement CountInRequests, store it in PlayerPrefs under
 * "CountInRequests" and refresh the button numbers.
 */
using UnityEngine;


public class TSocSubPageInRequests : TBasePage {

	public GameObject		PrefListItem;

	public Transform		RootList;

	public JsonRequestsToFriends[] Requests;

	public bool				ListGenerated;

	UIScrollView			ScrollView;



	public GameObject Lock;

	/// <summary>
	/// This is the request picked for deletion, kept until the user accepts it in WindowConfirm.
	/// </summary>
	JsonRequestsToFriends	InProgressUserInfo;
	int						IndexToDel;
	public GameObject		WindowConfirm;
	public UILabel			InfoConfirmName;
	public UITexture		InfoConfirmPhoto;




	public UILabel LabItemsCount;
	public UILabel LabNewItemsCount;



	void Awake () {
		if (!ScrollView) ScrollView = RootList.transform.parent.GetComponent<UIScrollView>();
	}






	/// <summary>
	/// This is the second step of a delete. It relies on ButClickDelRequestFromFtiends having set
	/// InProgressUserInfo and IndexToDel.
	/// </summary>
	public void ButClickConfirmDelRequestFromFtiends () {
		WindowConfirm.SetActive(false);
		Lock.SetActive(true);
		GE.Server.DelRequestFromFriends(InProgressUserInfo.socnet, InProgressUserInfo.soc_userid, InProgressUserInfo.uid);
	}





	public void ButClickConfirmRequestFromFtiends (int index) {
		// Below level 5 the user only gets a message. IndexToDel is not changed and nothing is
		// sent.
		if (GE.Player.Level<5) {
			GE.GUI.WindowShortMsg.ShowMessage(EMsgType.Need5Level);
			return;
		}

		IndexToDel = index;
		Lock.SetActive(true);	
		GE.Server.ConfirmRequestToFriend(Requests[index].uid, Requests[index].owner_socnet, Requests[index].owner_soc_userid);
	}



	public void ButClickDelRequestFromFtiends (int index) {
		InProgressUserInfo = Requests[index];
		IndexToDel = index;
		Transform CallerParent = RootList.GetChild(index);

		// The confirmation window copies the name and photo from the row already on screen, so it
		// shows whatever that row currently displays.
		InfoConfirmName.text = CallerParent.FindChild("Name").GetComponent<UILabel>().text;
		InfoConfirmPhoto.mainTexture = CallerParent.FindChild("Photo center/Texture").GetComponent<UITexture>().mainTexture;

		WindowConfirm.SetActive(true);
	}






	void GenerateRequestsList () {
		ListGenerated = true;
		foreach (Transform child in RootList) {
			Destroy (child.gameObject);
		}

		ScrollView.ResetPosition();

		
		if (Requests == null || Requests.Length == 0) return;

		int Count = Requests.Length;

		for (int i=0; i<Count; i++) {	
			GameObject newItem = NGUITools.AddChild(RootList.gameObject, PrefListItem);
			Transform newItemTransform = newItem.transform;
			newItemTransform.localPosition = new Vector3(0f, i + 20, 0f);

			newItemTransform.FindChild("Name").GetComponent<UILabel>().text = Requests[i].user_name;
			// Only codes "1" (VK) and "2" (Facebook) turn on an icon. Any other code leaves both
			// icons as the prefab has them.
			switch (Requests[i].owner_socnet) {
			case "1":
				newItemTransform.FindChild("SocNets/vk").gameObject.SetActive(true);
				break;
			case "2":
				newItemTransform.FindChild("SocNets/fb").gameObject.SetActive(true);
				break;
			}

			newItem.GetComponent<TTagInt>().TagInt = i;
		}
		
		RootList.GetComponent<UIGrid>().Reposition();
		ScrollView.ResetPosition();
		
		RootList.GetComponent<UIGrid>().enabled = true;	
	}
	
	
	


	public void GetInRequestsToFriendCallBack (JsonRequestsToFriends[] requests) {
		Requests = requests;
		GenerateRequestsList();

		string FbSocIDs = string.Empty;
		string VkSocIDs = string.Empty;

		// Owner ids are joined per network with commas. For example, "5" and "9" on VK give "5,9".
		for (int i=0; i<requests.Length; i++) {
			switch (requests[i].owner_socnet) {
				case "1":
					if (VkSocIDs != string.Empty) VkSocIDs += "," + requests[i].owner_soc_userid; else VkSocIDs = requests[i].owner_soc_userid;
				break;
				
				case "2":
					if (FbSocIDs != string.Empty) FbSocIDs += "," + requests[i].owner_soc_userid; else FbSocIDs = requests[i].owner_soc_userid;
				break;
			}
		}

		if (FbSocIDs != string.Empty)							GE.Soc.fb.SendRequestGetPhotosForInRequests(FbSocIDs);
		if (VkSocIDs != string.Empty)							GE.Soc.vk.SendRequestGetPhotosForInRequests(VkSocIDs);		
	}




	public override void Prepare () {
		Lock.SetActive(false);

		if (GE.Soc.UID == "0") {
			GE.Soc.GetUIDFromServer();
		} else if (!ListGenerated) {
			GE.Server.GetInRequestsToFriends();
		}

		WindowConfirm.SetActive(false);

		LabNewItemsCount.gameObject.SetActive(false);
		// Marks the current count as seen, so the "+N" label stays hidden until more requests
		// arrive.
		PlayerPrefs.SetInt("CountInRequests", GE.GUI.PageSocial.CountInRequests);
	}







	public void PhotoLoaded (TPhotoDownloaderArgs Args) {
		int ItemsCount = RootList.childCount;
		for (int i=0; i<ItemsCount; i++) {
			Transform RootItem = RootList.GetChild(i);
			// Only the first row whose network and owner id both match receives the photo.
			if (Requests[i].owner_socnet != Args.Validation || Requests[i].owner_soc_userid != Args.Index) continue;
			RootItem.FindChild("Photo center/Texture").GetComponent<UITexture>().mainTexture = Args.www.texture;
			break;
		}
	}






	/// <summary>
	/// State "0" drops the row, "1" reports failure, and "2" drops the row, registers the friend,
	/// fetches its info and counts a confirmed invite for analytics. Every state then persists the
	/// counter and unlocks.
	/// </summary>
	public void SuccessConfirmRequestFromFriendsCallBack (string state) {
		switch (state) {
			case "0":
				RootList.GetChild(IndexToDel).gameObject.SetActive(false);
				RootList.GetComponent<UIGrid>().Reposition();
				GE.GUI.PageSocial.CountInRequests--;
			break;

			case "1":
				GE.GUI.WindowShortMsg.ShowMessage(EMsgType.Failure);
			break;

			case "2":
				RootList.GetChild(IndexToDel).gameObject.SetActive(false);
				RootList.GetComponent<UIGrid>().Reposition();
				GE.GUI.PageSocial.CountInRequests--;

				GE.Soc.FriendWasAdded();

                GE.Server.GetFriendInfo(Requests[IndexToDel].uid);

                GE.Game.ConfirmInvites++;
                GE.GA.LogEvent("Social", "ConfirmInvites", GE.Game.ConfirmInvites.ToString(), 1);
                GE.Game.Save();
			break;
		}		
		PlayerPrefs.SetInt("CountInRequests", GE.GUI.PageSocial.CountInRequests);
		GE.GUI.PageSocial.UpdateButsNums();
		Lock.SetActive(false);
	}







	/// <summary>
	/// There is no status to check here. Reaching this callback is treated as a successful delete
	/// of the row at IndexToDel.
	/// </summary>
	public void SuccessDelRequestFromFriendsCallBack () {
		RootList.GetChild(IndexToDel).gameObject.SetActive(false);
		RootList.GetComponent<UIGrid>().Reposition();
		GE.GUI.PageSocial.CountInRequests--;
		PlayerPrefs.SetInt("CountInRequests", GE.GUI.PageSocial.CountInRequests);
		GE.GUI.PageSocial.UpdateButsNums();

		Lock.SetActive(false);
	}
	
	public void UpdateItemsCount() {
		LabItemsCount.text = GE.GUI.PageSocial.CountInRequests.ToString();
		
		// For example, a count of 7 against a stored 4 shows "+3". A difference of zero or less
		// hides the label.
		int NewItems = GE.GUI.PageSocial.CountInRequests - PlayerPrefs.GetInt("CountInRequests", 0);
		if (NewItems > 0) {
			LabNewItemsCount.gameObject.SetActive(true);
			LabNewItemsCount.text = "+" + NewItems;
            if (GE.GUI.CurPage != TGuiPageType.Social) GE.GUI.PageSocial.ExcPoint.SetActive(true);
		} else {
			LabNewItemsCount.gameObject.SetActive(false);
		}
	}





	/// <summary>
	/// Updates only the first row whose network and owner id match, using first and last name.
	/// </summary>
	public void UpdateName (TSocUserInfo userInfo, string socNet) {
		int ItemsCount = RootList.childCount;
		for (int i=0; i<ItemsCount; i++) {
			Transform RootItem = RootList.GetChild(i);
			if (Requests[i].owner_socnet != socNet || Requests[i].owner_soc_userid != userInfo.SocID) continue;
			RootItem.FindChild("Name").GetComponent<UILabel>().text = userInfo.FirstName + " " + userInfo.LastName;
			break;
		}
	}












}
