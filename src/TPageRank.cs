/*
 * Runs the rank page, where the player turns base resources and lower-tier creations into
 * higher-tier creations and so raises their rank. Both click handlers pass a tag to
 * CreateCreations. It checks that tag's recipe against GE.Player creation counts and GE.Map.Base
 * resource amounts, takes away the inputs, and raises GE.Player.Rank when the tag is higher. After
 * a successful create it calls Prepare to redraw, then saves the player and the base. Init must
 * run before Prepare, because Prepare walks the LabAmount and Buts arrays that Init fills from the
 * children of RootButs.
 */
using UnityEngine;

public class TPageRank : TBasePage
{
    public GameObject NavButHighlight;
    public GameObject BlinkButFirsRank;
    public I2.Loc.Localize RankName;
    public I2.Loc.Localize GradeName;
    public Transform RootButs;
    public UILabel[] LabAmount;
    public GameObject[] Buts;

    /// <summary>
    /// Creates as many of the tag's tier as current stock allows, in one call.
    /// </summary>
    public void BatCreatMaxOnClick(int Tag)
    {
        CreateCreations(Tag, true);
    }

    /// <summary>
    /// Creates exactly one of the tag's tier, if the inputs cover it.
    /// </summary>
    public void BatCreatOnClick(int Tag)
    {
        CreateCreations(Tag, false);
    }

