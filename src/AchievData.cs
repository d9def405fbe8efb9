/*
 * ScriptableObject asset holding an achievement type's description key, icon name, two flags and
 * five integer values.
 */
using UnityEngine;

public class AchievData : ScriptableObject
{
    public string m_DescriptionKey;

    public AchievType m_Type;

    public string m_IconName;

    public bool m_IsFilled;

    public bool m_IsAvailable;

    public int[] m_Values = new int[5];


    public AchievData()
    {
    }
}
