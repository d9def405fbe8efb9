/*
 * Collects the game's balancing formulas: costs, experience awards, production values, skill
 * prices and luck rewards, computed from the arguments and often from player state read through
 * GE.Player, GE.Map and GE.Const. Init registers the component as GE.Formulas, which
 * TFactoryExemplars reads while building its list. Most experience awards are fixed or random
 * fractions of ExpToLvlUp, and quest and level-up money scale with one second of factory income.
 */
using UnityEngine;

public class TFormulas : MonoBehaviour
{
	public void Init()
	{
		GE.Formulas = this;
	}
	
	public long AutoChargeUpgradeCost()
	{
		int level = GE.Player.BuyedAutoCharge + 1;
		
		return 20*level * GE.Misc.Pow(2, level) + GE.Misc.Pow(3, level);
	}
	
	public long AutoSendUpgradeCost()
	{
		int level = GE.Player.BuyedAutoSend + 1;
		
		return 20*level * GE.Misc.Pow(2, level) + GE.Misc.Pow(3, level);		
	}
	
	public int IncProductionUpgradeCost()
	{
		return 5;
	}
	
	public int IncProductionUpgradeAmount()
	{
		return 5;
	}
	
	public int DigResesToShovel()
	{
		return 100;
	}
	
	public int BaseCapacity(int Level)
	{
		int realLvl = Level + 1;
		
		// Level is zero-based, so Level 0 gives 5 and Level 3 gives 20.
		return (realLvl)*5;
	}
	
	public long BaseUpgradeCost(int Level)
	{
		long level = Level;
		// Computed in long because level to the fifth leaves the int range above level 73; Level 4
		// gives 20 + 1024/4 = 276.
		return 20L + level*level*level*level*level/4;
	}
	
	public long CellPrice()
	{
		// Counts of 0 to 6 bought cells use a fixed table; from 7 on the price comes from the
		// formula below.
		if (GE.Player.BuyedCells == 0)
			return 10;

		if (GE.Player.BuyedCells == 1)
			return 100;
		
		if (GE.Player.BuyedCells == 2)
			return 2000;
		
		if (GE.Player.BuyedCells == 3)
			return 9000;

		if (GE.Player.BuyedCells == 4)
			return 20000;
		
		if (GE.Player.BuyedCells == 5)
			return 250000;
		
		if (GE.Player.BuyedCells == 6)
			return 1500000;

		
		int cellBuyed = GE.Player.BuyedCells;
		
		// The base doubles with each extra cell, and the checks below double it again at 18 and at
		// 24 cells.
		long Res = 1500000 * GE.Misc.Pow(2, cellBuyed - 4);
		
		if (GE.Player.BuyedCells>=18)
			Res *= 2;
		
		if (GE.Player.BuyedCells>=24)
			Res *= 2;
		
		
		return Res;
	}
	
	public int CreaturesRating(int ID)
	{
		int points = 0;
		
		switch (ID)
		{
		case 0:
			points = 1;
			break;
		case 1:
			points = 5;
			break;
		case 2:
			points = 20;
			break;
		case 3:
			points = 50;
			break;
		case 4:
			points = 130;
			break;
		case 5:
			points = 350;
			break;
		case 6:
			points = 1000;
			break;
		case 7:
			points = 3000;
			break;
		}
		
		return points;
	}
	
	// price = 20% of player exp for 1 lvl
	public long ExpForBuildFactory(int Grade)
	{
		long exp = GE.Player.ExpToLvlUp;
		
		// The fraction is taken in float and truncated toward zero; an ExpToLvlUp of 500 gives
		// 100.
		return (int)(exp * (20.0f/100.0f));
	}
	
	public long ExpForCellBuy(long Money)
	{
		int exp = GE.Player.ExpToLvlUp;
		
		return (int)(exp * (20.0f/100.0f));
	}
	
	public long ExpForSellRes(int Grade, int Amount)
	{
		long r = (long)(2.5 * GE.Misc.Pow(Grade, 4));
		
		// A zero per-unit value is raised to 1, so a sale yields at least Amount experience.
		if (r==0)
			r = 1;
		
		return r * Amount;		
	}
	
	public long ExpForSendRes(int Grade, int Amount)
	{
		long r = 10L * GE.Misc.Pow(Grade, 4);

		if (r==0)
			r = 1;
		
		return r;
	}
	
