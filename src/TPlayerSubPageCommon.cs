/*
 * Fills a player stats panel. It builds one list row per exemplar entry, each with a localized,
 * coloured name and a particle render, then refreshes labels from GE.Player, the map bonuses and
 * the best 2048 score. UpdateAll builds the list once, guarded by AmnekonTypesListCreated. It
 * rebuilds the list if the first row's effect has left the Particle12 layer, then highlights rows
 * up to the player's max grade and scrolls to it.
 */
using UnityEngine;

public class TPlayerSubPageCommon : MonoBehaviour
{
    /// <summary>
    /// Set to true after UpdateAll first calls GenerateFactoryList, so later refreshes skip
    /// building the list.
    /// </summary>
    public bool AmnekonTypesListCreated = false;
    public GameObject PrefListBut;
    public GameObject RootList;
    public UIScrollBar m_ScrollBar;
    public I2.Loc.Localize RankLab;
    public UILabel LevelLab;
    public UILabel ExpLab;
    public UILabel AmnekonsLab;
    public UILabel GradeLab;
    public UILabel Rewards2048Lab;
    public UILabel Score2048Lab;
    public UILabel MoneyLab;
    public UILabel SpeedUpPointsLab;
    public UILabel LuckLab;
    public UILabel LicenseLab;

    //*****************************************************************
    //* 
    //*****************************************************************
    public void GenerateFactoryList()
    {
        Transform Root = RootList.transform;
        // The loop runs to the exemplar list length, not the child count, so RootList needs at
        // least that many children or GetChild throws. The index i also selects the name term and
        // colour.
        for (int i = 0; i < GE.ExemplarList.List.Length; i++)
        {
            Transform F = Root.GetChild(i);

            //Имя
            I2.Loc.Localize L = F.FindChild("Container/Name").GetComponent<I2.Loc.Localize>();
            L.SetTerm(GE.Const.Factory.ColorsText[i]);
            L.GetComponent<UILabel>().color = GE.Const.Factory.Colors[i];
            
            //Анимация
            GameObject g = GE.Renders.CreateCompletedRes(i, F.FindChild("Container/PFXCenter").transform, new Vector3(0, 0, 0));
            g.layer = (int)ELayers.Particle12; //Ами ресы внутри HUD-a TPlayerPage
            g.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }        
    }

    //*****************************************************************
    //* Обновление счётчиков на этой странице
    //*****************************************************************
    public void UpdateAll()
    {        
        //Генерация списка
        if (!AmnekonTypesListCreated)
        {
            GenerateFactoryList();
            AmnekonTypesListCreated = true;
        }
        //Ранг
        switch (GE.Player.Rank)
        {
            // A rank outside 0..8 matches no case, so RankLab keeps whatever term it had before.
            case 0: RankLab.SetTerm("Rank/Emptiness"); break;
            case 1: RankLab.SetTerm("Rank/Stardust"); break;
            case 2: RankLab.SetTerm("Rank/Asteroid"); break;
            case 3: RankLab.SetTerm("Rank/Asteroid field"); break;
            case 4: RankLab.SetTerm("Rank/Small planet"); break;
            case 5: RankLab.SetTerm("Rank/Major planet"); break;
            case 6: RankLab.SetTerm("Rank/Star"); break; //Звезда-го-во-рит!!!
            case 7: RankLab.SetTerm("Rank/Star system"); break;
            case 8: RankLab.SetTerm("Rank/Star cluster"); break;
        }
        LevelLab.text = GE.Player.Level.ToString();        
        ExpLab.text = GE.Misc.ShortMoneyText(GE.Player.CurExp) + " / " + GE.Misc.ShortMoneyText(GE.Player.ExpToLvlUp);        

        AmnekonsLab.text = GE.Player.Factorys.Length.ToString();

        // Counts the slots in both the base and generator bonus arrays. A slot counts as collected
        // only when it equals TBuffState.ON. For example, 3 base slots and 2 generator slots with
        // two set ON shows "2 / 5".
        int RewardsCount = GE.Map.Base.Bonuses.Length + GE.Map.Generator.Bonuses.Length; //Макс бонусов на карте
        int RewardsCollected = 0; //Текущее кол-во полученных бонусов
        for (int i = 0; i < GE.Map.Base.Bonuses.Length; i++)
            if (GE.Map.Base.Bonuses[i] == (int)TBuffState.ON) RewardsCollected++;
        for (int i = 0; i < GE.Map.Generator.Bonuses.Length; i++)
            if (GE.Map.Generator.Bonuses[i] == (int)TBuffState.ON) RewardsCollected++;

        Rewards2048Lab.text = RewardsCollected + " / " + RewardsCount;

        Score2048Lab.text = GE.Game2048.ScoreBest.ToString();        
        // FactorysMaxGrade indexes both ColorsText and Colors, so it must lie within their range.
        GradeLab.text = I2.Loc.LocalizationManager.GetTermTranslation(GE.Const.Factory.ColorsText[GE.Player.FactorysMaxGrade]);
        GradeLab.color = GE.Const.Factory.Colors[GE.Player.FactorysMaxGrade];
        MoneyLab.text = GE.Misc.ShortMoneyText(GE.Player.Money);
        SpeedUpPointsLab.text = GE.Misc.ShortMoneyText(GE.Player.SpeedUpPoints);
        LuckLab.text = GE.Player.Tickets.ToString();
        LicenseLab.text = GE.Player.LicenseAutoSend.ToString();

        //Немного хаков для рестарта шейдеров (принудительная их перекомпиляция) внутри PFX (в противном случае лажает при одних Андроид-платформах)
        SpeedUpPointsLab.gameObject.SetActive(false);
        LuckLab.gameObject.SetActive(false);
        LicenseLab.gameObject.SetActive(false);

        SpeedUpPointsLab.gameObject.SetActive(true);
        LuckLab.gameObject.SetActive(true);
        LicenseLab.gameObject.SetActive(true);

        // Finds the render that CreateCompletedRes spawned under the first row by its "(Clone)"
        // name. Only that row is checked for a layer change.
        if (RootList.transform.GetChild(0).FindChild("Container/PFXCenter/CompletedRes(Clone)").gameObject.layer != (int)ELayers.Particle12)
        {
            GenerateFactoryList();
            Debug.Log("Сбились слои у PFX в PlayerPage");
        }
        //Уровни шаблонов
        Transform Root = RootList.transform;
        // MaxIndex drives both the highlight and the scrollbar. The scroll value is MaxIndex /
        // (entries - 1), so grade 3 with 7 entries gives 3/6 = 0.5.
        int MaxIndex = GE.Player.FactorysMaxGrade; //Максимальный уровень        
        // This loop uses the real child count, while GenerateFactoryList uses the exemplar list
        // length. Rows whose index is at or below MaxIndex are highlighted.
        for (int i = 0; i < Root.childCount; i++)
        {
            Transform F = Root.GetChild(i);
            //Подсветка
            F.FindChild("Container/Highlight").gameObject.SetActive(i <= MaxIndex);
        }
        //Скроллер
        m_ScrollBar.value = (float)MaxIndex / (float)(GE.ExemplarList.List.Length - 1);
    }
}
