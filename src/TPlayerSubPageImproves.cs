using UnityEngine;

/// <summary>
/// Upgrade page with skill, award, patronage and licence tabs; each buy handler redraws both skill
/// and award tabs because they draw on the same money.
/// </summary>
public class TPlayerSubPageImproves : MonoBehaviour
{
    public Transform Root;

    //Кнопка покупки на вкладке покровительства
    private GameObject BoostButBuy;

    public UILabel BoostPriceTxt;
    private I2.Loc.Localize BoostCaption;

    private UILabel LabLicence;
    private GameObject ContentLicence1;
    private GameObject ContentLicence3;
    private GameObject ContentLicence5;
    private GameObject ContentLicence10;

    public UILabel License1PriceTxt;
    public UILabel License3PriceTxt;
    public UILabel License5PriceTxt;
    public UILabel License10PriceTxt;

    public UILabel License1DeltaPriceTxt;
    public UILabel License3DeltaPriceTxt;
    public UILabel License5DeltaPriceTxt;
    public UILabel License10DeltaPriceTxt;

    public UILabel NoAdPriceTxt;

    public GameObject ButLicenceFree;

    public UIToggle ButLicenceOpenThisSubPage;
    public UIToggle ButNoAdOpenThisSubPage;
    public UIToggle ButPatronageOpenThisSubPage;
    public UIToggle ButSkillsOpenThisSubPage;

    //*****************************************************************
    //* Событие - Клик по одной кнопке увеличения на вкладке наград
    //*****************************************************************
    public void AwardButIncClick(int Index)
    {
        switch (Index)
        {
            // The single-step buy checks affordability here; IncStep itself is called only when
            // Price does not exceed Money.
            case 1: if (GE.Player.AwardLvlUpMoney.Price <= GE.Player.Money) GE.Player.AwardLvlUpMoney.IncStep(); break;
            case 2: if (GE.Player.AwardLvlUpResGrade.Price <= GE.Player.Money) GE.Player.AwardLvlUpResGrade.IncStep(); break;
            case 3: if (GE.Player.AwardLvlUpResAmount.Price <= GE.Player.Money) GE.Player.AwardLvlUpResAmount.IncStep(); break;
            case 4: if (GE.Player.Award2048Money.Price <= GE.Player.Money) GE.Player.Award2048Money.IncStep(); break;
        }
        UpdateSkills();
        UpdateAwards();
        // Money labels are refreshed after the purchase so they show the already reduced balance.
        GE.GUI.PanelTop.UpdateMoney(0, false); //Обновление звонкой валюты
        GE.GUI.PagePlayer.UpdateMoney(); //и без анимации, дабы избежать прыжков от промежуточных значений 
    }

    //*****************************************************************
    //* Событие - Клик по одной кнопке увеличения на вкладке наград (Max значение)
    //*****************************************************************
    public void AwardButIncClickMax(int Index)
    {
        switch (Index)
        {
            // No affordability check here, unlike the single-step handler; IncStepMax decides how
            // many steps it takes.
            case 1: GE.Player.AwardLvlUpMoney.IncStepMax(); break;
            case 2: GE.Player.AwardLvlUpResGrade.IncStepMax(); break;
            case 3: GE.Player.AwardLvlUpResAmount.IncStepMax(); break;
            case 4: GE.Player.Award2048Money.IncStepMax(); break;
        }
        UpdateSkills();
        UpdateAwards();
        GE.GUI.PanelTop.UpdateMoney(0, false); //Обновление звонкой валюты
        GE.GUI.PagePlayer.UpdateMoney(); //и без анимации, дабы избежать прыжков от промежуточных значений 
    }

    //*****************************************************************
    //* Кнопка покупки лиценции на покровитеьство
    //*****************************************************************
    public void Licence1ButClick()
    {
        GE.IAP.BuyLicence1();
    }

    //*****************************************************************
    //* Событие - Клик по одной кнопке умения (нужен для описания при нажатии)
    //*****************************************************************
    public void SkillClick(int Index)
    {
        I2.Loc.Localize Descr = Root.FindChild("01 content skills/Panel descr/Descr text").GetComponent<I2.Loc.Localize>();

        // Indices 1..3 match the skill buttons; any other index leaves the description unchanged.
        switch (Index)
        {
            case 1: Descr.SetTerm("Volume text/Feature energy descr"); break;
            case 2: Descr.SetTerm("Volume text/Feature produce time descr"); break;
            case 3: Descr.SetTerm("Volume text/Feature produce amount descr"); break;
        }
    }

