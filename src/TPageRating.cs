/*
 * Shows a leaderboard page with two tabs, friends and total, drawn into a fixed pool of row items
 * under ItemsRoot. ShowPage only opens the list when the player is at least level NEED_LEVEL and
 * the social UID is not "0"; otherwise it shows a gating panel. When the list opens, Prepare
 * caches the rows once and asks GE.Server for the active tab's list if that tab's update flag is
 * set. The callback methods clear the flag and draw the list if its tab is still active, so
 * FriendsRatings or TotalRatings must be filled before they run. Each tab keeps its own scroll
 * value, saved when switching tabs and restored after the grid is laid out.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

    public class TPageRating : TBasePage
    {
        public UITweener MainPanelTween;
        public GameObject RootHideableObjs;
        public GameObject NavButHighlight;

        /// <summary>
        /// Number of rows in the pool; ItemsRoot needs at least this many children that carry
        /// TGUIItemRatingTop.
        /// </summary>
        public int ItemsCount = 100;
        private bool isCachedItems = false;

        TGUIItemRatingTop[] Items;
        public Transform ItemsRoot;
        public UIGrid Grid;

        public UILabel PlayerPosLab;
        public UILabel PlayerRatingLab;

        public UIScrollView m_ScrollView;
        public UIScrollBar m_Scroll;
        public float m_FriendScrollValue;
        public float m_TotalScrollValue;

        /// <summary>
        /// Set to true to make the next view of that tab fetch fresh data; the callbacks clear it.
        /// </summary>
        public bool IsNeedUpdateFriends = true;
        public bool IsNeedUpdateTotal = true;
        public bool IsShowingTopFriends = true;

        public JsonRatingOneUser[] FriendsRatings;
        public JsonRatingOneUser[] TotalRatings;
        public static int NEED_LEVEL = 50;

        /// <summary>
        /// A position of 0, or one above this value, is shown as " &gt; " followed by this value
        /// instead of a number.
        /// </summary>
        public int MaxPlayerPos = 3000;
        public int UserPosInFriends = 0;
        public int UserPosInTotal = 0;

        //need level
        public UITweener NeedLevelPanelTween;
        public UITweener NeedSocNetPanelTween;

        void Awake()
        {
            // Starts hidden without playing any tween.
            HidePageImmediately();
        }
       
        /// <summary>
        /// Reverses all three panel tweens, whichever of them was showing.
        /// </summary>
        override public void HidePage()
        {
            NavButHighlight.SetActive(false);
            MainPanelTween.PlayReverse();
            NeedLevelPanelTween.PlayReverse();
            NeedSocNetPanelTween.PlayReverse();
            RootHideableObjs.SetActive(false);
        }

        public void HidePageImmediately()
        {
            NavButHighlight.SetActive(false);
            MainPanelTween.gameObject.SetActive(false);
            NeedLevelPanelTween.gameObject.SetActive(false);
            NeedSocNetPanelTween.gameObject.SetActive(false);
            RootHideableObjs.SetActive(false);
        }

        override public void Prepare()
        {
            //set content
            NavButHighlight.SetActive(true);
            PlayerRatingLab.text = GE.Player.Rating.ToString();
            // Rows are cached on first use and hidden, so the pool starts empty.
            if (!isCachedItems)
            {
                Items = new TGUIItemRatingTop[ItemsCount];
                for (int i = 0; i < ItemsCount; i++)
                {
                    Items[i] = ItemsRoot.GetChild(i).GetComponent<TGUIItemRatingTop>();
                }
                isCachedItems = true;
                HideItems();
            }

            if (IsShowingTopFriends)
            {
                if (IsNeedUpdateFriends)
                {
                    GE.Server.GetRatingFriends();
                }
            }
            else
            {
                // Only the active tab is requested; the other tab loads when its button is
                // clicked.
                if (IsNeedUpdateTotal) GE.Server.GetRatingTotal();
            }
        }

    override public void ShowPage()
    {
        // Turning the page off and then on fires OnEnable again for this page.
        gameObject.SetActive(false);
        gameObject.SetActive(true);

        RootHideableObjs.SetActive(true);

        // The level check comes first: below NEED_LEVEL only the level panel shows, whatever the
        // UID is.
        if (GE.Player.Level >= NEED_LEVEL)
        {
            if (GE.Soc.UID == "0")
            {
                NeedSocNetPanelTween.gameObject.SetActive(true);
                NeedSocNetPanelTween.PlayForward();
            }
            else
            {
                Prepare();
                //show
                MainPanelTween.gameObject.SetActive(true);
                MainPanelTween.PlayForward();
            }
        }
        else
        {
            NeedLevelPanelTween.gameObject.SetActive(true);
            NeedLevelPanelTween.PlayForward();
        }
    }

        public void ButShowRaitingFriendsClick()
        {
            IsShowingTopFriends = true;
            // The tab being left stores its scroll value so RepositionGrid can restore it when
            // that tab comes back.
            m_TotalScrollValue = m_Scroll.value;

            HideItems();
            if (IsNeedUpdateFriends)
            {
                GE.Server.GetRatingFriends();
            }
            else
            {
                ShowFriendsTop();
            }
        }

        public void ButShowRaitingTotalClick()
        {
            IsShowingTopFriends = false;
            m_FriendScrollValue = m_Scroll.value;

            HideItems();
            if (IsNeedUpdateTotal)
            {
                GE.Server.GetRatingTotal();
            }
            else
            {
                ShowTotalTop();
            }
        }

        /// <summary>
        /// Draws only if the friends tab is still selected. Otherwise the data stays stored, and
        /// ButShowRaitingFriendsClick draws it without a new request when the user switches back.
        /// </summary>
        public void GetRatingFriendsCallBack()
        {
            
            IsNeedUpdateFriends = false;
            if (IsShowingTopFriends)
            {
                ShowFriendsTop();
            }
        }

        public void GetRatingTotalCallBack()
        {
            IsNeedUpdateTotal = false;
            if (!IsShowingTopFriends)
            {
                ShowTotalTop();
            }
        }

        /// <summary>
        /// Turns off every pooled row and its highlight; needs the Items cache from Prepare.
        /// </summary>
        public void HideItems()
        {
            for (int i = 0; i < ItemsCount; i++)
            {
                Items[i].Shine.SetActive(false);
                Items[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Reposition applies the grid's sorting, so it must run after the row values are set. The
        /// scroll value is restored after ResetPosition, which would otherwise override it.
        /// </summary>
        public void RepositionGrid()
        {
            Grid.Reposition();
            m_ScrollView.ResetPosition();
            if (IsShowingTopFriends)
            {
                m_Scroll.value = m_FriendScrollValue;
            }
            else
            {
                m_Scroll.value = m_TotalScrollValue;
            }
        }

        public void ShowFriendsTop()
        {
            // Rows and the highlight of an earlier list are cleared first.
            HideItems();
            // The first entry's position is the fallback, used when the player's own UID is not
            // found among the rows.
            UserPosInFriends = Int32.Parse(FriendsRatings[0].pos);

            // Friends rows are sorted by rating, highest first, through SortByRating.
            Grid.onCustomSort = SortByRating;
            Grid.sorting = UIGrid.Sorting.Custom;
            int num = FriendsRatings.Length;
            if (num > ItemsCount) num = ItemsCount;
            string ownUid = GE.Soc.UID;
            for (int i = 0; i < num; i++)
            {
                Items[i].gameObject.SetActive(true);
                // This temporary number is replaced by UpdateNumbers after sorting.
                Items[i].PosLab.text = i.ToString();
                Items[i].NameLab.text = FriendsRatings[i].user_name;
                // An empty rating sorts as 0.
                Items[i].Raiting = string.IsNullOrEmpty(FriendsRatings[i].rating) ? 0 : Int32.Parse(FriendsRatings[i].rating);
                Items[i].RatingLab.text = FriendsRatings[i].rating;
                Items[i].UID = FriendsRatings[i].uid;
            }

            RepositionGrid(); //sort 

            // Renumbering after the sort gives 1-based positions in grid order. The player's own
            // position is then read back from their row's label.
            UpdateNumbers();
            for (int i = 0; i < num; i++)
            {
                if (Items[i].UID == ownUid)
                {
                    UserPosInFriends = Int32.Parse(Items[i].PosLab.text);
                    Items[i].NameLab.text = I2.Loc.LocalizationManager.GetTermTranslation("Menu/You");
                    Items[i].Shine.SetActive(true);
                }
            }

            if (UserPosInFriends == 0 || UserPosInFriends > MaxPlayerPos)
            {
                PlayerPosLab.text = " > " + MaxPlayerPos.ToString();
            }
            else
            {
                PlayerPosLab.text = UserPosInFriends.ToString();
            }
        }

        /// <summary>
        /// Entry 0 of TotalRatings only supplies the player's position. Rows come from entry 1
        /// onward, already in server order, so sorting is turned off. Example: 5 entries give 4
        /// rows numbered 1 to 4.
        /// </summary>
        public void ShowTotalTop()
        {
            HideItems();

            UserPosInTotal = Int32.Parse(TotalRatings[0].pos);

            //sort
            Grid.sorting = UIGrid.Sorting.None;
            int num = TotalRatings.Length - 1;
            if (num > ItemsCount) num = ItemsCount;
            string ownUid = GE.Soc.UID;
            for (int j = 0; j < num; j++)
            {
                int k = j + 1;
                Items[j].gameObject.SetActive(true);
                Items[j].PosLab.text = k.ToString();
                Items[j].NameLab.text = TotalRatings[k].user_name;
                Items[j].Raiting = Int32.Parse(TotalRatings[k].rating);
                Items[j].RatingLab.text = TotalRatings[k].rating;
                Items[j].UID = TotalRatings[k].uid;
            }
            RepositionGrid();

            for (int i = 0; i < num; i++)
            {
                if (Items[i].UID == ownUid)
                {
                    UserPosInTotal = Int32.Parse(Items[i].PosLab.text);
                    Items[i].NameLab.text = I2.Loc.LocalizationManager.GetTermTranslation("Menu/You");
                    Items[i].Shine.SetActive(true);
                }
            }

            if (UserPosInTotal == 0 || UserPosInTotal > MaxPlayerPos)
            {
                PlayerPosLab.text = " > " + MaxPlayerPos.ToString();
            }
            else
            {
                PlayerPosLab.text = UserPosInTotal.ToString();
            }
        }

        /// <summary>
        /// Compares b to a to get descending order: ratings of 10 for a and 20 for b return 1,
        /// which puts the 20 first.
        /// </summary>
        public int SortByRating(Transform a, Transform b)
        {
            return (b.GetComponent<TGUIItemRatingTop>().Raiting.CompareTo(a.GetComponent<TGUIItemRatingTop>().Raiting));
        }

        /// <summary>
        /// Numbers follow the grid's current child order, starting at 1.
        /// </summary>
        public void UpdateNumbers()
        {
            List<Transform> childs = Grid.GetChildList();
            int num = childs.Count;
            for (int i = 0; i < num; i++)
            {
                int k = i + 1;
                childs[i].GetComponent<TGUIItemRatingTop>().PosLab.text = k.ToString();
            }
        }
    }
