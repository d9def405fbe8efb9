/*
 * Init registers this component as GE.Misc and builds the static suffix table. Minify reads that
 * table for any value of 1000 or more, so Init must run first. The other methods keep no state: UI
 * callbacks that destroy or hide objects, zero padding, integer powers, and ShortMoneyText, which
 * formats amounts with K, M or B and up to three decimals.
 */
using UnityEngine;

public class Misc : MonoBehaviour
{
    /// <summary>
    /// Index 0 holds the thousands suffix, index 1 millions, and so on.
    /// </summary>
    static private string[] m_Suffixes;
    private static int m_MaxNumber = 82;
   
    public Misc()
    {
    }


    public void Init()
    {
        GE.Misc = this;

        InitSuffixes();
    }

    public void DestroyGameObject(GameObject Obj)
    {
        GameObject.Destroy(Obj);
    }

    public void HideObject(GameObject Object)
    {
        Object.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides the object only when the tween ran in reverse; a forward tween leaves it active.
    /// </summary>
    public void HideReversedTween(UITweener Tween)
    {
        if (Tween.direction == AnimationOrTween.Direction.Reverse)
            Tween.gameObject.SetActive(false);
    }

    /// <summary>
    /// Pads to three digits: 7 gives "007", 42 gives "042", and 1234 stays "1234".
    /// </summary>
    public string IntToStr3(int Value)
    {
        string S = Value.ToString();
        if (S.Length == 1)
            S = "00" + S;
        else if (S.Length == 2)
            S = "0" + S;

        return S;
    }

    /// <summary>
    /// Starts at x and multiplies by x y - 1 more times; a y of zero or below returns 1. Pow(2, 3)
    /// goes 2, 4, 8.
    /// </summary>
    public long Pow(int x, int y)
    {
        long RetVal = 1;
        if (y > 0)
        {
            RetVal = x;
            for (int i = 1; i < y; i++)
                RetVal = RetVal * x;
        }
        return RetVal;
    }



    public string ShortMoneyText(long Money)
    {
        return ShortMoneyTextV1(Money);
    }

    /// <summary>
    /// Each branch splits the amount into a whole part and a three-digit fraction of the unit,
    /// trims trailing zeros and adds a suffix: 12345 gives "12.345K", 1500 gives "1.5K" and 2500000
    /// gives "2.5M". Amounts below 1000, negatives included, print in full.
    /// </summary>
    string ShortMoneyTextV1(long Money)
    {
        if (Money < 1000)
        {
            return Money.ToString();
        }
        else if (Money < 1000000)  //K
        {
            // The division is done in float, so the remainder digits are taken from the whole
            // amount.
            double OriginalValue = Money / 1000f;

            int Value = (int)OriginalValue;
            int Remainder = (int)(Money % 1000);

            string R = Remainder.ToString();
            if (Remainder < 10)
                R = "00" + Remainder;
            else if (Remainder < 100)
                R = "0" + Remainder;

            // There are at most two trims, so one digit always remains: a remainder of 0 becomes
            // "000", then "0", and 1000 prints as "1.0K".
            if (R[R.Length - 1] == '0')
                R = R.Substring(0, R.Length - 1);

            if (R[R.Length - 1] == '0')
                R = R.Substring(0, R.Length - 1);

            string Result = Value + ".";

            // Caps the number part at six characters: 123456 gives Result "123." and room for 2
            // decimals, so the output is "123.45K".
            int Max = 6 - Result.Length;
            // Only the B branch reaches this, once Value has five or more digits; the point and
            // decimals are then dropped.
            if (Max < 1)
            {
                Max = 0;
                Result = Value.ToString();
            }

            if (Max > 3)
                Max = 3;

            if (Max > R.Length)
                Max = R.Length;

            if (Max > 0)
                Result += R.Substring(0, Max);

            return Result + "K";
        }
        else if (Money < 1000000000) //M
        {
            double OriginalValue = Money / 1000000f;

            int Value = (int)OriginalValue;
            int Remainder = (int)(Money % 1000000 / 1000);

            string R = Remainder.ToString();
            if (Remainder < 10)
                R = "00" + Remainder;
            else if (Remainder < 100)
                R = "0" + Remainder;

            if (R[R.Length - 1] == '0')
                R = R.Substring(0, R.Length - 1);

            if (R[R.Length - 1] == '0')
                R = R.Substring(0, R.Length - 1);

            string Result = Value + ".";

            int Max = 6 - Result.Length;
            if (Max < 1)
            {
                Max = 0;
                Result = Value.ToString();
            }

            if (Max > 3)
                Max = 3;

            if (Max > R.Length)
                Max = R.Length;

            if (Max > 0)
                Result += R.Substring(0, Max);

            return Result + "M";
        }
        else  //B
        {
            double OriginalValue = Money / 1000000000f;

            int Value = (int)OriginalValue;
            int Remainder = (int)(Money % 1000000000 / 1000000);

            string R = Remainder.ToString();
            if (Remainder < 10)
                R = "00" + Remainder;
            else if (Remainder < 100)
                R = "0" + Remainder;

            if (R[R.Length - 1] == '0')
                R = R.Substring(0, R.Length - 1);

            if (R[R.Length - 1] == '0')
                R = R.Substring(0, R.Length - 1);

            string Result = Value + ".";

            int Max = 6 - Result.Length;
            if (Max < 1)
            {
                Max = 0;
                Result = Value.ToString();
            }

            if (Max > 3)
                Max = 3;

            if (Max > R.Length)
                Max = R.Length;

            if (Max > 0)
                Result += R.Substring(0, Max);

            return Result + "B";
        }
        
    }

    static private void InitSuffixes()
    {
        var Alpha = "abcdefghijklmnopqrstuvwxyz";

        // Four fixed suffixes plus three runs of 26 fill exactly the 82 slots.
        m_Suffixes = new string[m_MaxNumber];
        m_Suffixes[0] = "K";
        m_Suffixes[1] = "M";
        m_Suffixes[2] = "B";
        m_Suffixes[3] = "T";

        for (int i = 0; i < Alpha.Length; i++)
        {
            m_Suffixes[4 + i] = "V" + Alpha[i];
        }

        for (int i = 0; i < Alpha.Length; i++)
        {
            m_Suffixes[30 + i] = "W" + Alpha[i];
        }

        for (int i = 0; i < Alpha.Length; i++)
        {
            m_Suffixes[56 + i] = "X" + Alpha[i];
        }

    }

    static public string Minify(float num)
    {
        // Takes the largest power of 1000 that num reaches, counting down from m_MaxNumber: 1500
        // stops at i = 1 and gives "1.5K". Below 1000 the number prints unformatted, and "0.##"
        // keeps at most two decimals.
        for (var i = m_MaxNumber; i > 0; i--)
        {
            if (num >= Mathf.Pow(10, (3 * i)))
                return (num / Mathf.Pow(10, (3 * i))).ToString("0.##") + m_Suffixes[i - 1];
        }
        return num.ToString();
    }



}
