/*
 * Builds one TFactoryGradeExemplar per resource grade from TFormulas results and publishes itself
 * as GE.ExemplarList. GenerateList reads GE.Const and GE.Formulas, so TConst.Init and
 * TFormulas.Init must run first.
 */
using UnityEngine;
using System;

public class TFactoryExemplars : MonoBehaviour
{
	public TFactoryGradeExemplar[] List;
	
	public void Init()
	{
		GE.ExemplarList = this;
		GenerateList();
	}
	
	// Generate exemplar list by const and formulas
	void GenerateList()
	{
		List = new TFactoryGradeExemplar[GE.Const.Factory.ResTypeCount];
		for (int i=0; i<List.Length; i++)
		{
			TFactoryGradeExemplar exemplar = new TFactoryGradeExemplar();
			
			exemplar.BuildTime = GE.Formulas.FactoryBuildTime(i);
			exemplar.Cost = GE.Formulas.FactoryCost(i);
			exemplar.Energy = GE.Formulas.FactoryEnergy(i);
			exemplar.ProduceAmount = 1;
			// Level is left at its default of 0, so this is the grade's base time.
			exemplar.ProduceTime = GE.Formulas.FactoryProduceTime(i);
						
			List[i] = exemplar;
		}
	}
}

[Serializable]
public class TFactoryGradeExemplar
{
	public int BuildTime;
	public long Cost;
	public int Energy;
	
	public int ProduceAmount;
	public int ProduceTime;
}
