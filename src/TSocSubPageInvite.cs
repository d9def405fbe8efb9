/*
 * Drives the invite flow through its steps: choose a network or a code, search, pick a friend, and
 * confirm. Prepare resets the view to step 1. Search results arrive in Friends and are rebuilt
 * into rows by GenerateFriendsList. Each rebuild raises Validation so that late photo downloads
 * from an earlier search are dropped. Sending an invite stores InProgressUserInfo and
 * BufferTexture. SuccessSendRequestToInviteCallBack later uses them to add an outgoing-request row
 * on the out-requests page and to bump CountOutRequests.
 */
using UnityEngine;


public class TSocSubPageInvite : TBasePage {

	public ESocNets			SelSoc;
	public UIInput			PartName;

	public TSocUserInfo[]	Friends;

	public int				SelFriendIndex;
	public string			SelFriendSocID;


	public GameObject		PrefListItem;
	public Transform		RootList;
	/// <summary>
	/// Generation counter for search results. It is sent with each photo download and compared in
	/// PhotoLoaded.
	/// </summary>
	public int				Validation;

	public GameObject Lock;

	public GameObject Step1SelSoc;
	public GameObject Step2Search;
	public GameObject Step3List;
	public GameObject Step4Confirm;

	public GameObject StepFb1SelButton;
	public GameObject StepCodeSelButton;
	public GameObject ButShowFbInviteDialog;

	public UILabel InfoConfirmName;
	public UITexture InfoConfirmPhoto;


	/// <summary>
	/// This is the invite in flight. The send-result callback turns it into an outgoing-request
	/// row.
	/// </summary>
	public JsonRequestsToFriends InProgressUserInfo;
	public Texture BufferTexture;


	public UIToggle ButInviteInVk;
	public UIToggle ButInviteInFb;
	public UIToggle ButInviteInCode;
	public UIInput InpCode;

	public Texture DefFriendPhoto;





	/// <summary>
	/// This relies on ButClickSendInvite having set SelFriendIndex and filled the confirmation
	/// photo. That photo is kept in BufferTexture for the outgoing row.
	/// </summary>
	public void ButClickConfirmSendInvite () {
		
		Lock.SetActive(true);
 		
		string FriendName = Friends[SelFriendIndex].FirstName + " " + Friends[SelFriendIndex].LastName;
		
		InProgressUserInfo = new JsonRequestsToFriends {
			soc_userid = Friends[SelFriendIndex].SocID,
			socnet = GE.Soc.SelNet.SocNetID,
			user_name = FriendName
		};
		BufferTexture = InfoConfirmPhoto.mainTexture;
		SelFriendSocID = Friends[SelFriendIndex].SocID;
		
		GE.Soc.SendInvite(SelFriendSocID, FriendName);
		
		Step4Confirm.SetActive(false);
        GE.Game.VkSendInviteButClick++;
        GE.GA.LogEvent("Social", "VkSendInviteButClick", GE.Game.VkSendInviteButClick.ToString(), 1);
        GE.Game.Save();
	}	
	
	
	
	/// <summary>
	/// Only the first character of Status selects the case. A "0" reports failure and returns
	/// before the counter is touched. Any other first character, known or not, ends by incrementing
	/// CountOutRequests.
	/// </summary>
	public void SuccessSendRequestToInviteCallBack (string Status) {
		string TempString = Status.Substring(0,1);
		
		switch (TempString) {
			case "0":
				GE.GUI.WindowShortMsg.ShowMessage(EMsgType.Failure);
                Lock.SetActive(false);
			return;
			
			case "1":
				GE.GUI.PageSocial.SubPageOutRequests.AddSingleRequestItem(InProgressUserInfo, BufferTexture);
				GE.Soc.SelNet.SendInviteToWall(SelFriendSocID);

                GE.Game.VkPostWallSuccess++;
                GE.GA.LogEvent("Social", "VkPostWallSuccess", GE.Game.VkPostWallSuccess.ToString(), 1);
                GE.Game.VkSendInviteSuccess += 1;
                GE.GA.LogEvent("Social", "VkSendInviteSuccess", GE.Game.VkSendInviteSuccess.ToString(), 1);
                GE.Game.Save();
			break;
			
			case "2":
				// Network "3" marks a code invite. The text after the first character becomes the
				// row's name, so "2ABC" gives "ABC".
				if (InProgressUserInfo.socnet == "3") {
					string Code = Status.Substring(1, Status.Length-1);
					InProgressUserInfo.user_name = Code;

                    GE.Game.CodeSendInviteSuccess++;
                    GE.GA.LogEvent("Social", "CodeSendInviteSuccess", GE.Game.CodeSendInviteSuccess.ToString(), 1);
				}
				GE.GUI.PageSocial.SubPageOutRequests.AddSingleRequestItem(InProgressUserInfo, BufferTexture);
				GE.GUI.WindowShortMsg.ShowMessage(EMsgType.SendInviteSuccessed);

                GE.Game.VkSendInviteSuccess += 1;
                GE.GA.LogEvent("Social", "VkSendInviteSuccess", GE.Game.VkSendInviteSuccess.ToString(), 1);
                GE.Game.Save();
			break;
		}
		
		GE.GUI.PageSocial.CountOutRequests++;
		GE.GUI.PageSocial.UpdateButsNums();		
		Lock.SetActive(false);
	}







	public void ButClickFindFriends () {
		GE.Soc.SendRequestFindFriends(PartName.value);
		Step3List.SetActive(true);
	}




