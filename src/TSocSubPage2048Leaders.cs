/*
 * Builds and maintains a friends leaderboard of scores, shown as rows made from a prefab under
 * RootList. GenerateFriendsList rebuilds every row from the friends array and then calls
 * SortLeaderboard. SortLeaderboard orders the grid by score with SortByScore and numbers the
 * places 1..n. FriendItems keeps the rows in the friends array's order, whatever order the grid
 * shows them in, so PhotoLoaded and UpdateName can address a row by its friend index. When the
 * page is re-enabled after a list has been built, the places are renumbered half a second later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class TSocSubPage2048Leaders : TBasePage {

	public GameObject		PrefListItem;

	public Transform		RootList;
	UIGrid					Grid;

	public Transform[]		FriendItems;

	/// <summary>
	/// Set once a list has been built. It stops Prepare from requesting friends again and lets
	/// OnEnable renumber places.
	/// </summary>
	public bool				ListGenerated;

	UIScrollView			ScrollView;







	void Awake () {
		// The scroll view is taken from RootList's parent, so the prefab layout must put RootList
		// directly under it.
		if (!ScrollView) ScrollView = RootList.transform.parent.GetComponent<UIScrollView>();
	}


	void OnEnable () {
		if (ListGenerated) {
			StartCoroutine(UpdatePlacesAfterHalfSec());
		}
	}






	public void ShowFriends () {
		GenerateFriendsList();
	}

	/// <summary>
	/// Grows FriendItems by one slot, copies the old rows across, and appends the new row last. For
	/// example, 4 rows become a 5-slot array with the new row at index 4. The method itself does
	/// not sort the grid or renumber places.
	/// </summary>
	public void AddNewFriendItem (FullFriendInfo friendInfo) {
		int NewLength = FriendItems.Length+1;
		Transform[] BufferArray = FriendItems;
		FriendItems = new Transform[NewLength];
		for (int i=0; i<BufferArray.Length; i++) FriendItems[i] = BufferArray[i];

		GameObject newItem = NGUITools.AddChild(RootList.gameObject, PrefListItem);
		Transform newItemTransform = newItem.transform;
		newItemTransform.localPosition = new Vector3(0f, -10, 0f);	

		newItemTransform.FindChild("1 Value").GetComponent<UILabel>().text = friendInfo.Score2048.ToString();
		UILabel NameElement = newItemTransform.FindChild("Name").GetComponent<UILabel>();
        NameElement.text = friendInfo.Name;
        // Rows for the local player's own UID are drawn in the green constant.
        if (friendInfo.UID == GE.Soc.UID) {
            NameElement.color = GE.Const.ColorGreen;
        }

		// An id of "0" counts as having no account on that network, so its icon is hidden.
		newItemTransform.FindChild("SocNets/vk").gameObject.SetActive(friendInfo.vk_id != "0");
		newItemTransform.FindChild("SocNets/fb").gameObject.SetActive(friendInfo.fb_id != "0");

		FriendItems[NewLength-1] = newItemTransform;
	}


	void GenerateFriendsList () {
		ListGenerated = true;
		foreach (Transform child in RootList) {
			Destroy (child.gameObject);
		}
		// Destroy waits for the end of the frame; detached, the old rows are out of the new sort.
		RootList.DetachChildren();

		if (!ScrollView) ScrollView = RootList.transform.parent.GetComponent<UIScrollView>();	
		// Resetting before the early return means an empty friends list still leaves the view at
		// its start.
		ScrollView.ResetPosition();	
		
		FullFriendInfo[] Friends = GE.GUI.PageSocial.Friends;
		if (Friends == null || Friends.Length == 0) return;
		int ItemsCount = Friends.Length;
		
		FriendItems = new Transform[ItemsCount];
		
		for (int i=0; i<ItemsCount; i++) {			
			GameObject newItem = NGUITools.AddChild(RootList.gameObject, PrefListItem);
			Transform newItemTransform = newItem.transform;
			// This is only a starting position. SortLeaderboard's Reposition lays the rows out
			// afterwards.
			newItemTransform.localPosition = new Vector3(0f, i + 20, 0f);
			
			newItemTransform.FindChild("1 Value").GetComponent<UILabel>().text = Friends[i].Score2048.ToString();
			UILabel NameLab = newItemTransform.FindChild("Name").GetComponent<UILabel>();
			NameLab.text = Friends[i].Name;
			if (Friends[i].UID == GE.Soc.UID) NameLab.color = GE.Const.ColorGreen;
			
			newItemTransform.FindChild("SocNets/vk").gameObject.SetActive(Friends[i].vk_id != "0");
			newItemTransform.FindChild("SocNets/fb").gameObject.SetActive(Friends[i].fb_id != "0");
			FriendItems[i] = newItemTransform;
		}
		
		SortLeaderboard();
	}


	/// <summary>
	/// A UID of "0" means none is known yet, so the UID is requested first. Friends are fetched
	/// only while no list has been built.
	/// </summary>
	public override void Prepare () {
		if (GE.Soc.UID == "0") {
			GE.Soc.GetUIDFromServer();
		} else  if (!ListGenerated) {
			GE.Server.GetFriends();
		}
	}



	/// <summary>
	/// Sorts in descending order. For scores 50 and 30 it returns -1, so 50 comes first, and equal
	/// scores return 0. It parses the "1 Value" label text, so that label must hold the integer
	/// that Score2048.ToString() wrote.
	/// </summary>
	public int SortByScore (Transform a, Transform b) {
		int A = int.Parse(a.FindChild("1 Value").GetComponent<UILabel>().text);
		int B = int.Parse(b.FindChild("1 Value").GetComponent<UILabel>().text);		

		if (A>B) return -1;
		else if (A<B) return 1;
		else return 0;
	}


	/// <summary>
	/// Index is the position in the friends array, which matches FriendItems because sorting moves
	/// only the grid and not the array.
	/// </summary>
	public void PhotoLoaded (int Index) {
		FriendItems[Index].FindChild("Photo center/Texture").GetComponent<UITexture>().mainTexture = GE.GUI.PageSocial.Friends[Index].Photo;
		
	}

	public void SortLeaderboard () {
		if (Grid == null) Grid = RootList.GetComponent<UIGrid>();
		// The custom comparer must be set before Reposition so that the layout uses score order.
		Grid.onCustomSort = SortByScore;
		Grid.Reposition();
		ScrollView.ResetPosition();
		Grid.enabled = true;
		
		UpdateNumbers();
	}

	public void UpdateName (int Index) {
		FriendItems[Index].FindChild("Name").GetComponent<UILabel>().text = GE.GUI.PageSocial.Friends[Index].Name;
	}

	public void UpdateNumbers () {
		if (Grid == null) Grid = RootList.GetComponent<UIGrid>();
		// Places follow the order of the grid's child list. The first entry gets "1", the second
		// "2", and so on.
		List<Transform> VisibleItems = Grid.GetChildList();
		int count = VisibleItems.Count;
		for (int j=0; j<count; j++) {
			int num = j+1;
			VisibleItems[j].FindChild("Place").GetComponent<UILabel>().text = num.ToString();
		}
	}



	/// <summary>
	/// Waits half a second, giving the grid time to settle before places are
	/// renumbered.
	/// </summary>
	IEnumerator UpdatePlacesAfterHalfSec () {
		yield return new WaitForSeconds(0.5f);
		UpdateNumbers();
	}


}
