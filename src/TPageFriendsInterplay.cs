/*
 * Builds and maintains a ranked list of friends, one row per entry in the social page's friend
 * array, through which the player spends a limited count of speed-up points claims.
 * GenerateFriendsList and AddNewFriendItem create rows, SortFriends orders them by the level shown
 * in each row and renumbers places, and UpdateButtons refreshes lock, button and counter state
 * from the shared game state. Each row's m_Index must match its friend's position in
 * GE.GUI.PageSocial.Friends, because every lookup goes through that array. ShowPage runs Prepare
 * only when the player meets FriendsInterplay.NEED_LEVEL, and Update re-shows the page when the
 * buff switches off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
	
public class TPageFriendsInterplay : TBasePage
{
	public UITweener MainPanelTween;
	
	
	public GameObject NavButHighlight;
	public GameObject HideableRoot;
	
	public GameObject PrefListItem;
	public Transform RootList;
	UIGrid Grid;
	public GUIItemFriendInterPlay[] FriendItems;
	public bool ListGenerated = false;
	
	UIScrollView ScrollView;
	int m_PlayerPos=0;
	
	public UILabel Timer;
	public UILabel m_Counts;
	public UITweener NeedLevelPanelTween;
	
	public BuffButton m_BuffButton;
	
	private Buff m_Buff;
	
	private bool m_IsBuffLastUpdateEnabled;
	
	[SerializeField]
	private BuyBuffPopup m_BuyBuffPopup;
	[SerializeField]
	private GameObject m_BuyBuffPopupRoot;
	
	
	void Awake()
	{
		if(!ScrollView)
		{
			ScrollView = RootList.transform.parent.GetComponent<UIScrollView>();
		}
	}
	
	void OnEnable()
	{
		if(ListGenerated)
		{
			// Place numbers are refreshed after a short delay so the grid has repositioned first;
			// the wait is half a second.
			StartCoroutine(UpdatePlacesAfterHalfSec());	
		}
	}
	
	
	/// <summary>
	/// Clearing IsNewDay comes before the claim, and UpdateButtons then hides the used button and
	/// shows the lowered counter.
	/// </summary>
	public void ButtonItemClick(int friendIndex)
	{
		GE.FriendsInterplay.IsNewDay = 0;
		
		FullFriendInfo info = GE.GUI.PageSocial.Friends[friendIndex];
		GE.FriendsInterplay.StartSpeedUpPointsFromFriend(info.UID);
		UpdateButtons();
		
	}
	
	
	/// <summary>
	/// Replays the place animation on the clicked row and on the player's own row; m_PlayerPos is
	/// only set by GenerateFriendsList.
	/// </summary>
	public void ClickOnLock(int friendIndex)
	{
		FriendItems[friendIndex].m_PlaceTween.ResetToBeginning();
		FriendItems[friendIndex].m_PlaceTween.PlayForward();
		
		FriendItems[m_PlayerPos].m_PlaceTween.ResetToBeginning();
		FriendItems[m_PlayerPos].m_PlaceTween.PlayForward();
		
	}
	
	public void UpdateButtons()
	{
		foreach(GUIItemFriendInterPlay item in FriendItems)
		{
			FullFriendInfo info = GE.GUI.PageSocial.Friends[item.m_Index];
			string UID = info.UID;
			
			// The lock is shown while the player's level is below the friend's, e.g. player 4 and
			// friend 6.
			item.m_LockObj.SetActive(GE.Player.Level<info.Level);
			
			// No button for a friend already used or for the player's own row.
			item.m_Button.SetActive(!GE.FriendsInterplay.IsFriendSpeedUpPointsUsed(UID) && UID!=GE.Soc.UID);
		
			if(item.m_Button.activeSelf)
			{
				// With zero claims left the button stays visible but cannot be clicked.
				item.m_ButtonCollider.enabled = GE.FriendsInterplay.m_Counts>0;
				
				// Deactivating and reactivating makes Unity run the button's disable and enable
				// handlers again.
				item.m_Button.SetActive(false);
				item.m_Button.SetActive(true);
				
				int bonus = GE.FriendsInterplay.GetSpeedUpPointsAmount(info.Level);
				item.m_ButtonText.text = bonus.ToString();
			}
		}
		
		m_Counts.text = GE.FriendsInterplay.m_Counts.ToString();
		
		if(GE.FriendsInterplay.m_Counts==0)
		{
			m_Counts.color = Color.red;
		}
		else
		{
			m_Counts.color = Color.white;
		}
	}
	
	
	public void ShowFriends()
	{
		GenerateFriendsList();
	}
	
	/// <summary>
	/// Grows FriendItems by one, copying the old rows. The new row gets the last index, so the new
	/// friend must already be the last entry of PageSocial.Friends.
	/// </summary>
	public void AddNewFriendItem(FullFriendInfo friendInfo)
	{
		int length = FriendItems.Length + 1;
		GUIItemFriendInterPlay[] oldList = FriendItems;
		FriendItems = new GUIItemFriendInterPlay[length];
		
		for(int i=0; i<oldList.Length; i++)
		{
			FriendItems[i] = oldList[i];
		}
		
		GameObject newObject = NGUITools.AddChild(RootList.gameObject, PrefListItem);
		GUIItemFriendInterPlay Item = newObject.GetComponent<GUIItemFriendInterPlay>();
		
		Transform t = Item.transform;
		t.localPosition = new Vector3(0.0f, -10.0f , 0.0f);
		
		Item.m_Level.text = friendInfo.Level.ToString();
		Item.m_FriendName.text = friendInfo.Name;
		if(friendInfo.UID==GE.Soc.UID)
		{
			Item.m_FriendName.color = GE.Const.ColorGreen;
		}
		
		Item.m_Index = length-1;
		
		// The first bonus text is level times two, e.g. level 7 gives 14; UpdateButtons rewrites
		// it if the button is active.
		int bonus = friendInfo.Level * 2;
		Item.m_ButtonText.text = bonus.ToString();
		
		FriendItems[length-1] = Item;
		
		SortFriends();
		UpdateButtons();
	}
	
	private void GenerateFriendsList()
	{
		
		ListGenerated = true;
		
		// Old rows are destroyed before the new list is built, and detached at once, as Destroy
		// waits for the end of the frame.
		foreach(Transform item in RootList)
		{
			Destroy(item.gameObject);
		}
		RootList.DetachChildren();
		
		if(!ScrollView)
		{
			ScrollView = RootList.transform.parent.GetComponent<UIScrollView>();
		}
		ScrollView.ResetPosition();
		
		FullFriendInfo[] friends = GE.GUI.PageSocial.Friends;
		
		// With no friends, FriendItems is emptied and nothing is sorted.
		if(friends==null || friends.Length==0)
		{
			FriendItems = new GUIItemFriendInterPlay[0];
			return;
		}
		
		int count = friends.Length;
		
		FriendItems = new GUIItemFriendInterPlay[count];
		
		for(int i=0; i<count; i++)
		{
			GameObject newObject = NGUITools.AddChild(RootList.gameObject, PrefListItem);
			GUIItemFriendInterPlay Item = newObject.GetComponent<GUIItemFriendInterPlay>();
			
			Transform t = Item.transform;
			// Placeholder positions, e.g. i = 3 gives y = 23; the grid sets the real layout in
			// SortFriends.
			t.localPosition = new Vector3(0.0f, 1.0f*i + 20 , 0.0f);
			
			Item.m_Level.text = friends[i].Level.ToString();
			Item.m_FriendName.text = friends[i].Name;
			if(friends[i].UID==GE.Soc.UID)
			{
				m_PlayerPos = i;
				Item.m_FriendName.color = GE.Const.ColorGreen;
				Item.m_Button.SetActive(false);
			}
			
			Item.m_Index = i;
			
			int bonus = GE.FriendsInterplay.GetSpeedUpPointsAmount(friends[i].Level);
			Item.m_ButtonText.text = bonus.ToString();
			
			FriendItems[i] = Item;
			
		}
		
		SortFriends();
		
		UpdateButtons();
		
	}
	
	public override void  Prepare()
	{	
		GE.FriendsInterplay.ExclPointForButLuck.SetActive(false);
		
		NavButHighlight.SetActive(true);
		
		Timer.gameObject.SetActive(false);
		
		// A UID of "0" leads to a UID request; if that call returns false, an empty friend array
		// goes to the social page's callback.
		if(GE.Soc.UID=="0")
		{
			if(!GE.Soc.GetUIDFromServer())
			{
				GE.GUI.PageSocial.GetFriendsCallBack(new JsonFullFriendInfo[0]);
			}
			
			
		}
		else
		{
			if(!GE.GUI.PageSocial.ListGenerated)
			{
				GE.Server.GetFriends();
			}
		}
		
		UpdateButtons();
		
		// m_Buff is kept for Update and the buy popup.
		m_Buff = GE.Buffs.GetBuff(BuffType.FriendsSpeedUpPoints);
		
		if(m_Buff.IsAvailable())
		{
			m_BuffButton.gameObject.SetActive(true);
			m_BuffButton.SetContent(m_Buff);
		}
		else
		{
			m_BuffButton.gameObject.SetActive(false);
		}
		
		m_BuyBuffPopupRoot.SetActive(false);
		
	}
	
    /// <summary>
    /// Sorts rows by the number in their "1 Value" child label, highest first: levels 12 and 5 give
    /// -1, so 12 comes first. int.Parse throws if that label is not a number.
    /// </summary>
    public int SortByLevel(Transform a, Transform b)
    {
        var aLevel = int.Parse(a.FindChild("1 Value").GetComponent<UILabel>().text);
        var bLevel = int.Parse(b.FindChild("1 Value").GetComponent<UILabel>().text);
        if(aLevel > bLevel)
        {
            return -1;
        }
        if(aLevel < bLevel)
        {
            return +1;
        }
        return 0;
    }
	
	public void SortFriends()
	{
		if(Grid==null)
		{
			Grid = RootList.GetComponent<UIGrid>();
		}
		
		Grid.onCustomSort = SortByLevel;

        Grid.Reposition();
		
		
		ScrollView.ResetPosition();
		
		// Grid is enabled after repositioning, and numbering follows the sorted order.
		Grid.enabled = true;
		
		UpdateNumbers();
		
		
	}
		
	public void UpdateName(int Index)
	{
		FriendItems[Index].m_FriendName.text = GE.GUI.PageSocial.Friends[Index].Name;
	}
	
	
	/// <summary>
	/// Writes 1-based places in the grid's current child order, so it must run after sorting.
	/// </summary>
	public void UpdateNumbers()
	{
		if(Grid==null)
		{
			Grid = RootList.GetComponent<UIGrid>();
		}
		List<Transform> list = Grid.GetChildList();
	
		for(int i=0, count = list.Count; i<count; i++)
		{
			int place = i+1;
			list[i].FindChild("Place").GetComponent<UILabel>().text = place.ToString();
		}
	}
	
	
	private IEnumerator UpdatePlacesAfterHalfSec()
	{
		yield return new WaitForSeconds(0.5f);
		
		UpdateNumbers();
	}
	
	
	void Update()
	{
		if(m_Buff==null || GE.GUI.CurPage!=TGuiPageType.FriendsInterplay)
		{
			return;
		}
		
		// Only a change from enabled to disabled re-shows the page, once, so the buff button and
		// counts are rebuilt.
		if(m_IsBuffLastUpdateEnabled && !m_Buff.m_Enable)
		{
			ShowPage();
			
			m_IsBuffLastUpdateEnabled = false;
			return;
		}
		
		if(m_Buff.m_Enable)
		{
			m_IsBuffLastUpdateEnabled = true;
		}
	}
	
	public override void  ShowPage()
	{
		// The off and on toggle fires OnEnable, which renumbers places when a list already exists.
		gameObject.SetActive(false);
		gameObject.SetActive(true);
		
		HideableRoot.SetActive(true);
		
		if(GE.Player.Level>=FriendsInterplay.NEED_LEVEL)
		{
			Prepare();
			
			MainPanelTween.gameObject.SetActive(true);
			MainPanelTween.PlayForward();
		}
		else
		{
			NeedLevelPanelTween.gameObject.SetActive(true);
			NeedLevelPanelTween.PlayForward();
		}
		
	}
	
	/// <summary>
	/// Reverses both panel tweens instead of deactivating them, unlike HidePageImmediately.
	/// </summary>
	public override void  HidePage()
	{
		
		NavButHighlight.SetActive(false);
		
		HideableRoot.SetActive(false);
		
		MainPanelTween.PlayReverse();
		
		
		NeedLevelPanelTween.PlayReverse();
		
		m_BuyBuffPopupRoot.SetActive(false);
		
	}
	
	public void HidePageImmediately()
	{
		
		NavButHighlight.SetActive(false);
		
		HideableRoot.SetActive(false);
		
		MainPanelTween.gameObject.SetActive(false);
		
		
		NeedLevelPanelTween.gameObject.SetActive(false);
		
		m_BuyBuffPopupRoot.SetActive(false);
		
	}
	
	public void HideBuyBuffPopup()
	{
		m_BuyBuffPopupRoot.SetActive(false);
		
	}
	
	public void ShowBuyBuffPopup()
	{
		m_BuyBuffPopupRoot.SetActive(true);
		m_BuyBuffPopup.SetContent(m_Buff);
		
	}
	
}
