/// <summary>
/// Quest types. Nothing means no quest and is the default, as a missing saved type reads back;
/// then the unlimited types (codes 0-4 in TQuestManager) and the limited ones (codes 10-16).
/// </summary>
public enum EQuestType
{
	Nothing,
	Charge,
	ForceFactoryWork,
	SellRes,
	SendRes,
	SendXCountYGrade,
	BuyCell,
	BuildTransfFactory,
	UpgradeFactory,
	UpgradeBase,
	UpgradeGenerator,
	LernSkill,
	BuyAutoCharge
}
