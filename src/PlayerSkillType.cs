/// <summary>
/// The player's skills and level-up awards bought on the player page.
/// </summary>
public enum PlayerSkillType
{
	Award2048Money,
	AwardLvlUpMoney,
	AwardLvlUpResAmount,
	AwardLvlUpResGrade,
	EnergyNeed,
	ProductTime,
	ProductAmount
}
