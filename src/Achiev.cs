/*
 * Serializable achievement record pairing a type and level with a progress value. GetValue
 * refreshes that value from live game counters for the types that have one and otherwise returns
 * whatever SetValue last stored, so progress should be read through GetValue rather than the
 * field.
 */
using System;
using UnityEngine;

[Serializable]
public class Achiev
{
    public AchievType m_Type;
    public int m_Level;
    [SerializeField]
    private int m_Value;

    public Achiev()
    {
    }

    public int GetValue()
    {
        // Game2048, Snake, Dig and TopRating fall through with the stored value unchanged; a type
        // not listed here throws ArgumentOutOfRangeException.
        switch (m_Type)
        {
            case AchievType.Game2048:
                break;
            case AchievType.Snake:
                break;
            case AchievType.Dig:
                break;
            case AchievType.TopRating:
                break;
            case AchievType.Luck:
                m_Value = GE.Game.UseLuckCount;
                break;
            case AchievType.Friends:
                m_Value = GE.Game.FreeLicenseFriends;
                break;
            case AchievType.Amnekaza:
                m_Value = GE.Map.Base.Level;
                break;
            case AchievType.Generator:
                m_Value = GE.Map.Generator.Level;
                break;
            case AchievType.Quests:
                m_Value = GE.Game.m_QuestCompletedCount;
                break;
            case AchievType.Sponsor:
                m_Value = GE.Game.PurchaseCount;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return m_Value;

    }

    public void SetValue(int value)
    {
        m_Value = value;
    }

}