    /// <summary>
    /// Tag N from 1 to 8 adds to creation index N-1 and spends base resource N-1. From tag 2 on it
    /// also spends lower creation indexes. A single create needs every input at its threshold. With
    /// maxCreate, each input is divided by its per-unit cost and the smallest result is the count,
    /// so the scarcest input decides it. Tags outside 1 to 8, including 0, match no recipe and
    /// leave CanCreate true, so only the refresh-and-save branch at the end runs.
    /// </summary>
    public void CreateCreations(int Tag, bool maxCreate)
    {
        bool CanCreate = true;
        int CreatedObjs = 0;

        switch (Tag)
        {
            case 0:
                break;
            case 1: //Stardust
                // Stardust needs no lower creations, only 10 of resource 0 per unit.
                if (GE.Map.Base.GetResAmount(0) < 10)
                {
                    CanCreate = false;
                }

                if (CanCreate)
                {
                    if (maxCreate)
                    {
                        // Example: with 35 of resource 0, a max create makes 35 / 10 = 3 stardust
                        // and spends 30, leaving 5.
                        CreatedObjs = GE.Map.Base.GetResAmount(0) / 10;
                    }
                    else
                    {
                        CreatedObjs = 1;
                    }

                    GE.Player.AddRankCreations(0, CreatedObjs);
                    GE.Map.Base.AddResAmount(0, -10 * CreatedObjs);
                }
                break;

            case 2://Asteroid
                // Example of a max create: 9 stardust and 50 of resource 1 give min(9 / 4, 50 /
                // 20) = min(2, 2) = 2 asteroids, spending 8 stardust and 40 of resource 1.
                if ((GE.Player.GetRankCreations(0) < 4) || (GE.Map.Base.GetResAmount(1) < 20))
                {
                    CanCreate = false;
                }

                if (CanCreate)
                {
                    if (maxCreate)
                    {
                        int creates = GE.Player.GetRankCreations(0) / 4;
                        int fromRes = GE.Map.Base.GetResAmount(1) / 20;
                        CreatedObjs = Mathf.Min(creates, fromRes);
                    }
                    else
                    {
                        CreatedObjs = 1;
                    }

                    // The product is added before the inputs are subtracted. In every recipe each
                    // threshold equals its per-unit cost, so the checks above keep every count and
                    // resource at zero or more.
                    GE.Player.AddRankCreations(1, CreatedObjs);
                    GE.Player.AddRankCreations(0, -4 * CreatedObjs);
                    GE.Map.Base.AddResAmount(1, -20 * CreatedObjs);
                }
                break;

            case 3://Asteroid field
                if ((GE.Player.GetRankCreations(1) < 3) || (GE.Map.Base.GetResAmount(2) < 30))
                {
                    CanCreate = false;
                }

                if (CanCreate)
                {
                    if (maxCreate)
                    {
                        int creates = GE.Player.GetRankCreations(1) / 3;
                        int fromRes = GE.Map.Base.GetResAmount(2) / 30;
                        CreatedObjs = Mathf.Min(creates, fromRes);
                    }
                    else
                    {
                        CreatedObjs = 1;
                    }

                    GE.Player.AddRankCreations(2, CreatedObjs);
                    GE.Player.AddRankCreations(1, -3 * CreatedObjs);
                    GE.Map.Base.AddResAmount(2, -30 * CreatedObjs);
                }
                break;

            case 4://Small planet
                if ((GE.Player.GetRankCreations(2) < 2) || (GE.Map.Base.GetResAmount(3) < 40))
                {
                    CanCreate = false;
                }

                if (CanCreate)
                {
                    if (maxCreate)
                    {
                        int creates = GE.Player.GetRankCreations(2) / 2;
                        int fromRes = GE.Map.Base.GetResAmount(3) / 40;
                        CreatedObjs = Mathf.Min(creates, fromRes);
                    }
                    else
                    {
                        CreatedObjs = 1;
                    }

                    GE.Player.AddRankCreations(3, CreatedObjs);
                    GE.Player.AddRankCreations(2, -2 * CreatedObjs);
                    GE.Map.Base.AddResAmount(3, -40 * CreatedObjs);
                }
                break;
            case 5://Major planet
                // Major planet is the first recipe with two creation inputs. Because the
                // thresholds equal the per-unit costs, the max count computed below is at least 1
                // whenever this check passes.
                if ((GE.Player.GetRankCreations(3) < 2) || (GE.Player.GetRankCreations(2) < 1) || (GE.Map.Base.GetResAmount(4) < 60))
                {
                    CanCreate = false;
                }

                if (CanCreate)
                {
                    if (maxCreate)
                    {
                        int count0 = GE.Player.GetRankCreations(3) / 2;
                        int count2 = GE.Player.GetRankCreations(2) / 1;
                        int fromRes = GE.Map.Base.GetResAmount(4) / 60;
                        // Mathf.Min over the array picks the scarcest input. For example, 5 small
                        // planets, 4 asteroid fields and 130 of resource 4 give min(2, 4, 2) = 2.
                        CreatedObjs = Mathf.Min(new int[] { count0, count2, fromRes });
                    }
                    else
                    {
                        CreatedObjs = 1;
                    }

                    GE.Player.AddRankCreations(4, CreatedObjs);
                    GE.Player.AddRankCreations(3, -2 * CreatedObjs);
                    GE.Player.AddRankCreations(2, -1 * CreatedObjs);
                    GE.Map.Base.AddResAmount(4, -60 * CreatedObjs);
                }
                break;

            case 6://Star
                if ((GE.Player.GetRankCreations(4) < 1) || (GE.Player.GetRankCreations(3) < 2) || (GE.Player.GetRankCreations(2) < 3) || (GE.Map.Base.GetResAmount(5) < 80))
                {
                    CanCreate = false;
                }

                if (CanCreate)
                {
                    if (maxCreate)
                    {
                        int count0 = GE.Player.GetRankCreations(4) / 1;
                        int count1 = GE.Player.GetRankCreations(3) / 2;
                        int count2 = GE.Player.GetRankCreations(2) / 3;
                        int fromRes = GE.Map.Base.GetResAmount(5) / 80;
                        CreatedObjs = Mathf.Min(new int[] { count0, count1, count2, fromRes });
                    }
                    else
                    {
                        CreatedObjs = 1;
                    }

                    GE.Player.AddRankCreations(5, CreatedObjs);
                    GE.Player.AddRankCreations(4, -1 * CreatedObjs);
                    GE.Player.AddRankCreations(3, -2 * CreatedObjs);
                    GE.Player.AddRankCreations(2, -3 * CreatedObjs);

                    GE.Map.Base.AddResAmount(5, -80 * CreatedObjs);
                }
                break;

            case 7://Star system
                // Star system takes six creation tiers at once: 1, 2, 3, 5, 10 and 20 of indexes 5
                // down to 0, plus 100 of resource 6.
                if ((GE.Player.GetRankCreations(5) < 1) || (GE.Player.GetRankCreations(4) < 2) || (GE.Player.GetRankCreations(3) < 3) || (GE.Player.GetRankCreations(2) < 5) || (GE.Player.GetRankCreations(1) < 10) || (GE.Player.GetRankCreations(0) < 20) || (GE.Map.Base.GetResAmount(6) < 100))
                {
                    CanCreate = false;
                }

                if (CanCreate)
                {
                    if (maxCreate)
                    {
                        int count0 = GE.Player.GetRankCreations(5) / 1;
                        int count1 = GE.Player.GetRankCreations(4) / 2;
                        int count2 = GE.Player.GetRankCreations(3) / 3;
                        int count3 = GE.Player.GetRankCreations(2) / 5;
                        int count4 = GE.Player.GetRankCreations(1) / 10;
                        int count5 = GE.Player.GetRankCreations(0) / 20;
                        int fromRes = GE.Map.Base.GetResAmount(6) / 100;
                        CreatedObjs = Mathf.Min(new int[] { count0, count1, count2, count3, count4, count5, fromRes });
                    }
                    else
                    {
                        CreatedObjs = 1;
                    }

                    GE.Player.AddRankCreations(6, CreatedObjs);
                    GE.Player.AddRankCreations(5, -1 * CreatedObjs);
                    GE.Player.AddRankCreations(4, -2 * CreatedObjs);
                    GE.Player.AddRankCreations(3, -3 * CreatedObjs);
                    GE.Player.AddRankCreations(2, -5 * CreatedObjs);
                    GE.Player.AddRankCreations(1, -10 * CreatedObjs);
                    GE.Player.AddRankCreations(0, -20 * CreatedObjs);

                    GE.Map.Base.AddResAmount(6, -100 * CreatedObjs);

                }
                break;

            case 8://Star cluster
                // Star cluster needs no tiers below index 5, only star systems, stars and 140 of
                // resource 7.
                if ((GE.Player.GetRankCreations(6) < 1) || (GE.Player.GetRankCreations(5) < 4) || (GE.Map.Base.GetResAmount(7) < 140))
                {
                    CanCreate = false;
                }

                if (CanCreate)
                {
                    if (maxCreate)
                    {
                        int count0 = GE.Player.GetRankCreations(6) / 1;
                        int count1 = GE.Player.GetRankCreations(5) / 4;
                        int fromRes = GE.Map.Base.GetResAmount(7) / 140;
                        CreatedObjs = Mathf.Min(new int[] { count0, count1, fromRes });
                    }
                    else
                    {
                        CreatedObjs = 1;
                    }

                    GE.Player.AddRankCreations(7, CreatedObjs);
                    GE.Player.AddRankCreations(6, -1 * CreatedObjs);
                    GE.Player.AddRankCreations(5, -4 * CreatedObjs);

                    GE.Map.Base.AddResAmount(7, -140 * CreatedObjs);

                }
                break;
        }

        // Reached after any successful recipe, and also for tags that have no recipe.
        if (CanCreate)
        {
            // Rank only rises here; creating a tier at or below the current rank leaves it alone.
            // When it rises, the top panel, both name tweens and the level-up sound play again.
            if (GE.Player.Rank < Tag)
            {
                GE.Player.Rank = Tag;
                GE.GUI.PanelTop.UpdateRank(false);
                // ResetToBeginning before PlayForward restarts the scale pop even when an earlier
                // run of the tween has already finished.
                TweenScale tween = RankName.GetComponent<TweenScale>();
                tween.ResetToBeginning();
                tween.PlayForward();

                tween = GradeName.GetComponent<TweenScale>();
                tween.ResetToBeginning();
                tween.PlayForward();
                GE.Audio.PlaySound(GE.Audio.GUI_LvlUp);
            }
            // Prepare runs before saving so the labels show the new counts. RecalculateStore
            // follows the resource deductions so the base's stored totals are current when it is
            // saved.
            Prepare();
            //Player
            GE.Player.Save(false);

            GE.Map.Base.RecalculateStore();
            GE.Map.Base.Save(false);
            // Turning the page off and on fires OnDisable and OnEnable on it and its children,
            // which re-runs any setup that happens on enable.
            gameObject.SetActive(false);
            gameObject.SetActive(true);
        }
        else
        {
            // Nothing has been spent on this path, because deductions happen only inside the
            // CanCreate blocks.
            GE.GameMsg.AddMsg(TMessage.TheConditionsAreNotMet);
        }
    }

