/*
 * Models one resource factory on a map cell as a timed state machine that goes from building to
 * waiting for energy to charging to working to complete. Process is meant to be called every
 * frame: it advances whichever phase State names, animates a sent batch toward the base store, and
 * ticks a once-per-second rare-resource counter. Charging hands the factory to the map generator
 * through StartCharge, and SendRes moves a finished batch out and starts the next cycle. The
 * effective energy, time and amount values are recomputed by RecalculateFeatureBonuses after every
 * grade, level or upgrade change. Fields persist as a key/value dictionary: Load picks the file or
 * PlayerPrefs/JSON reader, and Save always writes the JSON form.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TFactory : TBaseGameObject
{
	/// <summary>
	/// Minute index of the last periodic save in the Working phase; Process saves when (int)FTime /
	/// 60 rises above it, so saves happen about once a minute.
	/// </summary>
	private int FTimeSaveX;
	//Для нормальной сериализации
	private string FProduceAmount;
	public bool AutoCharge;
	public bool AutoSendRes;
	//!Апгрейд обмена ресурсов, Увеличение притока выделяемых подобранным ресурсом
	public bool IsIncProduction;
	public int BuildTime;
	public long Cost;
	public int Energy;
	public int EnergyNeed;
	public int EnergyNeedDef;
	/// <summary>
	/// Elapsed seconds in the current phase; InBuilding and Working both add Time.deltaTime to it,
	/// and it is reset to 0 at each phase change.
	/// </summary>
	public float FTime;
	//!Для нормальной сериализации
	[SerializeField]
	private string FSpecResAmount;

	//!Таймер для обработки, вызываемой 1 раз в секунду
	public float FTimePerSec = 1f;

	//!Время, которое необходимо ждать для получения одного редкого ресурса 
	//!(состемы POINT_USE_MODE_USE_SPEC_ORES)
	[SerializeField]
	private int FProduceSpecResTime = m_ProduceSpecResDelta;
	public int ProduceAmountDef;
	public int ProduceTime;
	public int ProduceTimeDef;
	public TFactoryState State;
	public ParticleEmitter WorkPFXEmitter;
	public GameObject GrafObjFactory;
	public GameObject GrafObjFactoryWork;
	public GameObject GrafObjCompletedRes;
	public Vector2Int IDCell;
	public int GradeFactory; //!< Текущий уровень резофабрики.
	public int GradeRes; //!< Текущий уровень производства ресурсов резофабрики.
	public int Level;
	/// <summary>
	/// True while a sent batch is being animated toward the base store; the batch is credited only
	/// when the animation arrives.
	/// </summary>
	public bool IsInMoveRes;
	public Transform MovingResTransform;
	//!Особенности
	public TFactoryFeature FeatureNeedEnergy;
	public TFactoryFeature FeatureProduceTime;
	public TFactoryFeature FeatureProduceAmount;	
	//Оплачено за улучшение
	public long PaidUpgradeMoney;
	public int PaidUpgradeRes;
	/// <summary>
	/// Resources already paid toward the transformation to the next grade, one slot per resource
	/// type; TransformToNextGrade clears every slot.
	/// </summary>
	public int[] PaidTransRes;
	
	/// <summary>
	/// Default period in seconds for one rare resource, shared by every factory.
	/// </summary>
	public static int m_ProduceSpecResDelta = 267;
	/// <summary>
	/// Cap on SpecResAmount; at 80 with a period of 267 the cap is reached after 80 * 267 = 21360
	/// seconds.
	/// </summary>
	public static int m_SpecResAmountMax = 80;

    // Для выбора увеличения эффективности резофабрики. Максимальный уровень улучшения (можно выбрать)
    public static int SpecUpgradeVolumeMax = 5;
    // Для выбора увеличения эффективности резофабрики. 
    public string FSpecUpgradeVolume;

	// Создание резофабрики
	public TFactory(Vector2Int IDFactoryCell)
	{
		// Registers the factory on its cell before the features are built, so code that looks the
		// factory up through the cell finds it.
		IDCell = new Vector2Int(IDFactoryCell.x, IDFactoryCell.y);
		//Привязываем резофабрику к клетке
		GE.Map.Cells[IDFactoryCell.x, IDFactoryCell.y].Factory = this;
		PaidTransRes = new int[GE.Const.Factory.ResTypeCount];
		//Особенности
		FeatureNeedEnergy = new TFactoryFeature(FactoryFeatureType.EnergyNeed, IDCell);
		FeatureProduceTime = new TFactoryFeature(FactoryFeatureType.ProductTime, IDCell);
		FeatureProduceAmount = new TFactoryFeature(FactoryFeatureType.ProductAmount, IDCell);
		// Going through the setters fills the encoded backing strings, so the getters have text to
		// parse before any load.
		SpecResAmount = 0;
        IsIncProduction = false;
        // Для выбора увеличения эффективности резофабрики. 
        SpecUpgradeVolume = 0;
	}

	//!StandartResAmount
	public int ProduceAmount
	{
		get 
        {
            // Decodes and parses on every read, so each access costs a decode; a backing string
            // that does not decode to an integer text makes this throw.
            return int.Parse(B64X.Decode(FProduceAmount));
		}
		set 
        {
            // Negative values are stored as 0, so the amount never goes below zero.
            if ( value < 0)
                value = 0;
            FProduceAmount = B64X.Encode( value.ToString());
        }
	}
	
    //!Особые ресурсы
	public int SpecResAmount
	{
		get 
        { 
            return int.Parse(B64X.Decode(FSpecResAmount));
		}
		set 
        {
            if ( value < 0)
                value = 0;
            FSpecResAmount = B64X.Encode( value.ToString()); 
        }
	}
    
    // Для выбора увеличения эффективности резофабрики. 
    public int SpecUpgradeVolume
    {
        // Unlike the two other encoded properties, this setter does not clamp negatives.
        get
        {
            return int.Parse(B64X.Decode(FSpecUpgradeVolume));
        }
        set
        {
            FSpecUpgradeVolume = B64X.Encode( value.ToString());
        }
    }

	//Установить резофабрику в автоматическую подзарядку
	public void AddUpgradeAutoCharge()
	{
		// Repeat purchases are ignored, so the money is taken only once per factory.
		if (AutoCharge) return;
		//Снимаем деньги
		GE.Player.Money = GE.Player.Money - GE.Formulas.AutoChargeUpgradeCost();
		//Добавляем информацию об улучшении
		GE.Player.BuyedAutoCharge++;	
		GE.Player.Save();
		//Устанавливаем улучшение
		AutoCharge = true;
		Save();
		//GA
		GE.GA.LogEvent("Factory", "UpgradeAutoCharge", GE.Player.BuyedAutoCharge.ToString(), 1);
		//Квесты
		GE.QM.AddProgress (EQuestType.BuyAutoCharge, 1);		
	}

	//Установить резофабрику в автоматическую отсылку
	public void AddUpgradeAutoSend()
	{
		// Besides the one-purchase guard, a purchase needs at least one auto-send license and uses
		// one up.
		if (AutoSendRes || (GE.Player.LicenseAutoSend < 1)) return;
		//Снимаем деньги
		GE.Player.Money = GE.Player.Money - GE.Formulas.AutoSendUpgradeCost();
		//Добавляем информацию об улучшении
		GE.Player.LicenseAutoSend--;
		GE.Player.BuyedAutoSend++;	
		GE.Player.Save();
		//Устанавливаем улучшение
		AutoSendRes = true;
		Save();
        // This purchase and BuySpecUpgrade also push the game to the server, not just to local
        // storage.
        GE.Game.SaveGameToServer();
		//GA
		GE.GA.LogEvent("Factory", "UpgradeAutoSend", GE.Player.BuyedAutoSend.ToString(), 1);
	}

    // Для выбора увеличения эффективности резофабрики. 
    public void BuySpecUpgrade()
    {
        // Example: volume 2 with 7 tickets and a cost of 5 leaves 2 tickets, raises the volume to
        // 3, and RecalculateFeatureBonuses then adds 15 to the amount; at volume 5 the call
        // returns at once.
        if (SpecUpgradeVolume >= SpecUpgradeVolumeMax)
            return;
        if (GE.Player.Tickets < GetSpecUpgradeVolumeCost(SpecUpgradeVolume + 1))
            return;
        //Снимаем билеты
        GE.Player.Tickets -= GetSpecUpgradeVolumeCost(SpecUpgradeVolume + 1);
        //Увеличиваем кол-во купленных апргрейдов
        GE.Player.BuyedIncProduction++;
        //Увеличиваем текущий уровень апгрейда
        SpecUpgradeVolume++;
        //Рассчитываем бонусы
        RecalculateFeatureBonuses();
        //Сохраняем
        Save();
        GE.Game.SaveGameToServer();
        //GA Аналитика
        GE.GA.LogEvent("Player", "Factory.BuySpecUpgrade", SpecUpgradeVolume.ToString(), 1);
    }

	//Назначить образец резофабрики
	public void AssignExemplar(int ExemplarIndex)
	{
		TFactoryGradeExemplar Exemplar;

		// ExemplarIndex must be a valid index into the exemplar list, and it becomes both the
		// factory grade and the produced-resource grade.
		Exemplar = GE.ExemplarList.List[ExemplarIndex];
		GradeFactory = ExemplarIndex;
		GradeRes = ExemplarIndex;
		BuildTime = Exemplar.BuildTime;
		Cost = Exemplar.Cost;
		EnergyNeedDef = Exemplar.Energy;
		ProduceAmountDef = Exemplar.ProduceAmount;
		ProduceTimeDef = Exemplar.ProduceTime;
		// Derives the effective energy, time and amount from GradeRes and Level, so it must run
		// after both are set.
		RecalculateFeatureBonuses();
	}

	// Изменить уровень вырабатываемого резофабрикы ресурса (требованиа игрока)
	public void ChangeProductionResGrade (int NewGrade)
	{
		TFactoryGradeExemplar Exemplar;

		// A factory can only produce resources at or below its own grade; asking for the current
		// grade, or a change while a completed batch waits to be sent, is ignored, with no save and
		// no GUI refresh.
		if (NewGrade > GradeFactory)
		{
			return;
		}

		if (NewGrade == GradeRes || State == TFactoryState.Complete)
		{
			return;
		}

		Exemplar = GE.ExemplarList.List[NewGrade];
		GradeRes = NewGrade;
		BuildTime = Exemplar.BuildTime;
		Cost = Exemplar.Cost;
		EnergyNeedDef = Exemplar.Energy;
		ProduceAmountDef = Exemplar.ProduceAmount;
		ProduceTimeDef = Exemplar.ProduceTime;
		RecalculateFeatureBonuses();

		// Production restarts under the new grade: with enough stored energy the factory goes
		// straight to Working with Energy trimmed to the new need, and otherwise it waits for a
		// charge.
		State = TFactoryState.NeedEnergy;
		if (Energy >= EnergyNeed)
		{
			Energy = EnergyNeed;

			// FTime is kept when it is not negative, so progress made under the old grade carries
			// over to the new one.
			if (FTime < 0f)
			{
				FTime = 0f;
			}

			State = TFactoryState.Working;
		}

		Save();
		GE.GUI.RefreshCurPage();
	}

	private void FLoad2(string FileName)
	{
		Dictionary<string, string> SL;
		string S;

		SL = new Dictionary<string, string>();
		// Path example: cell (3,4) with "Factory" gives "Factory/Factory3_4.save"; a failed load
		// leaves every field as it was.
		if (!INI.LoadFromFile(SL, FileName + "/Factory" + IDCell.x + "_" + IDCell.y + ".save", true))
		{
			return;
		}

		AutoCharge = (INI.GetValue (SL, "AutoCharge", string.Empty) == "Y");
		AutoSendRes = (INI.GetValue(SL, "AutoSendRes", string.Empty) == "Y");
		IsIncProduction = (INI.GetValue(SL, "IsIncProduction", string.Empty) == "Y");
		BuildTime = INI.GetValueInt(SL, "BuildTime", 0);
		Cost = INI.GetValueLong(SL, "Cost", 0);
		Energy = INI.GetValueInt(SL, "Energy", 0);
		EnergyNeed = INI.GetValueInt(SL, "EnergyNeed", 0);
		EnergyNeedDef = INI.GetValueInt(SL, "EnergyNeedDef", 0);
		// Reads FTime with float.Parse and no fallback, unlike FLoad3, which uses GetValueFloat
		// with a default of 0.
		FTime = float.Parse(INI.GetValue(SL, "FTime", string.Empty));
		// The cast applies to FTime before the division: 125.7 becomes 125 / 60 = 2, so the next
		// periodic save waits for minute 3.
		FTimeSaveX = (int) FTime / 60;

		PaidUpgradeMoney = INI.GetValueLong(SL, "PaidUpgradeMoney", 0);
		PaidUpgradeRes = INI.GetValueInt(SL, "PaidUpgradeRes", 0);

		ProduceAmount = INI.GetValueInt(SL, "ProduceAmount", 0);
		for (int T = 0; T < PaidTransRes.Length; T++)
		{
			PaidTransRes[T] = INI.GetValueInt(SL, "PaidTransRes_" + T, 0);
		}
		ProduceAmountDef = INI.GetValueInt(SL, "ProduceAmountDef", 0);
		ProduceTime = INI.GetValueInt(SL, "ProduceTime", 0);
		ProduceTimeDef = INI.GetValueInt(SL, "ProduceTimeDef", 0);

		// An unknown or missing State string matches no case and leaves State unchanged.
		S = INI.GetValue(SL, "State", string.Empty);
		switch (S)
		{
		case "Charging" :
			State = TFactoryState.Charging;
			//Включить луч
			GE.Renders.ChargeBeam.parent = GE.Map.GetCell(IDCell).Collider.transform;
			GE.Renders.ChargeBeam.localPosition = new Vector3(0f, 0f, 0f);
			GE.Renders.ChargeBeam.gameObject.SetActive(true);
			GE.Renders.ChargeBeamGenerator.gameObject.SetActive(true);
			break;
		case "Complete" :
			State = TFactoryState.Complete;
			break;
		case "InBuilding" :
			State = TFactoryState.InBuilding;
			break;
		case "NeedEnergy" :
			State = TFactoryState.NeedEnergy;
			break;
		case "Working" :
			State = TFactoryState.Working;
			break;
		}
		GradeFactory = INI.GetValueInt(SL, "Grade", 0);
		// When GradeRes is missing, the loaded GradeFactory is used as the default, so Grade has
		// to be read first.
		GradeRes = INI.GetValueInt(SL, "GradeRes", GradeFactory);
		Level = INI.GetValueInt(SL, "Level", 0);

		FeatureNeedEnergy.Load(SL);
		FeatureProduceTime.Load(SL);
		FeatureProduceAmount.Load(SL);
	}
	
	private void FLoad3(string FileName)
	{
		Dictionary<string, string> SL;
		string S;

		// Uses the same key pattern as the file path in FLoad2, but as a PlayerPrefs key holding
		// JSON; an empty result means nothing was saved and the load stops.
		S = PlayerPrefs.GetString (FileName + "/Factory" + IDCell.x + "_" + IDCell.y + ".save", string.Empty);
		if(S == string.Empty) return;
		JsonFx.Json.JsonReader reader = new JsonFx.Json.JsonReader();
		SL = reader.Read<Dictionary<string, string>>(S);
		if(SL == null)
			return;
		
		AutoCharge = (INI.GetValue (SL, "AutoCharge", string.Empty) == "Y");
		AutoSendRes = (INI.GetValue(SL, "AutoSendRes", string.Empty) == "Y");
		BuildTime = INI.GetValueInt(SL, "BuildTime", 0);
		Cost = INI.GetValueLong(SL, "Cost", 0);
		Energy = INI.GetValueInt(SL, "Energy", 0);
		EnergyNeed = INI.GetValueInt(SL, "EnergyNeed", 0);
		EnergyNeedDef = INI.GetValueInt(SL, "EnergyNeedDef", 0);
		FTime = INI.GetValueFloat(SL, "FTime", 0);
		FTimeSaveX = (int) FTime / 60;
		
		PaidUpgradeMoney = INI.GetValueLong(SL, "PaidUpgradeMoney", 0);
		PaidUpgradeRes = INI.GetValueInt(SL, "PaidUpgradeRes", 0);
		
		ProduceAmount = INI.GetValueInt(SL, "ProduceAmount", 0);
		for (int T = 0; T < PaidTransRes.Length; T++)
		{
			PaidTransRes[T] = INI.GetValueInt(SL, "PaidTransRes_" + T, 0);
		}
		ProduceAmountDef = INI.GetValueInt(SL, "ProduceAmountDef", 0);
		ProduceTime = INI.GetValueInt(SL, "ProduceTime", 0);
		ProduceTimeDef = INI.GetValueInt(SL, "ProduceTimeDef", 0);
		
		S = INI.GetValue(SL, "State", string.Empty);
		switch (S)
		{
		case "Charging" :
			State = TFactoryState.Charging;
			//Включить луч
			GE.Renders.ChargeBeam.parent = GE.Map.GetCell(IDCell).Collider.transform;
			GE.Renders.ChargeBeam.localPosition = new Vector3(0f, 0f, 0f);
			GE.Renders.ChargeBeam.gameObject.SetActive(true);
			GE.Renders.ChargeBeamGenerator.gameObject.SetActive(true);
			break;
		case "Complete" :
			State = TFactoryState.Complete;
			break;
		case "InBuilding" :
			State = TFactoryState.InBuilding;
			break;
		case "NeedEnergy" :
			State = TFactoryState.NeedEnergy;
			break;
		case "Working" :
			State = TFactoryState.Working;
			break;
		}
		GradeFactory = INI.GetValueInt(SL, "Grade", 0);
		GradeRes = INI.GetValueInt(SL, "GradeRes", GradeFactory);
		Level = INI.GetValueInt(SL, "Level", 0);
		//!Загрузка данных о редких ресурсах
		FProduceSpecResTime = INI.GetValueInt(SL, "FProduceSpecResTime", m_ProduceSpecResDelta + GradeFactory);
		SpecResAmount = INI.GetValueInt(SL, "SpecResAmount", 0);
		FeatureNeedEnergy.Load(SL);
		FeatureProduceTime.Load(SL);
		FeatureProduceAmount.Load(SL);

		//!Улучшение (система: POINT_USE_MODE_SELL_SPEC_ORES)
		IsIncProduction = (INI.GetValue (SL, "IsIncProduction", string.Empty) == "Y");
		
		// Для выбора увеличения эффективности резофабрики. Защита от зависания в 0 при ИП True
		SpecUpgradeVolume = INI.GetValueInt (SL, "SpecUpgradeVolume", 0);
		if ((SpecUpgradeVolume == 0) && (IsIncProduction))
			SpecUpgradeVolume = 1;
	}

	public void Load()
	{
		// Saves made before TGame.NewVersion are read from files, later ones from PlayerPrefs;
		// Save writes only the PlayerPrefs form.
		if(GE.Game.Version < TGame.NewVersion) {
			FLoad2("Factory");
		} else {
			FLoad3("Factory");
		}
	}

	private void FSave2(string FileName)
	{
		Dictionary<string, string> SL;

		SL = new Dictionary<string, string>();
		if (AutoCharge) SL["AutoCharge"] = "Y"; else SL["AutoCharge"] = "N";
		if (AutoSendRes) SL["AutoSendRes"] = "Y"; else SL["AutoSendRes"] = "N";
		INI.SetValueInt(SL, "BuildTime", BuildTime);
		INI.SetValueLong(SL, "Cost", Cost);
		INI.SetValueInt(SL, "Energy", Energy);
		INI.SetValueInt(SL, "EnergyNeed", EnergyNeed);
		INI.SetValueInt(SL, "EnergyNeedDef", EnergyNeedDef);
		SL["FTime"] = (FTime).ToString();

		INI.SetValueLong(SL, "PaidUpgradeMoney", PaidUpgradeMoney);
		INI.SetValueInt(SL, "PaidUpgradeRes", PaidUpgradeRes);
		for (int T = 0; T < PaidTransRes.Length; T++)
		{
			INI.SetValueInt(SL, "PaidTransRes_" + T, PaidTransRes[T]);
		}
		INI.SetValueInt(SL, "ProduceAmount", ProduceAmount);
		INI.SetValueInt(SL, "ProduceAmountDef", ProduceAmountDef);
		INI.SetValueInt(SL, "ProduceTime", ProduceTime);
		INI.SetValueInt(SL, "ProduceTimeDef", ProduceTimeDef);

		switch (State)
		{
		case TFactoryState.Charging :
			SL["State"] = "Charging";
			break;
		case TFactoryState.Complete :
			SL["State"] = "Complete";
			break;
		case TFactoryState.InBuilding :
			SL["State"] = "InBuilding";
			break;
		case TFactoryState.NeedEnergy :
			SL["State"] = "NeedEnergy";
			break;
		case TFactoryState.Working :
			SL["State"] = "Working";
			break;
		}
		INI.SetValueInt(SL, "Grade", GradeFactory);
		INI.SetValueInt(SL, "GradeRes", GradeRes);
		INI.SetValueInt(SL, "Level", Level);

		FeatureNeedEnergy.Save(SL);
		FeatureProduceTime.Save(SL);
		FeatureProduceAmount.Save(SL);
		INI.SaveToFile(SL, FileName + "/Factory" + IDCell.x + "_" + IDCell.y + ".save", true);
	}
	
	private void FSave3(string FileName)
	{
		Dictionary<string, string> SL;

		SL = new Dictionary<string, string>();
		if (AutoCharge) SL["AutoCharge"] = "Y"; else SL["AutoCharge"] = "N";
		if (AutoSendRes) SL["AutoSendRes"] = "Y"; else SL["AutoSendRes"] = "N";
		INI.SetValueInt(SL, "BuildTime", BuildTime);
		INI.SetValueLong(SL, "Cost", Cost);
		INI.SetValueInt(SL, "Energy", Energy);
		INI.SetValueInt(SL, "EnergyNeed", EnergyNeed);
		INI.SetValueInt(SL, "EnergyNeedDef", EnergyNeedDef);
		SL["FTime"] = (FTime).ToString();
		
		INI.SetValueLong(SL, "PaidUpgradeMoney", PaidUpgradeMoney);
		INI.SetValueInt(SL, "PaidUpgradeRes", PaidUpgradeRes);
		for (int T = 0; T < PaidTransRes.Length; T++)
		{
			INI.SetValueInt(SL, "PaidTransRes_" + T, PaidTransRes[T]);
		}
		INI.SetValueInt(SL, "ProduceAmount", ProduceAmount);
		INI.SetValueInt(SL, "ProduceAmountDef", ProduceAmountDef);
		INI.SetValueInt(SL, "ProduceTime", ProduceTime);
		INI.SetValueInt(SL, "ProduceTimeDef", ProduceTimeDef);
		
		switch (State)
		{
		case TFactoryState.Charging :
			SL["State"] = "Charging";
			break;
		case TFactoryState.Complete :
			SL["State"] = "Complete";
			break;
		case TFactoryState.InBuilding :
			SL["State"] = "InBuilding";
			break;
		case TFactoryState.NeedEnergy :
			SL["State"] = "NeedEnergy";
			break;
		case TFactoryState.Working :
			SL["State"] = "Working";
			break;
		}
		INI.SetValueInt(SL, "Grade", GradeFactory);
		INI.SetValueInt(SL, "GradeRes", GradeRes);
		INI.SetValueInt(SL, "Level", Level);
		//!Сохраняем специальные ресурсы:
		INI.SetValueInt(SL, "FProduceSpecResTime", FProduceSpecResTime);
		INI.SetValueInt(SL, "SpecResAmount", SpecResAmount);

		FeatureNeedEnergy.Save(SL);
		FeatureProduceTime.Save(SL);
		FeatureProduceAmount.Save(SL);
		
		// Для выбора увеличения эффективности резофабрики. Сохраняем
		INI.SetValueInt(SL, "SpecUpgradeVolume", SpecUpgradeVolume);

		JsonFx.Json.JsonWriter writer = new JsonFx.Json.JsonWriter();
		string jSON = writer.Write(SL);
		// One PlayerPrefs entry per cell, which overwrites the last saved state of that factory.
		PlayerPrefs.SetString (FileName + "/Factory" + IDCell.x + "_" + IDCell.y + ".save", jSON);
		
	}
	
	public void Save()
	{
		FSave3("Factory");
	}

	//Обработка основного цикла игры для выработки и отсылки ресурса
	public void Process()
	{
		// Only the branch for the current State runs; the batch animation and the per-second tick
		// below run every frame whatever the state.
		switch (State)
		{
		case TFactoryState.InBuilding :
			// The build finishes once the elapsed time passes BuildTime; the factory then starts
			// with no energy and waits for a charge.
			FTime = FTime + Time.deltaTime;
			if (FTime > BuildTime)
			{
				FTime = 0f;
				Energy = 0;
				State = TFactoryState.NeedEnergy;
				Save();
				GE.Renders.FullRecreateRendersFromCell(IDCell);
				if (GE.GUI.CurPage == TGuiPageType.SelCellFactory)
					if (IDCell.x == GE.Map.SelCell.ID.x && IDCell.y == GE.Map.SelCell.ID.y)
				{
					GE.GUI.PageSelCellFactory.UpdateInfoNotUpgradeWindow();
				}
			}
			break;
		case TFactoryState.NeedEnergy :
			// With AutoCharge on and the generator free, charging starts by itself; StartCharge
			// switches State to Charging.
			if (AutoCharge)
			if (!GE.Map.Generator.IsBusy)
		    {
				StartCharge();
				if (GE.Game.TutorialCompleted && GE.GUI.CurPage == TGuiPageType.SelCellFactory)
					if (IDCell.x == GE.Map.SelCell.ID.x && IDCell.y == GE.Map.SelCell.ID.y)
				{
					GE.GUI.PageSelCellFactory.UpdateInfoNotUpgradeWindow();
				}
			}

			// Energy is not raised here; the switch to Working waits for Energy to reach
			// EnergyNeed, and any excess is trimmed away.
			if (Energy >= EnergyNeed)
			{
				Energy = EnergyNeed;
				FTime = 0f;
				State = TFactoryState.Working;
				Save ();
				FTimeSaveX = 0;
			}
			break;
		case TFactoryState.Charging :
			// Claims the generator again whenever it is free, so a charging factory takes it back
			// if it was released.
			if (!GE.Map.Generator.IsBusy)
			{
				StartCharge();
			}
			if (Energy >= EnergyNeed)
			{
				Energy = EnergyNeed;
				FTime = 0f;
				State = TFactoryState.Working;
				Save ();
				//Выключаем луч
				GE.Map.Generator.Stop();
				GrafObjFactoryWork.SetActive(true);

				FTimeSaveX = 0;
				if (GE.GUI.CurPage == TGuiPageType.SelCellFactory)
					if (IDCell.x == GE.Map.SelCell.ID.x && IDCell.y == GE.Map.SelCell.ID.y)
				{
					GE.GUI.PageSelCellFactory.UpdateInfoNotUpgradeWindow();
				}
			}
			break;
		case TFactoryState.Working :
			// Emission grows with progress: at half of ProduceTime it is half of
			// WorkProgressMaxValue, but never below WorkProgressMinValue.
			float B = (FTime / ProduceTime) * GE.Const.Factory.WorkProgressMaxValue;
			if (B < GE.Const.Factory.WorkProgressMinValue)
			{
				B = GE.Const.Factory.WorkProgressMinValue;
			}

			WorkPFXEmitter.maxEmission = B;
			WorkPFXEmitter.minEmission = B;
			FTime = FTime + Time.deltaTime;
			//!Сохраняем раз в минуту
			int TC = ((int) FTime) / 60;
			if (TC > FTimeSaveX)
			{
				FTimeSaveX = TC;
				Save();
			}

			// At completion the energy is used up and the batch waits in Complete until SendRes
			// moves it.
			if (FTime >= ProduceTime)
			{
				FTime = 0f;
				Energy = 0;
				State = TFactoryState.Complete;
				Save ();
				GrafObjCompletedRes.SetActive(true);

				WorkPFXEmitter.maxEmission = GE.Const.Factory.WorkProgressMinValue;
				WorkPFXEmitter.minEmission = WorkPFXEmitter.maxEmission;
				GrafObjFactoryWork.SetActive(false);

				//Если сейчас на нее смотрим
				if (GE.Map.SelCell != null)
				if (IDCell.x == GE.Map.SelCell.ID.x && IDCell.y == GE.Map.SelCell.ID.y)
				{
					// The GUI reaction runs only when this factory's cell is the selected one;
					// which page is open decides whether the view leaves the cell, is refreshed,
					// or the minigame blocks its use-points panel.
					if (GE.GUI.CurPage == TGuiPageType.SelCellFactory)
					{
						//Если включена автоматическая отсылка ресурсов, то ничего не показываем
						if (!AutoSendRes)
						{
							GE.Navigation.GoBackFromSelCell();
						} else {
							GE.GUI.PageSelCellFactory.UpdateInfoNotUpgradeWindow();
						}
					} else {
						//Делать это можно только тогда, когда окно выбора фабрики закрыто.
						if (GE.GUI.CurPage == TGuiPageType.Game2048)
						{
							// The minigame saves before navigation, so leaving the selection does
							// not lose its progress.
							GE.Game2048.Save();
							//Если игра показывает, что для заработка необходимо использовать клетку с фабрикой,
							//то возвращаемся из выбора клетки
							if (GE.Game2048.IsUsePointsState)
							{
								GE.Navigation.GoBackFromSelCell();
								GE.QM.AddProgress(EQuestType.ForceFactoryWork, 1);
								GE.Game.FreezMoveTime = 0.6f;
								GE.GA.LogScreen("Game");
							} else {
								//То блокируем использование панели информации
								GE.GUI.PageGame2048.BlockUsePoints();
							}
						} else {
							if (GE.GUI.CurPage == TGuiPageType.GameSnake)
							{
								GE.GameSnake.Save();
								//Если игра показывает, что для заработка необходимо использовать клетку с фабрикой,
								//то возвращаемся из выбора клетки
								if (GE.GameSnake.IsUsePointsState)
								{
									if (!GE.GameSnake.IsPause)
									{
										// The snake game is paused before leaving the selection,
										// so it does not keep running in the background.
										GE.GameSnake.PauseResume();
									}
									GE.Navigation.GoBackFromSelCell();
									GE.QM.AddProgress(EQuestType.ForceFactoryWork, 1);
									GE.Game.FreezMoveTime = 0.6f;
									GE.GA.LogScreen("Game");
								}
								else
								{
									//То блокируем использование панели информации
									GE.GUI.PageGameSnake.BlockUsePoints();
								}
							}
							else
							{
								//Если был выбран другой объект, то выбор отключается
								GE.Map.SelCell = null;
								// On any other page the selection and its highlight are cleared.
								GE.Renders.SelCellEff.gameObject.SetActive(false);
							}
						}
					}
				}
			}
			break;
		case TFactoryState.Complete :
			//Необходима ли отсылка?
			if (AutoSendRes)
			{
				// SendRes(false) is called every frame while the store is full, with no warning,
				// so the batch leaves as soon as space frees up.
				SendRes(false);
			}
			break;
		}

		//Отсылка ресурса
		if (IsInMoveRes)
		{
			// Moves at most ResAnimMoveSpeed * deltaTime per frame, so the trip time depends on
			// distance, not frame rate.
			Vector3 SP = MovingResTransform.position;
			Vector3 DP = GE.Map.Base.StorePos;
			float MaxDistance = GE.Const.Factory.ResAnimMoveSpeed * Time.deltaTime;
			MovingResTransform.position = Vector3.MoveTowards (SP, DP, MaxDistance);
			// MoveTowards lands exactly on the target once it is within reach, which makes the
			// equality check able to succeed.
			if (MovingResTransform.position == DP)
			{
				IsInMoveRes = false;
				// The amount is credited at arrival using the current GradeRes and ProduceAmount,
				// not the values at send time.
				GE.Map.Base.AddRes(GradeRes, ProduceAmount);
				GrafObjCompletedRes.SetActive(false);
				MovingResTransform.localPosition = new Vector3(0f, 0.5f, 0f);
				if (GE.GUI.CurPage == TGuiPageType.SelCellBase)
				{
					GE.GUI.ShowPage(TGuiPageType.SelCellBase);
				}
				GE.Renders.CreateEffectResMovedInStore();
			}
		}

		//!Добыча редких ресурсов
		FTimePerSec = FTimePerSec - Time.deltaTime;
		// Resetting to 1 rather than adding 1 drops any overshoot, so a long frame counts as one
		// tick.
		if (FTimePerSec <= 0f)
		{
			FTimePerSec = 1f;
			PerSecProcess();
		}
	}

	//!Новая обработка, вызывается 1 раз в секунду
	private void PerSecProcess() 
	{
		//!Обработка специальных ресурсов
		ProcessSpecRes();
	}

	/*!
	\brief Отвечает за спец ресурсы
	*/
	private void ProcessSpecRes() 
	{
		// Not saved each tick; the counter and amount are written by the next Save call.
		FProduceSpecResTime=FProduceSpecResTime-1;
		//!Сохранять не нужно. Сохранится при отправке ресурсов
		if (FProduceSpecResTime <= 0) 
		{

			// When the cap is reached the counter still restarts, but the amount stays at
			// m_SpecResAmountMax.
			FProduceSpecResTime = m_ProduceSpecResDelta;
			int SpAmo = SpecResAmount;
			if (SpAmo < m_SpecResAmountMax)
			{
				SpecResAmount = SpAmo + 1;
			}
		}
	}

	//Начать подзарядку
	public void StartCharge()
	{
		// The generator serves one factory at a time; it is marked busy and saved before the state
		// changes.
		GE.Map.Generator.Factory = this;
		GE.Map.Generator.IsBusy = true;
		GE.Map.Generator.Save(false);
		State = TFactoryState.Charging;
		GE.Renders.ChargeBeam.parent = GE.Map.GetCell(IDCell).Collider.transform;
		GE.Renders.ChargeBeam.localPosition = new Vector3(0f, 0f, 0f);
		GE.Renders.ChargeBeam.gameObject.SetActive(true);
		// Resets the UV animation offsets of the beam and generator effect, so the visuals restart
		// from the beginning.
		GE.Renders.ChargeBeam.FindChild("Side1/plane_1").GetComponent<NcUvAnimation>().m_fOffsetY = 0f;
		GE.Renders.ChargeBeam.FindChild("Side2/plane_1").GetComponent<NcUvAnimation>().m_fOffsetY = 0f;
		GE.Renders.ChargeBeamGenerator.transform.FindChild("GameObject/plane_1").GetComponent<NcUvAnimation>().m_fOffsetY = 0f;
		GE.Renders.ChargeBeamGenerator.gameObject.SetActive(true);
		// Each charge advances the energy-need feature by one step.
		FeatureNeedEnergy.IncStep();
		Save();
		//Квесты
		GE.QM.AddProgress (EQuestType.Charge, 1);

		//Звук
		GE.Audio.Gererator.Play();
	}

	//Перерасчет бонусов
	public void RecalculateFeatureBonuses()
	{
		// Effective value equals formula default minus feature and player skill reductions,
		// floored at 1, so a factory always needs some energy.
		EnergyNeedDef = GE.Formulas.FactoryEnergy(GradeRes, Level);
		EnergyNeed = EnergyNeedDef - FeatureNeedEnergy.CurValue - GE.Player.SkillNeedEnergy.CurValue;
		if (EnergyNeed < 1)
		{
			EnergyNeed = 1;
		}

		ProduceTimeDef = GE.Formulas.FactoryProduceTime(GradeRes, Level);
		// The same kind of reduction applies to the time, floored at MinProduceTime.
		ProduceTime = ProduceTimeDef - FeatureProduceTime.CurValue - GE.Player.SkillProduceTime.CurValue;
		if (ProduceTime < GE.Const.Factory.MinProduceTime)
		{
			ProduceTime = GE.Const.Factory.MinProduceTime;
		}

		ProduceAmountDef = GE.Formulas.FactoryProduceAmount(GradeRes, Level);

        // Для выбора увеличения эффективности резофабрики
        int SpecUv = GetSpecUpgradeVolumeValue(SpecUpgradeVolume);

        int SA = ProduceAmountDef + FeatureProduceAmount.CurValue + GE.Player.SkillProduceAmount.CurValue + SpecUv;
		// Boost rounds up: SA 101 at BoostValue 15 gives ceil(15.15) = 16, so ProduceAmount is
		// 117; SA 100 gives exactly 15 and 115.
		int BSA = Mathf.CeilToInt(SA * GE.Player.BoostValue / 100f);
		ProduceAmount = SA + BSA;
	}

    // Для выбора увеличения эффективности резофабрики
    public int GetSpecUpgradeVolumeCost(int upgradeLevel)
    {
        // The price is a flat 5 tickets for any level.
        return 5;
    }

    // Для выбора увеличения эффективности резофабрики
    public int GetSpecUpgradeVolumeNextLevel()
    {
        // Stops at the maximum: at 5 this returns 5, and below it returns one more than the
        // current volume.
        if (SpecUpgradeVolume >= SpecUpgradeVolumeMax)
            return SpecUpgradeVolumeMax;
        return SpecUpgradeVolume + 1;
    }

    // Для выбора увеличения эффективности резофабрики
    public int GetSpecUpgradeVolumeValue(int upgradeLevel)
    {
        // Each level adds 5 to the amount: level 3 gives 15 and level 5 gives 25; levels below 1
        // give nothing.
        if (upgradeLevel < 1)
            return 0;
        int up = upgradeLevel;
        if (up > SpecUpgradeVolumeMax)
            up = SpecUpgradeVolume;
        return 5 * up;
    }


	//Отправить ресурсы
	public bool SendRes(bool ShowWarning)
	{
		//Если на складе нет места, то ресурсы не отправляются
		if (GE.Map.Base.StoreFreeSpace <= 0)
		{
			if (ShowWarning)
			{
				//Текст на экран
				GE.GameMsg.AddMsg(TMessage.StoreOver);
			}
			return false;
		}

		//Передвигаем ресурс
		GE.Audio.PlaySound(GE.Audio.GUI_Click_SendRes);
		// Sending restarts the cycle at NeedEnergy right away, while the batch itself is credited
		// only when the animation in Process arrives.
		State = TFactoryState.NeedEnergy;
		IsInMoveRes = true;
		// Each send advances the produce-time and produce-amount features by one step.
		FeatureProduceTime.IncStep();
		FeatureProduceAmount.IncStep();
		Save();
		GE.Player.AddExp(GE.Formulas.ExpForSendRes(GradeRes, ProduceAmount));
		GE.Player.Save();
		//Активируем квесты
		GE.QM.AddProgress (EQuestType.SendXCountYGrade, ProduceAmount, GradeRes);
		GE.QM.AddProgress (EQuestType.SendRes, ProduceAmount);

		return true;
	}

	//Отправить специальные ресурсы на счет
	public void SendDigReses()
	{
		// Moves the whole rare-resource stock to the player and empties it; nothing here saves, so
		// the change persists only with the next saves.
		GE.Player.DigReses = GE.Player.DigReses + SpecResAmount;
		SpecResAmount = 0;
	}

	//Трансформизация в следующий образец (Улучшение)
	public bool TransformToNextGrade()
	{
		// Example: with 5 exemplars a grade 4 factory returns false and nothing changes.
		if (GradeFactory + 1 >= GE.ExemplarList.List.Length)
		{
			return false;
		}

		//Обнуляем затраченные ресурсы
		for (int T = 0; T < PaidTransRes.Length; T++)
		{
			PaidTransRes[T] = 0;
		}
		// Transformation starts the new grade at level 0 and with nothing yet paid.
		Level = 0;

		AssignExemplar(GradeFactory + 1);
		GradeRes = GradeFactory;
		if (State != TFactoryState.Charging)
		{
			State = TFactoryState.NeedEnergy;
		}
		GE.Renders.FullRecreateRendersFromCell(IDCell);
		RecalculateFeatureBonuses();
		Save();
		// Experience is granted for the grade just left (GradeFactory - 1), using LevelFireCount
		// as the level.
		GE.Player.AddExp(GE.Formulas.ExpForUpgradeFactory(GradeFactory - 1, GE.Const.Factory.LevelFireCount));
		//Перерасчет максимального уровня резофабрик
		GE.Player.FactorysMaxGrade = 0;
		// The player's maximum grade is rebuilt from scratch over all of their factories, not just
		// raised by this one.
		foreach (TFactory TF in GE.Player.Factorys)
		{
			if (TF.GradeFactory > GE.Player.FactorysMaxGrade)
			{
				GE.Player.FactorysMaxGrade = TF.GradeFactory;
			}
		}
		GE.Player.Save();

		return true;
	}

	//Улучшить
	public void Upgrade()
	{
		int NewLevel;
		long B;
		long BR;

		// The upgrade goes ahead only when both the paid money and the paid resources reach the
		// costs for the next level; otherwise the call does nothing.
		NewLevel = Level + 1;

		B = GE.Formulas.FactoryUpgradeCost(GradeFactory, NewLevel);
		//Если пользователь за улучшение заплатил деньгами
		if (PaidUpgradeMoney < B)
		{
			return;
		}

		//Если пользователь за улучшение заплатил основными ресурсами
		BR = GE.Formulas.FactoryUpgradeCostRes(GradeFactory, NewLevel);
		if (PaidUpgradeRes < BR)
		{
			return;
		}

		// Payments are used up, so the next level has to be paid for from zero.
		PaidUpgradeMoney = 0;
		PaidUpgradeRes = 0;
		Level = NewLevel;

		ProduceTime = GE.Formulas.FactoryProduceTime(GradeFactory, NewLevel);
		ProduceAmount = GE.Formulas.FactoryProduceAmount(GradeFactory, NewLevel);
		EnergyNeed = GE.Formulas.FactoryEnergy(GradeFactory, NewLevel);
		if (State != TFactoryState.Charging)
		{
			State = TFactoryState.NeedEnergy;
		}
		GrafObjFactoryWork.SetActive(false);
		// A charging factory keeps its state, and in every case the work effect is hidden and
		// production progress restarts from 0.
		FTime = 0;

		GE.Renders.UpdateFactoryLvlsFire(IDCell);
		RecalculateFeatureBonuses();
		Save();
		GE.Player.AddExp(GE.Formulas.ExpForUpgradeFactory(GradeFactory, NewLevel));
		GE.Player.Save();
	}
}
