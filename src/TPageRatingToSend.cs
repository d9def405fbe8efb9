/*
 * Lets the player spend creations for rating points. On its first call Prepare caches one row per
 * child of ItemsRoot, giving row i its ID, its tier name and the per-unit rating from
 * GE.Formulas.CreaturesRating; each call then asks every row to refresh. Sending turns the row's
 * chosen amount into rating, saves locally and on the server, and marks both leaderboard tabs of
 * GE.GUI.PageRating for a fresh fetch.
 */
using UnityEngine;

    public class TPageRatingToSend : TBasePage
    {
        public GameObject RootHideableObjs;

        public TGUIItemRatingToSell[] Items;
        public Transform ItemsRoot;
        private bool isCachedItems = false;
        public UILabel RatingLab;

        override public void HidePage()
        {
            RootHideableObjs.SetActive(false);
        }

        override public void Prepare()
        {
            RatingLab.text = GE.Player.Rating.ToString();

            if (!isCachedItems)
            {
                Items = new TGUIItemRatingToSell[ItemsRoot.childCount];
                for (int i = 0; i < ItemsRoot.childCount; i++)
                {
                    Items[i] = ItemsRoot.GetChild(i).GetComponent<TGUIItemRatingToSell>();
                    Items[i].ID = i;
                    // Row i matches creation index i, which the rank page fills from tag i + 1, so
                    // index 0 is stardust. Rows past index 7 keep their default name.
                    switch (i)
                    {
                        case 0:
                            Items[i].NameLab.SetTerm("Rank/Stardust");
                            break;
                        case 1:
                            Items[i].NameLab.SetTerm("Rank/Asteroid");
                            break;
                        case 2:
                            Items[i].NameLab.SetTerm("Rank/Asteroid field");
                            break;
                        case 3:
                            Items[i].NameLab.SetTerm("Rank/Small planet");
                            break;
                        case 4:
                            Items[i].NameLab.SetTerm("Rank/Major planet");
                            break;
                        case 5:
                            Items[i].NameLab.SetTerm("Rank/Star");
                            break;
                        case 6:
                            Items[i].NameLab.SetTerm("Rank/Star system");
                            break;
                        case 7:
                            Items[i].NameLab.SetTerm("Rank/Star cluster");
                            break;
                    }
                    Items[i].RatingOneLab.text = "+" + GE.Formulas.CreaturesRating(i);
                }
                isCachedItems = true;
            }

            // Runs on every Prepare, so the counts reflect sends and new creations.
            for (int i = 0; i < ItemsRoot.childCount; i++)
            {
                Items[i].SetContent();
            }
        }

        override public void ShowPage()
        {
            gameObject.SetActive(false);
            gameObject.SetActive(true);
            Prepare();
            RootHideableObjs.SetActive(true);
        }

        public void ButSendClick(int id)
        {
            int allCreatsCount = GE.Player.GetRankCreations(id);
            if (allCreatsCount < 1) return;

            // The amount is clamped to what is owned: owning 5 with 8 selected sends 5. A selected
            // amount of 0 or below returns without any change.
            int creatsCountToSend = Mathf.Clamp(Items[id].UseAmount, 0, allCreatsCount);

            if (creatsCountToSend < 1) return;

            int oneCreatRating = GE.Formulas.CreaturesRating(id);
            // Example: 3 units worth 10 each add 30 rating.
            GE.Player.Rating += oneCreatRating * creatsCountToSend;
            GE.Player.AddRankCreations(id, -creatsCountToSend);
            GE.Game.SaveGame();
            GE.Server.UpdateRating();
            GE.Game.SaveGameToServer();

            Prepare();

            // Marks both tabs as stale so the next view of the rating page fetches updated lists.
            GE.GUI.PageRating.IsNeedUpdateFriends = true;
            GE.GUI.PageRating.IsNeedUpdateTotal = true;
        }
    }