	public long ExpForUpgradeBase(int Level)
	{
		int exp = GE.Player.ExpToLvlUp;
		
		return (int)(exp * (8.0f/100.0f));
	}
	
	public long ExpForUpgradeFactory(int Grade, int NewLevel)
	{
		int exp = GE.Player.ExpToLvlUp;
		
		return (int)(exp * (6.0f/100.0f));		
	}
	
	public long ExpForUpgradeGenerator(int Level)
	{
		int exp = GE.Player.ExpToLvlUp;
		
		return (int)(exp * (9.0f/100.0f));        
	}

	public int FeatureFactoryCurValue(int Level, FactoryFeatureType FeatureType, int FactoryGrade)
	{
		int curValue = Level;
		
		switch (FeatureType)
		{
		case FactoryFeatureType.EnergyNeed:
			curValue = Level;
			break;
		case FactoryFeatureType.ProductTime:
			// Above level 10 the value scales with grade: Level 12 at grade 2 gives 36.
			if (Level > 10)
				curValue = Level * (FactoryGrade + 1);	
			else 
				curValue = Level;
			break;
		case FactoryFeatureType.ProductAmount:
			curValue = Level;
			break;
		}
		
		return curValue;
	}
	
	// skill step on 1 lvl can have different value
	public int FeatureFactorySteps(int Level, FactoryFeatureType FeatureType)
	{
		int value = Level;
		
		switch (FeatureType)
		{
		case FactoryFeatureType.EnergyNeed:
			// The breakpoint keeps the step continuous: 5 below 30, and 30/6 is also 5;
			// ProductTime likewise meets at 4 when Level is 40.
			if (Level < 30)
				value = 5;
			else
				value = Level / 6; 
			break;
		
		case FactoryFeatureType.ProductTime:
			
			if (Level < 40)
				value = 4;
			else
				value = (Level / 10);
			
			break;
		case FactoryFeatureType.ProductAmount:
			value = 4*(int)GE.Misc.Pow(Level, 2);
			break;	
		}
		
		return value;
	}
	
	public int FactoryBuildTime(int Grade)
	{
		return 4 * Grade;
	}
	
	public long FactoryCost(int Grade)
	{
		long cost = 20 * ResPrice(Grade) * Grade * 2; //40
		
		if (cost == 0)
			cost = 40; 

        // Integer division makes the multiplier climb slowly: grades 0 to 3 keep 1, grade 4 gives
        // 2.
        int levelBonus = 1 + (Grade*3) / 10; // [10] => 4
        cost *= levelBonus;
		
		return cost;
	}
	
	public int FactoryEnergy(int Grade, int Level = 0)
	{
		return (4 + Level) * (int)GE.Misc.Pow(3, Grade);
	}
	
	public int FactoryProduceAmount(int Grade, int Level)
	{
		return Level + 1;
	}
	
	public int FactoryProduceTime(int Grade, int Level = 0)
	{
		// 0: 	10 * 1
		// 1: 	10 * 8
		// 2: 	10 * 27
		// 3: 	10 * 64
		// 4: 	10 * 125
		// 5: 	10 * 216
		// 6: 	10 * 343
		// 7: 	10 * 512
		// 8: 	10 * 729		
		
		int min = 10 * (Grade+1) * (Grade+1) * (Grade+1);
		
		// max is 95% of the next grade's base time, rounded up: for grade 0, 10 * 8 * 0.95 = 76.
		int max = (Grade+2) * (Grade+2) * (Grade+2);
		max = Mathf.CeilToInt(10 * max * (95.0f/100.0f));
		
		
        // Multiplying before dividing keeps integer precision; time runs linearly from min at
        // Level 0 to max when Level equals LevelFireCount, so grade 0 at level 6 gives 10 +
        // 6*66/12 = 43.
        return min + (Level * (max - min)) / GE.Const.Factory.LevelFireCount;
	}
	
	public long FactoryTransformCost(int Grade)
	{
		return 0;
	}
	
	public int FactoryTransformCostRes(int Grade, int ResGrade)
	{
		// A resource grade above the factory grade costs nothing; otherwise 3 owned cells, grade 4
		// and resource grade 1 give 15 + 15 + 20 = 50.
		if (ResGrade > Grade)
			return 0;
		
		return 5 * GE.Player.BuyedCells + 5 * (Grade-ResGrade) + 10 * (Mathf.FloorToInt((float)Grade/2.0f));
	}
	