    //*****************************************************************
    //* Событие - Клик по одной кнопке увеличения на вкладке навыков
    //*****************************************************************
    public void SkillButIncClick(int Index)
    {
        switch (Index)
        {
            // Same index mapping as SkillClick: 1 energy, 2 produce time, 3 produce amount.
            case 1: if (GE.Player.SkillNeedEnergy.Price <= GE.Player.Money) GE.Player.SkillNeedEnergy.IncStep(); break;
            case 2: if (GE.Player.SkillProduceTime.Price <= GE.Player.Money) GE.Player.SkillProduceTime.IncStep(); break;
            case 3: if (GE.Player.SkillProduceAmount.Price <= GE.Player.Money) GE.Player.SkillProduceAmount.IncStep(); break;
        }
        UpdateSkills();
        UpdateAwards();
        GE.GUI.PanelTop.UpdateMoney(0, false); //Обновление звонкой валюты
        GE.GUI.PagePlayer.UpdateMoney(); //и без анимации, дабы избежать прыжков от промежуточных значений
    }

    //*****************************************************************
    //* Событие - Клик по одной кнопке увеличения на вкладке навыков (Max значение)
    //*****************************************************************
    public void SkillButIncClickMax(int Index)
    {
        switch (Index)
        {
            case 1: GE.Player.SkillNeedEnergy.IncStepMax(); break;
            case 2: GE.Player.SkillProduceTime.IncStepMax(); break;
            case 3: GE.Player.SkillProduceAmount.IncStepMax(); break;
        }
        UpdateSkills();
        UpdateAwards();
        GE.GUI.PanelTop.UpdateMoney(0, false); //Обновление звонкой валюты
        GE.GUI.PagePlayer.UpdateMoney(); //и без анимации, дабы избежать прыжков от промежуточных значений
    }

    //*****************************************************************
    //* Обновление счётчиков на этой странице
    //*****************************************************************
    public void UpdateAll()
    {
        UpdateSkills();
        UpdateAwards();
        UpdatePatronage();
        UpdateLicence();
    }

    //*****************************************************************
    //* Обновление информации на вкладке лицензий     
    //*****************************************************************
    public void UpdateLicence()
    {
        //Кэширование элементов
        if (LabLicence == null)
        {
            LabLicence = Root.FindChild("04 content special upgrades/1 Cur pic/2 Cur value").GetComponent<UILabel>();

            ContentLicence1 = Root.FindChild("04 content special upgrades/Panel buy/Grid/01-1 pcs").gameObject;
            ContentLicence3 = Root.FindChild("04 content special upgrades/Panel buy/Grid/02-3 pcs").gameObject;
            ContentLicence5 = Root.FindChild("04 content special upgrades/Panel buy/Grid/03-5 pcs").gameObject;
            ContentLicence10 = Root.FindChild("04 content special upgrades/Panel buy/Grid/04-10 pcs").gameObject;
        }

        LabLicence.text = GE.Player.LicenseAutoSend.ToString(); //Сумма

        // Each bundle is shown only when at least that many licences can still be bought, e.g. a
        // count of 4 shows the 1 and 3 bundles only.
        int CanByLicensesCount = GE.Player.CanByLicensesCount();
        ContentLicence1.SetActive(CanByLicensesCount >= 1);
        ContentLicence3.SetActive(CanByLicensesCount >= 3);
        ContentLicence5.SetActive(CanByLicensesCount >= 5);
        ContentLicence10.SetActive(CanByLicensesCount >= 10);
        ButLicenceFree.SetActive(CanByLicensesCount >= 1);
    }


    //*****************************************************************
    //* Обновление информации на вкладке покровительства   
    //*****************************************************************
    public void UpdatePatronage()
    {
        //Кэширование элементов
        if (BoostButBuy == null)
        {
            BoostButBuy = Root.FindChild("03 content patronage/But ad remove").gameObject;
            BoostCaption = Root.FindChild("03 content patronage/Caption").GetComponent<I2.Loc.Localize>();

            Root.FindChild("03 content patronage/3 Bonus 1 value").GetComponent<UILabel>().text = "+" + GE.Const.PlayerBoostDef + "%";
            Root.FindChild("03 content patronage/5 Bonus 1 value").GetComponent<UILabel>().text = "+" + GE.Const.PlayerBoostDef + "%";
            Root.FindChild("03 content patronage/7 Bonus 1 value").GetComponent<UILabel>().text = "+" + GE.Const.PlayerBoostDef + "%";
        }

        // Any non-zero BoostValue counts as purchased and hides the buy button.
        if (GE.Player.BoostValue != 0)
        {
            BoostCaption.SetTerm("Menu/Patronage already purchased");
        }
        else
        {
            BoostCaption.SetTerm("Menu/Patronage has not yet purchased");
        }
        BoostButBuy.SetActive(GE.Player.BoostValue == 0);
    }

