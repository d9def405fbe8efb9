/*
 * Lists incoming friend-confirmation requests and lets the user confirm one.
 * GetConfirmRequestsCallBack stores the requests, builds one row per request, and batches the VK
 * and Facebook ids into photo requests. Those photos come back through PhotoLoaded. A confirm
 * click sends the request's uid and network and locks the page.
 * SuccessConfirmThatFriendAddedCallBack then hides the row, decrements the shared counter, stores
 * it in PlayerPrefs and unlocks. Rows stay children of RootList in the same order as Requests, so
 * child index i and Requests[i] always refer to the same request.
 */
using UnityEngine;


public class TSocSubPageConfirmRequests : TBasePage {

	public GameObject		PrefListItem;

	public Transform		RootList;

	public JsonFullUserInfo[] Requests;

	public bool				ListGenerated;

	UIScrollView			ScrollView;



	public GameObject Lock;

	public UILabel LabItemsCount;
	public UILabel LabNewItemsCount;




	void Awake () {
		if (!ScrollView) ScrollView = RootList.transform.parent.GetComponent<UIScrollView>();
	}





	/// <summary>
	/// This is the Requests index of the confirmation in flight. The server callback reads it to
	/// know which row to hide.
	/// </summary>
	int SelIndex;

	public void ButClickConfirmRequestFromFtiends (int index) {
		SelIndex = index;
		
		// A VK id takes precedence and is sent with network code "1", while Facebook is sent with
		// "2". If a request has neither id, nothing is sent and the lock stays off.
		if (Requests[index].vk_id != "0") {
			Lock.SetActive(true);
			GE.Server.ConfirmInvitedFriend(Requests[index].uid, "1", Requests[index].vk_id);
		} else if (Requests[index].fb_id != "0") {
			Lock.SetActive(true);
			GE.Server.ConfirmInvitedFriend(Requests[index].uid, "2", Requests[index].fb_id);
		}
	}





	/// <summary>
	/// State "0" drops the row without adding a friend, "1" shows a failure message, and "2" drops
	/// the row and also registers the new friend and fetches its info. Any state stores the counter
	/// and unlocks afterwards.
	/// </summary>
	public void SuccessConfirmThatFriendAddedCallBack (string state) {
		switch (state) {
			case "0":
				// Hiding the row instead of destroying it keeps child indices aligned with
				// Requests.
				RootList.GetChild(SelIndex).gameObject.SetActive(false);
				RootList.GetComponent<UIGrid>().Reposition();
				GE.GUI.PageSocial.CountConfirmRequests--;
			break;

			case "1":
				GE.GUI.WindowShortMsg.ShowMessage(EMsgType.Failure);
			break;

			case "2":
				RootList.GetChild(SelIndex).gameObject.SetActive(false);
				RootList.GetComponent<UIGrid>().Reposition();
				GE.GUI.PageSocial.CountConfirmRequests--;

				GE.Soc.FriendWasAdded();
                GE.Server.GetFriendInfo(Requests[SelIndex].uid);
			break;
		}	
		PlayerPrefs.SetInt("CountConfirmRequests", GE.GUI.PageSocial.CountConfirmRequests);
		GE.GUI.PageSocial.UpdateButsNums();
		Lock.SetActive(false);
	}







	void GenerateRequestsList () {
		ListGenerated = true;
		foreach (Transform child in RootList) {
			Destroy (child.gameObject);
		}

		ScrollView.ResetPosition();
		
		if (Requests == null || Requests.Length == 0) return;

		int Count = Requests.Length;

		// Each row is tagged with its index in Requests.
		for (int i=0; i<Count; i++) {
			GameObject newItem = NGUITools.AddChild(RootList.gameObject, PrefListItem);
			Transform newItemTransform = newItem.transform;
			newItemTransform.localPosition = new Vector3(0f, i + 20, 0f);

			newItemTransform.FindChild("Name").GetComponent<UILabel>().text = Requests[i].user_name;
			newItemTransform.FindChild("SocNets/vk").gameObject.SetActive(Requests[i].vk_id != "0");
			newItemTransform.FindChild("SocNets/fb").gameObject.SetActive(Requests[i].fb_id != "0");

			newItem.GetComponent<TTagInt>().TagInt = i;
		}
		RootList.GetComponent<UIGrid>().Reposition();
		ScrollView.ResetPosition();
		
		RootList.GetComponent<UIGrid>().enabled = true;		
	}