	public long FactoryUpgradeCost(int Grade, int Level = 0)
	{
		long res = FactoryCost(Grade);
		
		// Level 0 costs half the build cost and each level adds 27.5% of it; a base of 40 at level
		// 2 gives (40 + 44) / 2 = 42.
		return (long)(((float)res + ((float)res * (float)Level * 0.55f))/2.0f);
	}
	
	public int FactoryUpgradeCostRes(int Grade, int Level = 0)
	{
		int lvlForLevelCost = Mathf.FloorToInt((float)Level/2.0f);
		
		// Grade 2 at level 5 needs 1 + 2 + 24 = 27.
		return 1 + lvlForLevelCost + 12 * Grade;
	}
	
	public long GainAmountOnLuck(GainType gainType, int resGrade = 0)
	{
		long r = 0;
		switch (gainType)
		{
		case GainType.License:
			// Unity's integer Random.Range excludes the upper bound, so this yields 1 or 2.
			r = Random.Range(1, 3);	
			break;
		case GainType.Bot:
			r = 1;	
			break;
		case GainType.Tickets:
			r = 3*GE.GUI.PageLuck.LabLuckUseTickets;	
			break;
		case GainType.Exp:
			r = GE.Player.ExpToLvlUp/2;	
			break;	
		case GainType.Credits:
			r = 5*LvlUpMoney(GE.Player.Level+1);	
			break;
		case GainType.SpeedUpPoits:
				int basePoints = 1200;
				// The +1 makes the top inclusive: 3600 to 4800 points.
				r = Random.Range(basePoints*3, basePoints*4 + 1);
			break;
		case GainType.Reses:			
			// calc by Grade and Player.ActiveFactorys			
			if (resGrade > GE.Player.FactorysMaxGrade)
			{
				// A grade above the best owned factory gets a third of one second's income in
				// units of that grade plus 1 to 3, capped near a third of store capacity.
				r = GE.Player.FactoryIncome(1, true)/3/ResPrice(resGrade) + Random.Range(1, 4);
				// for big incomes
				if (r > GE.Map.Base.StoreCapacity/3)
					r = GE.Map.Base.StoreCapacity/3 + Random.Range(1, 4);
			}
			else
			{
				// Grades the player already produces get a larger bonus: 10 to 15, or 10 to 20
				// after capping.
				r = GE.Player.FactoryIncome(1, true)/3/ResPrice(resGrade) + Random.Range(10, 16);
				if (r > GE.Map.Base.StoreCapacity/3)
					r = GE.Map.Base.StoreCapacity/3 + Random.Range(10, 21);				
			}
			break;
		}
		return r;
	}
	
	public int GeneratorChargeSpeed(int Level)
	{
		int speed = 0;
		
		int delta = 160;
		int lvl;
		
		// Speed rises 1 per level for the first 160 levels, 2 for the next 160 and 3 after, plus
		// 1: Level 200 gives 160 + 80 + 1 = 241.
		if (Level > delta)
			lvl = delta;
		else
			lvl = Level;
	
		speed = lvl * 1;
		
		Level -= delta;
		
		if (Level > 0)
		{
			if (Level > delta)
				lvl = delta;
			else
				lvl = Level;		
			
			speed += lvl * 2;
			Level -= delta;
			
			if (Level > 0)
			{
				speed += Level * 3;
			}
		}	
		
		speed += 1;
		
		return speed;
	}
	
	public long GeneratorUpgradeCost(int Level)
	{
		long level = Level;
		
		return 20 * level * level * level;
	}

	public long LvlUpMoney(int Level)
	{
		long factoryIncome = GE.Player.FactoryIncome(1); // for 1 sec
		
		return factoryIncome+25*Level*Level;
	}
	
	public int NeedExpToLevelUp(int Level)
	{
		return  Level*Level*50+50;
	}
	