    //*****************************************************************
    //* Обновление счётчиков на странице умений
    //*****************************************************************
    public void UpdateSkills()
    {
        // The local Root hides the field; this.Root is the page root and Root is the skills grid.
        Transform Root = this.Root.FindChild("01 content skills/Panel skills/Scroll View/Grid");

        TPlayerSkill Skill;

        //--- Сокращение расхода ресурса ---//
        Skill = GE.Player.SkillNeedEnergy;

        Root.FindChild("01 But energy/1 Min num").GetComponent<UILabel>().text = "-" + Skill.CurValue;
        Root.FindChild("01 But energy/2 Max num").GetComponent<UILabel>().text = "-" + Skill.NextValue + " ";
        Root.FindChild("01 But energy/Progress Bar/3 Steps").GetComponent<UILabel>().text = Skill.CurStep + " / " + Skill.StepsCount;
        // Fill fraction is CurStep / StepsCount, e.g. 3 of 10 gives 0.3; numberOfSteps is
        // StepsCount + 1 so the slider has a notch for step 0.
        Root.FindChild("01 But energy/Progress Bar").GetComponent<UISlider>().value = (1.0f / Skill.StepsCount) * Skill.CurStep;
        Root.FindChild("01 But energy/Progress Bar").GetComponent<UISlider>().numberOfSteps = Skill.StepsCount + 1;

        Root.FindChild("01 But energy/Button buy 1/Money value").GetComponent<UILabel>().text = GE.Misc.ShortMoneyText(Skill.Price);
        Root.FindChild("01 But energy/Button buy 1/Lock objs").gameObject.SetActive(GE.Player.Money < Skill.Price);

        // MaxPrice treats each step as costing the current Price, e.g. 4 steps left at 250 gives
        // 1000.
        int MaxStepIncCount = Skill.StepsCount - Skill.CurStep;     //Кол-во шагов
        long MaxPrice = Skill.Price * MaxStepIncCount; //Цена максимального варианта прокачки
        Root.FindChild("01 But energy/Button buy Max/Label").GetComponent<UILabel>().text = MaxStepIncCount.ToString();
        // When Money falls short, the count drops to whole affordable steps, e.g. Money 700 at
        // Price 250 gives 2 steps for 500.
        if (GE.Player.Money < MaxPrice) //Если суммы на полную прокачку не хватает, то берём то сколько есть
        {
            // Money / Price is taken before flooring; a Price of 0 never reaches here because
            // MaxPrice would then be 0.
            MaxStepIncCount = Mathf.FloorToInt(GE.Player.Money / Skill.Price);        //Вычисляем какое количество шагов можно получить
            // With zero affordable steps the label keeps the full remaining count and the price
            // stays at the full cost, but the button is locked below.
            if (MaxStepIncCount > 0)	//Если что то можно получить, то присоеденяем к счётчику кнопки цену
            {
                MaxPrice = MaxStepIncCount * Skill.Price;
                Root.FindChild("01 But energy/Button buy Max/Label").GetComponent<UILabel>().text = MaxStepIncCount.ToString();
            }
        }
        Root.FindChild("01 But energy/Button buy Max/Money value").GetComponent<UILabel>().text = GE.Misc.ShortMoneyText(MaxPrice);
        // Also locks when the skill is fully upgraded, since remaining steps are then 0.
        Root.FindChild("01 But energy/Button buy Max/Lock objs").gameObject.SetActive(MaxStepIncCount == 0); //Запираем кнопку если шагов за имеющуюся сумму не получить


        //--- Сокращение времени производства ресурса ---//
        Skill = GE.Player.SkillProduceTime;

        // Produce time values are seconds, shown in minutes and seconds.
        Root.FindChild("02 But produce time/1 Min num").GetComponent<UILabel>().text = "-" + GE.Gameplay.SecToMinSec(Skill.CurValue);
        Root.FindChild("02 But produce time/2 Max num").GetComponent<UILabel>().text = "-" + GE.Gameplay.SecToMinSec(Skill.NextValue) + " ";
        Root.FindChild("02 But produce time/Progress Bar/3 Steps").GetComponent<UILabel>().text = Skill.CurStep + " / " + Skill.StepsCount;
        Root.FindChild("02 But produce time/Progress Bar").GetComponent<UISlider>().value = (1.0f / Skill.StepsCount) * Skill.CurStep;
        Root.FindChild("02 But produce time/Progress Bar").GetComponent<UISlider>().numberOfSteps = Skill.StepsCount + 1;

        Root.FindChild("02 But produce time/Button buy 1/Money value").GetComponent<UILabel>().text = GE.Misc.ShortMoneyText(Skill.Price);
        Root.FindChild("02 But produce time/Button buy 1/Lock objs").gameObject.SetActive(GE.Player.Money < Skill.Price);

        MaxStepIncCount = Skill.StepsCount - Skill.CurStep;     //Кол-во шагов
        MaxPrice = Skill.Price * MaxStepIncCount; //Цена максимального варианта прокачки
        Root.FindChild("02 But produce time/Button buy Max/Label").GetComponent<UILabel>().text = MaxStepIncCount.ToString();
        if (GE.Player.Money < MaxPrice) //Если суммы на полную прокачку не хватает, то берём то сколько есть
        {
            MaxStepIncCount = Mathf.FloorToInt(GE.Player.Money / Skill.Price);        //Вычисляем какое количество шагов можно получить
            if (MaxStepIncCount > 0)	//Если что то можно получить, то присоеденяем к счётчику кнопки цену
            {
                MaxPrice = MaxStepIncCount * Skill.Price;
                Root.FindChild("02 But produce time/Button buy Max/Label").GetComponent<UILabel>().text = MaxStepIncCount.ToString();
            }
        }
        Root.FindChild("02 But produce time/Button buy Max/Money value").GetComponent<UILabel>().text = GE.Misc.ShortMoneyText(MaxPrice);
        Root.FindChild("02 But produce time/Button buy Max/Lock objs").gameObject.SetActive(MaxStepIncCount == 0); //Запираем кнопку если шагов за имеющуюся сумму не получить


        //--- Увеличение кол-ва производимого ресурса ---//
        Skill = GE.Player.SkillProduceAmount;

        Root.FindChild("03 But produce Amount/1 Min num").GetComponent<UILabel>().text = "+" + Skill.CurValue;
        Root.FindChild("03 But produce Amount/2 Max num").GetComponent<UILabel>().text = "+" + Skill.NextValue + " ";
        Root.FindChild("03 But produce Amount/Progress Bar/3 Steps").GetComponent<UILabel>().text = Skill.CurStep + " / " + Skill.StepsCount;
        Root.FindChild("03 But produce Amount/Progress Bar").GetComponent<UISlider>().value = (1.0f / Skill.StepsCount) * Skill.CurStep;
        Root.FindChild("03 But produce Amount/Progress Bar").GetComponent<UISlider>().numberOfSteps = Skill.StepsCount + 1;

        Root.FindChild("03 But produce Amount/Button buy 1/Money value").GetComponent<UILabel>().text = GE.Misc.ShortMoneyText(Skill.Price);
        Root.FindChild("03 But produce Amount/Button buy 1/Lock objs").gameObject.SetActive(GE.Player.Money < Skill.Price);

        MaxStepIncCount = Skill.StepsCount - Skill.CurStep;     //Кол-во шагов
        MaxPrice = Skill.Price * MaxStepIncCount; //Цена максимального варианта прокачки
        Root.FindChild("03 But produce Amount/Button buy Max/Label").GetComponent<UILabel>().text = MaxStepIncCount.ToString();
        if (GE.Player.Money < MaxPrice) //Если суммы на полную прокачку не хватает, то берём то сколько есть
        {
            MaxStepIncCount = Mathf.FloorToInt(GE.Player.Money / Skill.Price);        //Вычисляем какое количество шагов можно получить
            if (MaxStepIncCount > 0)	//Если что то можно получить, то присоеденяем к счётчику кнопки цену
            {
                MaxPrice = MaxStepIncCount * Skill.Price;
                Root.FindChild("03 But produce Amount/Button buy Max/Label").GetComponent<UILabel>().text = MaxStepIncCount.ToString();
            }
        }
        Root.FindChild("03 But produce Amount/Button buy Max/Money value").GetComponent<UILabel>().text = GE.Misc.ShortMoneyText(MaxPrice);
        Root.FindChild("03 But produce Amount/Button buy Max/Lock objs").gameObject.SetActive(MaxStepIncCount == 0); //Запираем кнопку если шагов за имеющуюся сумму не получить

    }

