/*
 * Estimates how many seconds pass before auto-sent factory output fills the base's free storage.
 * CalculateSecondsToFullStorage copies the player's factories and the map generator into
 * FactoryShort and GeneratorShort objects held in the static fields. It then runs an event
 * simulation on those copies: each pass finds the shortest time until a charge or production run
 * ends, advances every factory by it through the step methods, and sums what is sent. The step
 * methods write only these copies and the shared m_Generator, which at most one factory holds at a
 * time.
 */
using UnityEngine;

public class FactoryShort
{
    public int Energy;
    public int EnergyNeed;
    public float FTime;
    public TFactoryState State;
    public bool AutoCharge;
    public bool AutoSendRes;
    public int ProduceAmount;
    public int ProduceTime;
    public int x, y;
}

public class GeneratorShort
{
    public int ChargeSpeed = 1;
    public bool IsBusy;
    public int x = -1, y = -1;
}

public class FactoriesHelper
{
    public static bool m_InProgress = false;
    public static FactoryShort[] m_Factories;
    public static GeneratorShort m_Generator;

    /// <summary>
    /// Returns 0, meaning no estimate, in several cases: while m_InProgress is set, on a first run,
    /// before the tutorial is done, when storage has no free space, or when no factory auto-sends.
    /// </summary>
    public static int CalculateSecondsToFullStorage()
    {
        if (m_InProgress) return 0;
        if (GE.Game.IsFirstRun) return 0;
        if (!GE.Game.TutorialCompleted) return 0;
        int BaseFreeSpaceAmount = GE.Map.Base.StoreFreeSpace;
        if(BaseFreeSpaceAmount <= 0) return 0;


        bool HaveAutoSendRes = false;
        foreach (var Fac in GE.Player.Factorys)
        {
            if(Fac.AutoSendRes == true)
            {
                HaveAutoSendRes = true;
                break;
            }
        }
        if(HaveAutoSendRes == false) return 0;


        m_Generator = new GeneratorShort();
        m_Generator.IsBusy = GE.Map.Generator.IsBusy;
        m_Generator.ChargeSpeed = GE.Map.Generator.ChargeSpeed;
        if (GE.Map.Generator.Factory != null)
        {
            m_Generator.x = GE.Map.Generator.Factory.IDCell.x;
            m_Generator.y = GE.Map.Generator.Factory.IDCell.y;
        }
        else{
            m_Generator.x = 0;
            m_Generator.y = 0;  
        }

        m_Factories = new FactoryShort[GE.Player.Factorys.Length];
        for (int i = 0; i < GE.Player.Factorys.Length; ++i)
        {
            TFactory Original = GE.Player.Factorys[i];
            FactoryShort CloneFac = new FactoryShort();
            CloneFac.FTime = Original.FTime;
            CloneFac.Energy = Original.Energy;
            CloneFac.EnergyNeed = Original.EnergyNeed;
            CloneFac.ProduceAmount = Original.ProduceAmount;
            CloneFac.ProduceTime = Original.ProduceTime;
            CloneFac.State = Original.State;
            CloneFac.AutoCharge = Original.AutoCharge;
            CloneFac.AutoSendRes = Original.AutoSendRes;
            CloneFac.x = Original.IDCell.x;
            CloneFac.y = Original.IDCell.y;

            m_Factories[i] = CloneFac;
        }

        int SentAmount = 0;
        float MinTimeGlobal = 0;
        bool StoreNotFull = true;
        bool FirstPass = true;
        while (StoreNotFull)
        {
            // A factory gives a time T only when working (remaining production time) or charging
            // on the generator's cell (missing energy over charge speed). For example, EnergyNeed
            // 30, Energy 0 and ChargeSpeed 5 give T 6.
            float MinTime = int.MaxValue;
            foreach(var Fac in m_Factories)
            {
                float T = int.MaxValue;
                if (Fac.State == TFactoryState.Charging)
                {
                    if (m_Generator.IsBusy == true)
                    {
                        if (m_Generator.x == Fac.x && m_Generator.y == Fac.y)
                        {
                            if (m_Generator.ChargeSpeed > 0)
                            {
                                T = (float)(Fac.EnergyNeed - Fac.Energy)/(float)m_Generator.ChargeSpeed;
                            }
                        }
                    }else
                    {
                        // A charging copy with an idle generator moves to NeedEnergy so the second
                        // loop can hand it the generator.
                        Fac.State = TFactoryState.NeedEnergy;
                    }
                }
                else if (Fac.State == TFactoryState.Complete)
                {

                }
                else if (Fac.State == TFactoryState.InBuilding)
                {

                }
                else if (Fac.State == TFactoryState.NeedEnergy)
                {

                }
                else if (Fac.State == TFactoryState.Working)
                {
                    T = (float)Fac.ProduceTime - Fac.FTime;
                }

                if (T < MinTime)
                {
                    MinTime = T;
                }
            }
            // Nothing charges or works after the first pass (an auto-send factory without
            // auto-charge sends once, then idles): the storage never fills, so no estimate.
            if (MinTime >= int.MaxValue && !FirstPass) return 0;
            FirstPass = false;
            // The extra second lets a step reach its threshold despite the int cast in charging.
            // With 30 energy missing at speed 7, T is about 4.29 and 4.29*7 truncates to 29, but
            // 5.29*7 gives 37, which ends the charge.
            MinTime += 1;
 
                      
            // Factories advance in array order and can hand the generator on within one pass. One
            // that finishes charging frees it for a later NeedEnergy factory, while an earlier
            // NeedEnergy factory waits for the next pass.
            foreach(var Fac in m_Factories)
            {
                if (Fac.State == TFactoryState.Charging)
                {
                    CalculateAmnekonsStepCharging(Fac, MinTime);
                }
                else if(Fac.State == TFactoryState.Complete)
                {
                    SentAmount += CalculateAmnekonsStepComplete(Fac);
                    if (Fac.State == TFactoryState.NeedEnergy)
                    {
                        CalculateAmnekonsStepNeedEnergy(Fac);
                    }
                }
                else if(Fac.State == TFactoryState.InBuilding)
                {

                }
                else if (Fac.State == TFactoryState.NeedEnergy)
                {
                    CalculateAmnekonsStepNeedEnergy(Fac);
                }
                else if (Fac.State == TFactoryState.Working)
                {
                    // A factory finishing this step is sent and may take the generator in the same
                    // pass. For example, ProduceTime 10 and FTime 4 give T 6 and a step of 7, so
                    // FTime reaches 11 and the run completes.
                    CalculateAmnekonsStepWorking(Fac, MinTime);
                    if (Fac.State == TFactoryState.Complete)
                    {
                        SentAmount += CalculateAmnekonsStepComplete(Fac);
                        if (Fac.State == TFactoryState.NeedEnergy)
                        {
                            CalculateAmnekonsStepNeedEnergy(Fac);
                        }
                    }
                }
            }
            
            MinTimeGlobal += MinTime;

            // SentAmount adds up produced amounts; the loop ends once they cover the free space.
            if (SentAmount >= BaseFreeSpaceAmount)
            {
                StoreNotFull = false;
            }
        }

        // The fractional part of the summed step times is dropped.
        return (int)(MinTimeGlobal);
    }

