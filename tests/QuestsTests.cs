/*
 * Checks the quest panel, quest progress driven by map actions, the level-up window, the bird and
 * the 2048 award window. Quests are kept in GE.QM.Quests, and only the first QuestsCount slots
 * count. Tests that need particular quests set QuestsCount to 0 and fill slots with Give. Reward
 * tests read the values a window shows, click OK, and compare them with the change in money,
 * experience or resources.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Quests, experience and level-up, the reward windows and the birds.</summary>
public class QuestsTests : GameScene
{
    /// <summary>A quest of that type, far from done, in the next free slot.</summary>
    static TQuest Give(EQuestType type, int sub = 0)
    {
        // Index is set to the slot the quest lands in before QuestsCount is incremented. A
        // ValueNeed of one million means a single action moves the quest by 1 without completing
        // it.
        TQuest quest = new TQuest { Type = type, ValueNeed = 1000000, ValueSub = sub, Index = GE.QM.QuestsCount };
        GE.QM.Quests[GE.QM.QuestsCount++] = quest;
        return quest;
    }

    [Fact]
    public void QuestPanelShowsTheQuestsAndARowOpensItsDescriptionShowMeAndRefuse()
    {
        PlayToMap();
        Transform rows = GE.GUI.PanelQuests.RootList.transform;
        // After the map opens there are three quests, with one panel row each. The first quest is
        // BuyAutoCharge, with progress "0 / 1".
        Assert.Equal(3, GE.QM.QuestsCount);
        Assert.Equal(3, rows.childCount);
        TQuest first = GE.QM.Quests[0];
        Assert.Equal(EQuestType.BuyAutoCharge, first.Type);

        TWindowQuestDescr descr = GE.GUI.WindowQuestDescr;
        Do(() => SceneRunner.Send(rows.GetChild(0).gameObject, "OnClick"));
        Assert.True(descr.gameObject.activeSelf);
        Assert.Equal("Quests/BuyAutoCharge", descr.Name.GetComponent<UILabel>().text);
        Assert.Equal(first.AwardMoney.ToString(), descr.Money.text);
        Assert.Equal("0 / 1", descr.ValueCur.text);

        // Show me: the factory without auto charge, on its upgrade window.
        Do(descr.ShowMeButClick);
        Assert.False(descr.gameObject.activeSelf);
        Assert.Equal(TGuiPageType.SelCellFactory, GE.GUI.CurPage);
        Assert.Equal(new Vector2Int(1, 2), GE.Map.SelCell.ID);
        Do(GE.Navigation.GoBackFromSelCell);

        // Refuse: a ticket for the quest and its row.
        int tickets = GE.Player.Tickets;
        SceneRunner.Wait(1);
        Do(() => SceneRunner.Send(rows.GetChild(0).gameObject, "OnClick"));
        // Refusing costs one ticket and removes the quest from the live slots. The panel keeps one
        // row per remaining quest.
        Do(descr.ShowPopupRefuse);
        Assert.True(descr.ButRefuse.activeSelf);
        Do(descr.ButRefuseClick);
        Assert.False(descr.gameObject.activeSelf);
        Assert.Equal(tickets - 1, GE.Player.Tickets);
        Assert.DoesNotContain(first, GE.QM.Quests.Take(GE.QM.QuestsCount));
        Assert.Equal(GE.QM.QuestsCount, rows.childCount);
        Assert.Empty(Errors);
    }

    [Fact]
    public void DoingAQuestCompletesItAndItsTakeButtonPaysWhatTheWindowShows()
    {
        PlayToMap();
        TQuest quest = GE.QM.Quests[0];
        Do(() => SceneRunner.Send(GE.GUI.PanelQuests.RootList.transform.GetChild(0).gameObject, "OnClick"));
        Do(GE.GUI.WindowQuestDescr.ShowMeButClick);
        // The player is given exactly the auto-charge cost, so the upgrade is affordable and
        // completes the quest.
        GE.Player.Money = GE.Formulas.AutoChargeUpgradeCost();
        Do(GE.GUI.PageSelCellFactory.ButUpgradeAutoChargeClick);

        TWindowQuestComplete window = GE.GUI.WindowQuestComplete;
        Assert.True(window.gameObject.activeSelf);
        Assert.Equal("Quests/BuyAutoCharge", window.Name.GetComponent<UILabel>().text);
        // The OK button appears only after the reward animation. The values are read after the
        // 20-second wait, when they have reached their final numbers.
        Assert.False(window.AnimButOK.activeSelf);
        SceneRunner.Wait(20);
        Assert.True(window.AnimButOK.activeSelf);
        string money = Label(window.ItemsRoot.transform, "ItemPrefMoney/Value");
        string exp = Label(window.ItemsRoot.transform, "ItemPrefExp/Value");

        long moneyBefore = GE.Player.Money;
        int expBefore = GE.Player.CurExp;
        // OK is called directly. The quest leaves the live slots at once, but the row count is
        // compared only after one frame.
        window.ButOkClick();
        Assert.Equal(money, (GE.Player.Money - moneyBefore).ToString());
        Assert.Equal(exp, (GE.Player.CurExp - expBefore).ToString());
        Assert.DoesNotContain(quest, GE.QM.Quests.Take(GE.QM.QuestsCount));
        SceneRunner.Frame();
        Assert.Equal(GE.QM.QuestsCount, GE.GUI.PanelQuests.RootList.transform.childCount);
        Assert.Empty(Errors);
    }

    [Fact]
    public void FactoryWorkAndSalesProgressTheirQuests()
    {
        PlayToMap();
        // The slots are cleared and six fresh quests are given. Two are SendXCountYGrade, one for
        // grade 0 and one for grade 1, to tell the grades apart.
        GE.QM.QuestsCount = 0;
        TQuest charge = Give(EQuestType.Charge), force = Give(EQuestType.ForceFactoryWork), sell = Give(EQuestType.SellRes),
            send = Give(EQuestType.SendRes), sendGrade0 = Give(EQuestType.SendXCountYGrade, 0), sendGrade1 = Give(EQuestType.SendXCountYGrade, 1);

        // Selling the store's resources counts their price.
        Do(() => GE.Gameplay.CellClick(new Vector2Int(2, 2)));
        long money = GE.Player.Money;
        // Selling through the base's first button adds the sale price to the sell quest, so its
        // value equals the money gained.
        Do(() => GE.GUI.PageSelCellBase.ButOnClick(0, GE.GUI.PageSelCellBase.RootList.transform.Find("But0").gameObject));
        Assert.Equal(GE.Player.Money - money, sell.Value);
        Do(GE.Navigation.GoBackFromSelCell);

        // The auto factory charges and sends grade 0 again; speeding up a working factory forces it.
        SceneRunner.Wait(15);
        Assert.True(charge.Value > 0);
        Assert.True(send.Value > 0);
        Assert.Equal(send.Value, sendGrade0.Value);
        Assert.Equal(0, sendGrade1.Value);
        SceneRunner.Wait(1);
        Do(() => GE.Gameplay.CellClick(new Vector2Int(1, 2)));
        // One forced run out of a million is 0.0001 %, which rounds up to 1 percent.
        Do(GE.GUI.PageSelCellFactory.ButUseMaxPoint);
        Assert.Equal(1, force.Value);
        Assert.Equal(1, force.Percents); // rounded up
        Assert.Empty(Errors);
    }

    [Fact]
    public void PurchasesAndUpgradesProgressTheirQuests()
    {
        PlayToMap();
        GE.QM.QuestsCount = 0;
        // Seven quests, one per action. The actions below are done once each, and every quest must
        // end at exactly 1.
        TQuest[] quests = new[] { EQuestType.UpgradeBase, EQuestType.UpgradeGenerator, EQuestType.BuyAutoCharge, EQuestType.UpgradeFactory,
            EQuestType.LernSkill, EQuestType.BuyCell, EQuestType.BuildTransfFactory }.Select(t => Give(t)).ToArray();
        GE.Player.Money = 1000000;

        Do(() => GE.Gameplay.CellClick(new Vector2Int(2, 2)));
        Do(GE.GUI.PageSelCellBase.ButUpgradeClick);
        Do(GE.Navigation.GoToGeneratorPage);
        Do(GE.GUI.PageGenerator.ButUpgradeClick);
        Do(GE.Navigation.GoBackFromGeneratorPage);
        Do(GE.Navigation.GoBackFromSelCell);
        SceneRunner.Wait(1);
        Do(() => GE.Gameplay.CellClick(new Vector2Int(1, 2)));
        Do(GE.GUI.PageSelCellFactory.ButUpgradeAutoChargeClick);
        Do(GE.GUI.PageSelCellFactory.ButUpgradeClick);
        Do(GE.Navigation.GoToPlayerPage);
        Do(() => GE.GUI.PagePlayer.SubPageImproves.SkillButIncClickMax(1));
        Do(GE.Navigation.GoBackFromPlayerPage);
        SceneRunner.Wait(1);
        Do(() => GE.Gameplay.CellClick(new Vector2Int(2, 1)));
        Do(GE.GUI.PageSelCellToBuy.BuyCell);
        Do(() => GE.Gameplay.BuildFactoryOnSelCell(0));

        Assert.All(quests, q => Assert.Equal(1, q.Value));
        Assert.Empty(Errors);
    }

    [Fact]
    public void EnoughExperienceOpensTheLevelUpWindowWhoseOkRaisesTheLevelAndPaysWhatItShows()
    {
        PlayToMap();
        TWindowLvlUp window = GE.GUI.WindowLvlUp;
        // Adding exactly the missing experience opens the window at level 1. Its money value
        // starts at "0" and counts up during the animation.
        Do(() => GE.Player.AddExp(GE.Player.ExpToLvlUp - GE.Player.CurExp));
        Assert.True(window.gameObject.activeSelf);
        Assert.Equal("1", Label(window.transform, "Window/Content/Level value"));
        Assert.Equal("0", Label(window.transform, "ItemsRoot/ItemPrefMoney/Value"));
        SceneRunner.Wait(20);
        Assert.True(window.AnimButOK.activeSelf);
        string money = Label(window.transform, "ItemsRoot/ItemPrefMoney/Value");
        string res = Label(window.transform, "ItemsRoot/ItemPrefRes/Value");
        // The money total must equal the sum of its three parts, with the "+" signs trimmed. For
        // example, "100", "+20" and "+5" give 125.
        Assert.Equal((long.Parse(Label(window.transform, "ItemsRoot/ItemPrefMoney/1 Value Def")) + long.Parse(Label(window.transform, "ItemsRoot/ItemPrefMoney/2 Value player").TrimStart('+'))
            + long.Parse(Label(window.transform, "ItemsRoot/ItemPrefMoney/3 Value boost").TrimStart('+'))).ToString(), money);

        long moneyBefore = GE.Player.Money;
        // The resource grade and its stock are read before OK, so the change can be measured
        // against the shown value.
        int grade = GE.Player.AwardLvlUpResGrade.CurValue;
        int resBefore = GE.Map.Base.GetResAmount(grade);
        window.ButOkClick();
        Assert.Equal(1, GE.Player.Level);
        Assert.Equal(money, (GE.Player.Money - moneyBefore).ToString());
        Assert.Equal(res, (GE.Map.Base.GetResAmount(grade) - resBefore).ToString());
        SceneRunner.Frame();
        Assert.False(window.gameObject.activeSelf);
        // After a frame the window is closed and the top panel's level label, which carries a
        // trailing space, reads 1.
        Assert.Equal("1 ", GE.GUI.PanelTop.LevelLab.text);
        Assert.Empty(Errors);
    }

    [Fact]
    public void ABirdFliesOverTheMapAndAClickPaysItsAwardInTheAwardWindow()
    {
        PlayToMap();
        Assert.Null(SceneRunner.FindActive("Bird"));
        // No bird is active at first. After 181 seconds one has spawned.
        SceneRunner.Wait(181);
        GameObject bird = SceneRunner.FindActive("Bird");
        Assert.NotNull(bird);

        long money = GE.Player.Money;
        int exp = GE.Player.CurExp, points = GE.Player.SpeedUpPoints;
        Do(() => SceneRunner.Send(bird, "OnClick"));
        Assert.Null(SceneRunner.FindActive("Bird"));
        TWindowCustomAward window = GE.GUI.WindowCustomAward;
        Assert.True(window.gameObject.activeSelf);
        Transform items = window.transform.Find("ItemsRoot");
        // Award3 is money and Award2 is experience, each equal to the change in the balance.
        // Award4 is 200 speed-up points. Award0 and Award1 stay hidden.
        Assert.Equal((GE.Player.Money - money).ToString(), Label(items, "Award3/Value"));
        Assert.Equal((GE.Player.CurExp - exp).ToString(), Label(items, "Award2/Value"));
        Assert.Equal(200, GE.Player.SpeedUpPoints - points);
        Assert.Equal("200", Label(items, "Award4/Value"));
        Assert.False(items.Find("Award0").gameObject.activeSelf);
        Assert.False(items.Find("Award1").gameObject.activeSelf);

        Do(window.ButOkClick);
        Assert.False(window.gameObject.activeSelf);
        // OK empties the award list, so a later award starts from a clean list.
        Assert.Empty(window.AwardList);

        // An award over two billion, from a top-grade factory's income, is paid and listed whole.
        GE.Player.Factorys[0].GradeFactory = 9;
        GE.Player.Factorys[0].ProduceAmount = 20;
        SceneRunner.FindActive("BirdManager").GetComponent<BirdManager>().m_FTime = 0;
        SceneRunner.Frame();
        money = GE.Player.Money;
        Do(() => SceneRunner.Send(SceneRunner.FindActive("Bird"), "OnClick"));
        Assert.True(GE.Player.Money - money > 2000000000);
        Assert.Equal(GE.Player.Money - money, window.AwardList[3]);
        Assert.Empty(Errors);
    }

    [Fact]
    public void The2048AwardWindowPaysWhatItShows()
    {
        PlayToMap();
        TWindowAward2048 window = GE.GUI.WindowAward2048;
        Do(window.ShowPage);
        // The labels may carry padding, so they are trimmed before being compared with the balance
        // changes.
        string money = Label(window.transform, "ItemsRoot/ItemPrefMoney/Value").Trim();
        string exp = Label(window.transform, "ItemsRoot/ItemPrefExp/Value").Trim();
        long moneyBefore = GE.Player.Money;
        int expBefore = GE.Player.CurExp;
        window.ButOkClick();
        Assert.Equal(money, (GE.Player.Money - moneyBefore).ToString());
        Assert.Equal(exp, (GE.Player.CurExp - expBefore).ToString());
        Assert.False(window.gameObject.activeSelf);
        Assert.Empty(Errors);
    }
}
