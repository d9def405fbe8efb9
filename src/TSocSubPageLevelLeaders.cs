/*
 * Fills a scrollable leaderboard with one row per friend from the social page's Friends array,
 * then sorts the rows by level, highest first, and writes their places. Prepare asks the server
 * for the player's UID or the friend list. GenerateFriendsList rebuilds every row, and
 * SortLeaderboard hands SortByLevel to the UIGrid before UpdateNumbers runs. FriendItems keeps
 * rows in Friends order, so PhotoLoaded and UpdateName can use a friend's index even after the
 * grid reorders rows on screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;

public class TSocSubPageLevelLeaders : TBasePage {

	public GameObject PrefListItem;
	public Transform RootList;
	UIGrid Grid;
	public Transform[] FriendItems;
	/// <summary>
	/// Set once rows are built; it makes Prepare skip the friend request and OnEnable renumber
	/// places.
	/// </summary>
	public bool ListGenerated;
	UIScrollView ScrollView;

	void Awake() {
		if (!ScrollView)
			ScrollView = RootList.transform.parent.GetComponent<UIScrollView>();
	}

	void OnEnable() {
		if (ListGenerated)
			StartCoroutine(UpdatePlacesAfterHalfSec());
	}

	public void ShowFriends() {
		GenerateFriendsList();
	}

	/// <summary>
	/// Grows FriendItems by one, copying the old rows, and appends a row filled the same way as in
	/// GenerateFriendsList; it neither sorts nor renumbers.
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
		
		// A social network icon shows only when that id isn't "0".
		xform.FindChild("SocNets/vk").gameObject.SetActive(friendInfo.vk_id != "0");
		xform.FindChild("SocNets/fb").gameObject.SetActive(friendInfo.fb_id != "0");
		
		FriendItems[newLength - 1] = xform;
	}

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
		// With no friends the old rows are still gone, and no sort or invite star follows.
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

		// Plays the invite star from its start when the invite sub-page is hidden and the list has
		// fewer than two rows; childCount counts only the new rows because the old ones were
		// detached.
		if (!GE.GUI.PageSocial.SubPageInvite.gameObject.activeSelf && GE.GUI.PageSocial.SocSubPageLevelLeaders.RootList.childCount < 2) {
			GE.GUI.PageSocial.ButSocInviteStar.gameObject.SetActive(true);
			GE.GUI.PageSocial.ButSocInviteStar.ResetToBeginning();
			GE.GUI.PageSocial.ButSocInviteStar.PlayForward();
		}
	}

	public override void Prepare() {
		// While the UID is "0" it is requested first; otherwise friends are fetched only if the
		// list isn't built yet.
		if (GE.Soc.UID == "0") {
			GE.Soc.GetUIDFromServer();
		} else {
			if (!ListGenerated) GE.Server.GetFriends();
		}
	}

	public int SortByLevel(Transform a, Transform b) {
		// Levels are parsed back from the row labels, so each must still hold the integer text set
		// when the row was made. Returning -1 when A is higher puts higher levels first: levels 5,
		// 12, 7 sort as 12, 7, 5.
		int iA = int.Parse(a.FindChild("1 Value").GetComponent<UILabel>().text);
		int iB = int.Parse(b.FindChild("1 Value").GetComponent<UILabel>().text);
		
		if (iA > iB) {
			return -1;
		} else if (iA < iB) {
			return 1;
		}
		return 0;
	}

	public void PhotoLoaded(int Index) {
		FriendItems[Index].FindChild("Photo center/Texture").GetComponent<UITexture>().mainTexture = GE.GUI.PageSocial.Friends[Index].Photo;
	}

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

	public void UpdateNumbers() {
		if (Grid == null) Grid = RootList.GetComponent<UIGrid>();
		// GetChildList returns rows in the grid's sorted order, so places run 1, 2, 3 down that
		// order.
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