    public void UpdateAwards()
    {
        // Same layout and Max-button rules as UpdateSkills, applied to the award grid.
        Transform Root = this.Root.FindChild("02 content awards/Scroll View/Grid");

        TPlayerSkill Award;

        //--- Награда за увеличение денег ---//
        Award = GE.Player.AwardLvlUpMoney;

        Root.FindChild("011 But money/1 Min num").GetComponent<UILabel>().text = "+" + Award.CurValue + "%";
        Root.FindChild("011 But money/2 Max num").GetComponent<UILabel>().text = "+" + Award.NextValue + "%";
        Root.FindChild("011 But money/Progress Bar/3 Steps").GetComponent<UILabel>().text = Award.CurStep + " / " + Award.StepsCount;
        Root.FindChild("011 But money/Progress Bar").GetComponent<UISlider>().value = (1.0f / Award.StepsCount) * Award.CurStep;
        Root.FindChild("011 But money/Progress Bar").GetComponent<UISlider>().numberOfSteps = Award.StepsCount + 1;

        Root.FindChild("011 But money/Button buy 1/Money value").GetComponent<UILabel>().text = GE.Misc.ShortMoneyText(Award.Price);
        Root.FindChild("011 But money/Button buy 1/Lock objs").gameObject.SetActive(GE.Player.Money < Award.Price);

        int MaxStepIncCount = Award.StepsCount - Award.CurStep;     //Кол-во шагов
        long MaxPrice = Award.Price * MaxStepIncCount; //Цена максимального варианта прокачки
        Root.FindChild("011 But money/Button buy Max/Label").GetComponent<UILabel>().text = MaxStepIncCount.ToString();
        if (GE.Player.Money < MaxPrice) //Если суммы на полную прокачку не хватает, то берём то сколько есть
        {
            MaxStepIncCount = Mathf.FloorToInt(GE.Player.Money / Award.Price);        //Вычисляем какое количество шагов можно получить
            if (MaxStepIncCount > 0)	//Если что то можно получить, то присоеденяем к счётчику кнопки цену
            {
                MaxPrice = MaxStepIncCount * Award.Price;
                Root.FindChild("011 But money/Button buy Max/Label").GetComponent<UILabel>().text = MaxStepIncCount.ToString();
            }
        }
        Root.FindChild("011 But money/Button buy Max/Money value").GetComponent<UILabel>().text = GE.Misc.ShortMoneyText(MaxPrice);
        Root.FindChild("011 But money/Button buy Max/Lock objs").gameObject.SetActive(MaxStepIncCount == 0); //Запираем кнопку если шагов за имеющуюся сумму не получить

        //--- Награда за увеличение качества жетонов ---//
        Award = GE.Player.AwardLvlUpResGrade;
        //Если выучены все уровни, то кнопка повышения качества жетонов отключается
        if (Award.CurValue >= GE.Const.Factory.ResTypeCount - 1)
        {
            Root.FindChild("012 But grade/Button buy 1").gameObject.SetActive(false);
            Root.FindChild("012 But grade/Button buy Max").gameObject.SetActive(false);
            Root.FindChild("012 But grade/Progress Bar").gameObject.SetActive(false);
            Root.FindChild("012 But grade/2 Max num").gameObject.SetActive(false);
        }
        else
        {
            Root.FindChild("012 But grade/Button buy 1").gameObject.SetActive(true);
            Root.FindChild("012 But grade/Button buy Max").gameObject.SetActive(true);
            Root.FindChild("012 But grade/Progress Bar").gameObject.SetActive(true);
            Root.FindChild("012 But grade/2 Max num").gameObject.SetActive(true);
        }

        // Labels below are still filled while hidden, so they are correct when the controls show
        // again.
        Root.FindChild("012 But grade/1 Min num").GetComponent<UILabel>().text = Award.CurValue.ToString();
        Root.FindChild("012 But grade/2 Max num").GetComponent<UILabel>().text = Award.NextValue + " ";
        Root.FindChild("012 But grade/Progress Bar/3 Steps").GetComponent<UILabel>().text = Award.CurStep + " / " + Award.StepsCount;
        Root.FindChild("012 But grade/Progress Bar").GetComponent<UISlider>().value = (1.0f / Award.StepsCount) * Award.CurStep;
        Root.FindChild("012 But grade/Progress Bar").GetComponent<UISlider>().numberOfSteps = Award.StepsCount + 1;

        Root.FindChild("012 But grade/Button buy 1/Money value").GetComponent<UILabel>().text = GE.Misc.ShortMoneyText(Award.Price);
        Root.FindChild("012 But grade/Button buy 1/Lock objs").gameObject.SetActive(GE.Player.Money < Award.Price);

        MaxStepIncCount = Award.StepsCount - Award.CurStep;     //Кол-во шагов
        MaxPrice = Award.Price * MaxStepIncCount; //Цена максимального варианта прокачки
        Root.FindChild("012 But grade/Button buy Max/Label").GetComponent<UILabel>().text = MaxStepIncCount.ToString();
        if (GE.Player.Money < MaxPrice) //Если суммы на полную прокачку не хватает, то берём то сколько есть
        {
            MaxStepIncCount = Mathf.FloorToInt(GE.Player.Money / Award.Price);        //Вычисляем какое количество шагов можно получить
            if (MaxStepIncCount > 0)	//Если что то можно получить, то присоеденяем к счётчику кнопки цену
            {
                MaxPrice = MaxStepIncCount * Award.Price;
                Root.FindChild("012 But grade/Button buy Max/Label").GetComponent<UILabel>().text = MaxStepIncCount.ToString();
            }
        }
        Root.FindChild("012 But grade/Button buy Max/Money value").GetComponent<UILabel>().text = GE.Misc.ShortMoneyText(MaxPrice);
        Root.FindChild("012 But grade/Button buy Max/Lock objs").gameObject.SetActive(MaxStepIncCount == 0); //Запираем кнопку если шагов за имеющуюся сумму не получить

        //--- Награда за дополнительные жетоны ---//
        Award = GE.Player.AwardLvlUpResAmount;

        Root.FindChild("013 But res amount/1 Min num").GetComponent<UILabel>().text = Award.CurValue.ToString();
        Root.FindChild("013 But res amount/2 Max num").GetComponent<UILabel>().text = Award.NextValue + " ";
        Root.FindChild("013 But res amount/Progress Bar/3 Steps").GetComponent<UILabel>().text = Award.CurStep + " / " + Award.StepsCount;
        Root.FindChild("013 But res amount/Progress Bar").GetComponent<UISlider>().value = (1.0f / Award.StepsCount) * Award.CurStep;
        Root.FindChild("013 But res amount/Progress Bar").GetComponent<UISlider>().numberOfSteps = Award.StepsCount + 1;

        Root.FindChild("013 But res amount/Button buy 1/Money value").GetComponent<UILabel>().text = GE.Misc.ShortMoneyText(Award.Price);
        Root.FindChild("013 But res amount/Button buy 1/Lock objs").gameObject.SetActive(GE.Player.Money < Award.Price);

        MaxStepIncCount = Award.StepsCount - Award.CurStep;     //Кол-во шагов
        MaxPrice = Award.Price * MaxStepIncCount; //Цена максимального варианта прокачки
        Root.FindChild("013 But res amount/Button buy Max/Label").GetComponent<UILabel>().text = MaxStepIncCount.ToString();
        if (GE.Player.Money < MaxPrice) //Если суммы на полную прокачку не хватает, то берём то сколько есть
        {
            MaxStepIncCount = Mathf.FloorToInt(GE.Player.Money / Award.Price);        //Вычисляем какое количество шагов можно получить
            if (MaxStepIncCount > 0)	//Если что то можно получить, то присоеденяем к счётчику кнопки цену
            {
                MaxPrice = MaxStepIncCount * Award.Price;
                Root.FindChild("013 But res amount/Button buy Max/Label").GetComponent<UILabel>().text = MaxStepIncCount.ToString();
            }
        }
        Root.FindChild("013 But res amount/Button buy Max/Money value").GetComponent<UILabel>().text = GE.Misc.ShortMoneyText(MaxPrice);
        Root.FindChild("013 But res amount/Button buy Max/Lock objs").gameObject.SetActive(MaxStepIncCount == 0); //Запираем кнопку если шагов за имеющуюся сумму не получить
    }
}