	public void GetConfirmRequestsCallBack (JsonFullUserInfo[] requests) {
		Requests = requests;
		GenerateRequestsList();

		string VkSocIDs = string.Empty;
		string FbSocIDs = string.Empty;

		// Builds comma-separated id lists. For example, VK ids "11" and "22" give "11,22". A
		// request with both ids goes only into the VK list.
		for (int i=0; i<requests.Length; i++) {
			if (requests[i].vk_id != "0") {
				if (VkSocIDs != string.Empty) VkSocIDs += "," + requests[i].vk_id; else VkSocIDs = requests[i].vk_id;
			} else if (requests[i].fb_id != "0") {
				if (FbSocIDs != string.Empty) FbSocIDs += "," + requests[i].fb_id; else FbSocIDs = requests[i].fb_id;
			}
		}

		if (FbSocIDs != string.Empty)							GE.Soc.fb.SendRequestGetPhotosForConfirmRequests(FbSocIDs);
		if (VkSocIDs != string.Empty)							GE.Soc.vk.SendRequestGetPhotosForConfirmRequests(VkSocIDs);	
	}








	public override void Prepare () {
		Lock.SetActive(false);



		if (GE.Soc.UID == "0") {
			GE.Soc.GetUIDFromServer();
		} else if (!ListGenerated) {
			GE.Server.GetConfirmRequestsToFriends();
		}


		LabNewItemsCount.gameObject.SetActive(false);
		// Storing the current count as seen makes UpdateItemsCount report no new items until the
		// count rises again.
		PlayerPrefs.SetInt("CountConfirmRequests", GE.GUI.PageSocial.CountConfirmRequests);

	}





	/// <summary>
	/// Args.Validation selects the network ("1" for VK, "2" for Facebook) and Args.Index holds the
	/// network user id. Every matching row gets the texture.
	/// </summary>
	public void PhotoLoaded (TPhotoDownloaderArgs Args) {
		int ItemsCount = RootList.childCount;
		for (int i=0; i<ItemsCount; i++) {
			Transform RootItem = RootList.GetChild(i);
			switch (Args.Validation) {
				case "1": 
					if (Requests[i].vk_id == Args.Index) {
						RootItem.FindChild("Photo center/Texture").GetComponent<UITexture>().mainTexture = Args.www.texture;
                    }
				break;
				case "2": 
					if (Requests[i].fb_id == Args.Index) {
						RootItem.FindChild("Photo center/Texture").GetComponent<UITexture>().mainTexture = Args.www.texture;
                    }
				break;
			}
		}
	}



	public void UpdateItemsCount() {
		LabItemsCount.text = GE.GUI.PageSocial.CountConfirmRequests.ToString();
		// New items are the current count minus the last stored count. For example, 5 against a
		// stored 3 shows "+2". The exclamation mark is raised only when the user is on another
		// page.
		int NewItems = GE.GUI.PageSocial.CountConfirmRequests - PlayerPrefs.GetInt("CountConfirmRequests", 0);
		if (NewItems > 0) {
			LabNewItemsCount.gameObject.SetActive(true);
			LabNewItemsCount.text = "+" + NewItems;
            if (GE.GUI.CurPage != TGuiPageType.Social) GE.GUI.PageSocial.ExcPoint.SetActive(true);
		} else {
			LabNewItemsCount.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// VK names are shown as first and last name, while Facebook names use the first name only.
	/// </summary>
	public void UpdateName (TSocUserInfo userInfo, string socNet) {
		int ItemsCount = RootList.childCount;
		for (int i=0; i<ItemsCount; i++) {
			Transform RootItem = RootList.GetChild(i);
			switch (socNet) {
				case "1": 
					if (Requests[i].vk_id != userInfo.SocID) continue;
					else {
						RootItem.FindChild("Name").GetComponent<UILabel>().text = userInfo.FirstName + " " + userInfo.LastName;
						break;
					}
				
				case "2": 
					if (Requests[i].fb_id != userInfo.SocID) continue;
					else {
						RootItem.FindChild("Name").GetComponent<UILabel>().text = userInfo.FirstName;
						break;
					}
			}
		}
	}




}
