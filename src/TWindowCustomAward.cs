/*
 * Lists arbitrary rewards keyed by item slot. Prepare rebuilds the visible items from AwardList
 * when the window is shown, and OK clears the list.
 */
using System.Collections.Generic;

using UnityEngine;

public class TWindowCustomAward : TBasePage 
{
	[SerializeField]
	private GameObject ItemsRoot;
	[SerializeField]
	private Transform[] AwardItems;
	[SerializeField]
   	private UIScrollView m_ScrollView;
	/// <summary>
	/// Keys are indexes into AwardItems, and the values are the amounts shown. Callers fill this
	/// before showing the window.
	/// </summary>
	public Dictionary<int, long> AwardList = new Dictionary<int, long>();
	
	public void ButOkClick()
	{
		AwardList.Clear();
		HidePage();
	}
	
	public void GenerateRewardsList()
	{
		foreach (Transform item in AwardItems) 
		{
			item.gameObject.SetActive(false);
		}

		foreach (KeyValuePair<int, long> reward in AwardList) 
		{
			// Keys beyond the slot array are skipped.
			if (reward.Key < AwardItems.Length)
			{
				AwardItems[reward.Key].gameObject.SetActive(true);
				string strValue = reward.Value.ToString();
				// Amounts up to 1000 are shown in full. For example, 1000 shows as "1000", while
				// 1001 is shortened.
				if (reward.Value > 1000)
					strValue = GE.Misc.ShortMoneyText(reward.Value);
				AwardItems[reward.Key].FindChild("Value").GetComponent<UILabel>().text = strValue;
			}
		}

		// Repositioned after activation so that hidden slots leave no gaps.
		ItemsRoot.GetComponent<UIGrid>().Reposition();
        m_ScrollView.ResetPosition();
	}

	public override void Prepare()
	{
		GenerateRewardsList();
	}
}
