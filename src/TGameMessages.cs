using UnityEngine;

/// <summary>
/// Shows one game message at a time on screen, hidden again after ShowTime seconds.
/// </summary>
public class TGameMessages : MonoBehaviour
{
	public UILabel MsgLabel;
	public float ShowTime = 3f;

	private float FTime;

	public void Init()
	{
		GE.GameMsg = this;
		MsgLabel.gameObject.SetActive(false);
	}

	/// <summary>
	/// A new message replaces the one on screen and restarts the time.
	/// </summary>
	public void AddMsg(TMessage Msg)
	{
		MsgLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Messages/" + Msg);
		MsgLabel.gameObject.SetActive(true);
		FTime = ShowTime;
	}

	void Update()
	{
		if (FTime > 0f)
		{
			FTime -= Time.deltaTime;
			if (FTime <= 0f)
				MsgLabel.gameObject.SetActive(false);
		}
	}
}