	// Fill value
	public int PlayerSkillCurValue(int Level, PlayerSkillType SkillType)
	{
		int curValue = Level;
		
		switch (SkillType)
		{
		case PlayerSkillType.Award2048Money:
			curValue = Level*Level*10;
			break;
		case PlayerSkillType.AwardLvlUpMoney:
			curValue = Level*5;
			break;
		case PlayerSkillType.AwardLvlUpResAmount:
			curValue = Level;
			break;
		case PlayerSkillType.AwardLvlUpResGrade:
			curValue = Level;
			break;
		case PlayerSkillType.EnergyNeed:
			curValue = Level;
			break;
		case PlayerSkillType.ProductTime:
			curValue = Level;
			// Level 6 gives 6, level 7 jumps to 10.
			if (Level > 6)
				curValue = 5 * (Level - 5);	
			break;
		case PlayerSkillType.ProductAmount:
			curValue = Level;
			break;		
		}
		
		return curValue;
	}
	
	public long PlayerSkillPrice(int Level, PlayerSkillType SkillType)
	{
		// Only Award2048Money and unlisted types keep this squared base; the other cases replace
		// it.
		long price = Level + 1;
		price *= price;
		
		switch (SkillType)
		{
		case PlayerSkillType.Award2048Money:
			price *= 10;
			break;
		case PlayerSkillType.AwardLvlUpMoney:
			price = 2L * GE.Misc.Pow(Level, 4);
			break;
		case PlayerSkillType.AwardLvlUpResAmount:
			price = Level+1;
			price = 2L * GE.Misc.Pow(Level, 7);
			break;
		case PlayerSkillType.AwardLvlUpResGrade:
			price = 2L + GE.Misc.Pow(19, (Level - 1));
			break;
		case PlayerSkillType.EnergyNeed:
			price = GE.Misc.Pow(Level, 4);
			break;
		case PlayerSkillType.ProductTime:
			// Level 6 costs 2 * 36 = 72 and level 7 costs 2401/3 - 700 = 100, so the price does
			// not jump where the formulas switch.
			if (Level > 6)
			{
				price = GE.Misc.Pow(Level, 4)/3 - 700;								
			}
			else
				price = 2L * GE.Misc.Pow(Level, 2);
			break;
		case PlayerSkillType.ProductAmount:	
			price = 3L * GE.Misc.Pow(Level, 5);
			break;
		}
		
		return price;
	}
	
	// skill step on 1 lvl can have different value
	public int PlayerSkillSteps(int Level, PlayerSkillType SkillType)
	{
		int value = Level;
		
		switch (SkillType)
		{
		case PlayerSkillType.Award2048Money:
			value = Level+2;
			break;
		case PlayerSkillType.AwardLvlUpMoney:
			value = Level+2;
			break;
		case PlayerSkillType.AwardLvlUpResAmount:
			value = Level+2;
			break;
		case PlayerSkillType.AwardLvlUpResGrade:
			value = 6*(Level-1);
			break;
		case PlayerSkillType.EnergyNeed:
			value = (Level)/4 + 2;
			break;
		case PlayerSkillType.ProductTime:
			// Both branches give 4 at levels 6 and 7, so the step does not jump at the switch.
			if (Level > 6)
				value = (Level/5) + 3;
			else
				value = (Level/2)+1;
			break;
		case PlayerSkillType.ProductAmount:
			value = Level+3;
			break;
		}
		
		return value;
	}

	public int QuestAwardExp(EQuestType QuestType, long Value1, int Value2)
	{
		int exp = GE.Player.ExpToLvlUp;
		
		float k =(float)GE.Player.Level / 100.0f; // for level 100 - bonus 1%
		// k is the level in hundredths, capped at 10 and turned into a fraction, taking up to 0.1
		// off the 17% bound; level 100 draws between 6% and 16%.
		if (k > 10.0f)
			k = 10.0f;
		
		k*=(1.0f/100.0f);
		
		return (int)(exp * Random.Range(6.0f/100.0f, (17.0f/100.0f) - k));
	}
	
	public long QuestAwardMoney(EQuestType QuestType, long Value1, int Value2)
	{
		long factoryIncome = GE.Player.FactoryIncome(1); // for 1 sec
		
		return (long)(Random.Range(35.0f/100.0f, 45.0f/100.0f) * factoryIncome) + 15*GE.Player.Level*GE.Player.Level;
	}
	 
	public long ResPrice(int Grade)
	{
		return GE.Misc.Pow(10, Grade);
	}
	
	public int SpeedUpPointsFrom2048(int tileValue)
	{
		int res = tileValue;
		res = Mathf.CeilToInt((float)res / 5.0f) + 1;
		
		return res;
	}

	public int SpeedUpPointsFromSnake(int snakeLength)
	{
		return snakeLength;
	}
}
