/*
 * Shows, for VK and Facebook, either a login button or the connected content, along with the
 * player's referral code and progress toward a free license earned through friends. Prepare sets
 * all of this from GE.Soc and the saved game.
 */
using UnityEngine;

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


	/// <summary>
	/// The offline content is hidden before the Facebook SDK is initialised; login runs in the init
	/// callback.
	/// </summary>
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

	
	public override void Prepare() {
		// A uid below 1 means there is none yet, so the page asks the server for one and shows the
		// connect prompt. Otherwise the code shown is the uid in Base58.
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
	/// The free license is offered while fewer than 24 auto-send licenses are in use, counting
	/// factories with AutoSendRes plus LicenseAutoSend.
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

		int tmpMaxFriendsIndex = GE.GUI.PageSocial.Friends.Length - 1;
		// FreeLicenseFriends is only ever raised here, to one less than the length of the friends
		// array.
		if (GE.Game.FreeLicenseFriends < tmpMaxFriendsIndex) GE.Game.FreeLicenseFriends = tmpMaxFriendsIndex;
		FreeLicenseNowFriends.text = GE.Game.FreeLicenseFriends.ToString();

		// Next target: 0 gives 1, 1 gives 2, 2-3 give 4, 4-6 give 7 and 7-9 give 10. After that it
		// is the next multiple of 5 above, so 12 gives 15 and 15 gives 20.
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
		// For example, 12 of 15 sets the bar to 0.8 and shows 80%.
		float tempPer = (float)GE.Game.FreeLicenseFriends / tempFriendsCount;
		FreeLicenseProgressBar.value = tempPer;
		tempPer = 100 * tempPer;
		FreeLicensePercent.text = Mathf.RoundToInt(tempPer) + "%";
	}
}
