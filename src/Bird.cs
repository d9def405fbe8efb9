using UnityEngine;

public class Bird : MonoBehaviour
{
	const int TWO_BILLION = 2000000000;

	public float m_MoneyCoef = 0.75f;
	public float m_ExpCoef = 0.5f;
	public int m_SpeeUpPoints = 200;
	
	protected virtual void OnClick()
	{
		long MoneyAdd = (long) (m_MoneyCoef * GE.Formulas.QuestAwardMoney(EQuestType.Charge, 1, 1));
		GE.Player.Money += MoneyAdd;
		GE.GUI.PanelTop.UpdateMoney(MoneyAdd);
		int n = 0;
		// The full amount is credited above. For the award list it is split into TWO_BILLION-sized
		// chunks so the first entry fits the int cast; for example, 4.5e9 becomes two chunks of 2e9
		// plus 0.5e9, which the money entry adds up again.
		if (MoneyAdd > TWO_BILLION)
		{
			n = (int) (MoneyAdd / TWO_BILLION);
			MoneyAdd -= (long) n * TWO_BILLION;
		}
		GE.GUI.WindowCustomAward.AwardList.Add(3, (int)MoneyAdd);
		for (int i = 0; i < n; i++)
		{
			GE.GUI.WindowCustomAward.AwardList[3] += TWO_BILLION;
		}

		if (m_ExpCoef > 0)
		{
			long ExpAdd = (long) (m_ExpCoef * GE.Formulas.QuestAwardExp(EQuestType.Charge, 1, 1));
			GE.Player.AddExp(ExpAdd);
			GE.GUI.PanelTop.UpdateLevel();
			GE.GUI.WindowCustomAward.AwardList.Add(2, (int)ExpAdd);
		}

		if (m_SpeeUpPoints > 0)
		{
			GE.Player.SpeedUpPoints += m_SpeeUpPoints;
			GE.GUI.WindowCustomAward.AwardList.Add(4, m_SpeeUpPoints);
		}
		GE.Player.Save();

		GE.GUI.WindowCustomAward.ShowPage();

		// Destroying the parent means the bird can be collected only once.
		Destroy(transform.parent.gameObject);
	}
}