	public void ButClickSendInvite (int SelFriend) {
		SelFriendIndex = SelFriend;
		InfoConfirmName.text = RootList.GetChild(SelFriend).FindChild("Name").GetComponent<UILabel>().text;
		InfoConfirmPhoto.mainTexture = RootList.GetChild(SelFriend).FindChild("Photo center/Texture").GetComponent<UITexture>().mainTexture;
		Step4Confirm.SetActive(true);
	}





	public void ButClickSendInviteByCode() {
		string Code = InpCode.value;
		if (string.IsNullOrEmpty(Code)) return;
		// Empty codes and codes longer than 8 characters are ignored without locking the page.
		if (Code.Length > 8) return;

		Lock.SetActive(true);
		GE.Soc.SendInviteByCode(Code);
		
		InProgressUserInfo = new JsonRequestsToFriends {
			soc_userid = B58.DecodeBase58(Code).ToString(),
			socnet = "3"
		};
		// Code invites have no friend photo, so the outgoing row uses the default picture.
		BufferTexture = DefFriendPhoto;
		
		Step4Confirm.SetActive(false);

        GE.Game.CodeSendInviteButClick++;
        GE.GA.LogEvent("Social", "CodeSendInviteButClick", GE.Game.CodeSendInviteButClick.ToString(), 1);
        GE.Game.Save();
    }

	public void ButClickSelInCode () {
		Prepare();
		if (GE.Soc.UID == "0") {
			GE.GUI.PageSocial.ButSocLogins.value = true;
		}
		StepCodeSelButton.SetActive(true);
	}



	public void ButClickSelSocFb () {
		Prepare();
		// When not logged in, the page switches to the login toggle and prepares that subpage
		// instead of selecting the network. The Facebook button step is shown in both cases.
		if (!GE.Soc.fb.isUserLoggedIn) {
            GE.GUI.PageSocial.ButSocLogins.value = true;
            GE.GUI.PageSocial.SocSubSocials.Prepare();
		} else {
			GE.Soc.SelectSocNet(ESocNets.fb);
		}
		StepFb1SelButton.SetActive(true);
	}




	public void ButClickSelSocVK () {
		Prepare();
		if (!GE.Soc.vk.isUserLoggedIn) {
            GE.GUI.PageSocial.ButSocLogins.value = true;
		} else {
			GE.Soc.SelectSocNet(ESocNets.vk);
		}
		Step2Search.SetActive(true);
	}





	public void ButClickShowFbInviteDialog () {
		ButShowFbInviteDialog.SetActive(false);
		GE.Soc.fb.ShowInviteRequestDialog();
	}









	public void GenerateFriendsList () {
		
		Validation++;
		
		// Unparenting each child right away removes it from RootList, so child indices refer only
		// to the new rows. Destruction otherwise waits until the frame ends.
		for (int i=RootList.childCount-1; i>=0; i--) {
			Transform child = RootList.GetChild(i);
			GE.Destroy(child);
			child.parent = null;
		}
		
		foreach (Transform child in RootList) {
			Destroy (child.gameObject);
		}

		
		if (Friends == null || Friends.Length == 0) return;
		
		int ItemsCount = Friends.Length;
		
		for (int i=0; i<ItemsCount; i++) {
			
			GameObject newItem = NGUITools.AddChild(RootList.gameObject, PrefListItem);
			Transform newItemTransform = newItem.transform;
			newItemTransform.localPosition = new Vector3(0f, i + 20, 0f);
			
			newItemTransform.FindChild("Name").GetComponent<UILabel>().text = Friends[i].FirstName + " " + Friends[i].LastName;
			
			newItem.GetComponent<TTagInt>().TagInt = i;
			
			if (!string.IsNullOrEmpty(Friends[i].Photo)) {
				// Each download is tagged with the row index and the current Validation. For
				// example, after a second search Validation is 2, so a late reply tagged "1" is
				// ignored.
				GE.Soc.PhotoDownloader.Download(Friends[i].Photo, EFriendsLists.FindedFriends, i.ToString(), Validation.ToString());
			}
		}

		RootList.GetComponent<UIGrid>().repositionNow = true;
		UIScrollView ScrollView = RootList.parent.GetComponent<UIScrollView>();
		ScrollView.verticalScrollBar.value = 0;
		ScrollView.Scroll(0.001f);
	}







	public void PhotoLoaded (TPhotoDownloaderArgs Args) {
		// Results from an older search, or downloads that returned an error, leave the rows
		// unchanged. Args.Index is parsed back into the child index.
		if (Args.Validation != Validation.ToString()) return;
		if (string.IsNullOrEmpty(Args.www.error)) {
			RootList.GetChild(int.Parse(Args.Index)).FindChild("Photo center/Texture").GetComponent<UITexture>().mainTexture = Args.www.texture;
		}
	}



	public override void Prepare () {

		Lock.SetActive(false);

		if (GE.Soc.UID == "0") {
			GE.Soc.GetUIDFromServer();
		} else if (!GE.GUI.PageSocial.SubPageOutRequests.ListGenerated) {
			GE.Server.GetOutRequestsToFriends();
		}

		// Every step object except the first is hidden, so the flow always restarts at choosing a
		// network or a code.
		Step1SelSoc.SetActive(true);
		Step2Search.SetActive(false);
		Step3List.SetActive(false);
		Step4Confirm.SetActive(false);
		StepFb1SelButton.SetActive(false);
		StepCodeSelButton.SetActive(false);
	}



}