    public void Init()
    {
        // Both arrays hold ResTypeCount - 1 entries, one per creation index. Entry i is found by
        // the child name built from i + 1, so the object named "01 Item" shows creation index 0.
        LabAmount = new UILabel[GE.Const.Factory.ResTypeCount - 1];
        Buts = new GameObject[GE.Const.Factory.ResTypeCount - 1];
        for (int i = 0; i < LabAmount.Length; i++)
        {
            int ind = i + 1;
            LabAmount[i] = RootButs.FindChild("0" + ind + " Item/Amount").GetComponent<UILabel>();
            Buts[i] = RootButs.FindChild("0" + ind + " Item").gameObject;
        }
    }

    override public void HidePage()
    {
        NavButHighlight.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Refreshes the rank name, grade colour and creation counts. Init must already have filled
    /// LabAmount and Buts.
    /// </summary>
    override public void Prepare()
    {
        BlinkButFirsRank.SetActive(false);
        //rank
        int rank = GE.Player.Rank;
        // Ranks outside 0 to 8 leave RankName unchanged. Rank 0 also makes the first-rank button
        // blink.
        switch (rank)
        {
            case 0:
                BlinkButFirsRank.SetActive(true);
                RankName.SetTerm("Rank/Emptiness");
                break;
            case 1:
                RankName.SetTerm("Rank/Stardust");
                break;
            case 2:
                RankName.SetTerm("Rank/Asteroid");
                break;
            case 3:
                RankName.SetTerm("Rank/Asteroid field");
                break;
            case 4:
                RankName.SetTerm("Rank/Small planet");
                break;
            case 5:
                RankName.SetTerm("Rank/Major planet");
                break;
            case 6:
                RankName.SetTerm("Rank/Star");
                break;
            case 7:
                RankName.SetTerm("Rank/Star system");
                break;
            case 8:
                RankName.SetTerm("Rank/Star cluster");
                break;
        }

        // ColorsText and Colors are indexed directly by rank, so both need an entry for every rank
        // that can be reached.
        GradeName.SetTerm(GE.Const.Factory.ColorsText[GE.Player.Rank]);
        GradeName.GetComponent<UILabel>().color = GE.Const.Factory.Colors[GE.Player.Rank];
        for (int i = 0; i < LabAmount.Length; i++)
        {
            UILabel label = LabAmount[i];
            label.text = GE.Player.GetRankCreations(i).ToString();
            // Buttons up to index Rank are shown, so each rank unlocks the next tier. At rank 0
            // only the first button shows; at rank 3, the first four.
            Buts[i].SetActive(i < GE.Player.Rank + 1);
        }
    }

    override public void ShowPage()
    {
        NavButHighlight.SetActive(true);
        gameObject.SetActive(true);
        Prepare();
    }


}