    /// <summary>
    /// Only auto-sending factories empty at completion, moving to NeedEnergy and reporting
    /// ProduceAmount. Others stay Complete, add nothing and give no further timed event.
    /// </summary>
    private static int CalculateAmnekonsStepComplete(FactoryShort Fac)
    {
        if (Fac.AutoSendRes == true)
        {
            Fac.State = TFactoryState.NeedEnergy;
            return Fac.ProduceAmount;
        }
        return 0;
    }

    /// <summary>
    /// Charge is added only when this factory holds the generator. Reaching EnergyNeed clamps
    /// energy, starts production from FTime 0 and frees the generator.
    /// </summary>
    private static void CalculateAmnekonsStepCharging(FactoryShort Fac, float MinTime)
    {
        if (m_Generator.IsBusy == true)
        {
            if (m_Generator.x == Fac.x && m_Generator.y == Fac.y)
            {
                Fac.Energy += (int)(MinTime * m_Generator.ChargeSpeed);
                if (Fac.Energy >= Fac.EnergyNeed)
                {
                    Fac.Energy = Fac.EnergyNeed;
                    Fac.FTime = 0;
                    Fac.State = TFactoryState.Working;

                    m_Generator.IsBusy = false;
                }
            }
        }
    }

    /// <summary>
    /// The generator is taken only with AutoCharge on and the generator idle; otherwise the factory
    /// stays in NeedEnergy.
    /// </summary>
    private static void CalculateAmnekonsStepNeedEnergy(FactoryShort Fac)
    {
        if(Fac.AutoCharge == true)
        {
            if(m_Generator.IsBusy == false)
            {
                m_Generator.IsBusy = true;
                m_Generator.x = Fac.x;
                m_Generator.y = Fac.y;
                Fac.State = TFactoryState.Charging;
            }
        }
    }

    /// <summary>
    /// Overshoot past ProduceTime is dropped, since FTime and Energy both reset to 0.
    /// </summary>
    private static void CalculateAmnekonsStepWorking(FactoryShort Fac, float MinTime)
    {
        Fac.FTime += MinTime;
        if (Fac.FTime >= Fac.ProduceTime)
        {
            Fac.FTime = 0;
            Fac.Energy = 0;
            Fac.State = TFactoryState.Complete;
        }
    }
}
