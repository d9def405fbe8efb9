using UnityEngine;

/// <summary>
/// The game's audio sources (music, interface sounds, generator hum) and the interface clips.
/// </summary>
public class TAudio : MonoBehaviour
{
	public AudioSource Music;
	public AudioSource Sounds;
	public AudioSource Gererator;

	public AudioClip GUI_Click;
	public AudioClip GUI_Click_Deny;
	public AudioClip GUI_Click_SellRes;
	public AudioClip GUI_Click_SendRes;
	public AudioClip GUI_Click_Upgrade;
	public AudioClip GUI_LvlUp;
	public AudioClip GUI_QuestComplete;

	public void Init()
	{
		GE.Audio = this;
	}

	public void PlayClick()
	{
		PlaySound(GUI_Click);
	}

	/// <summary>
	/// Plays the clip once on Sounds, over whatever it is already playing.
	/// </summary>
	public void PlaySound(AudioClip Clip)
	{
		Sounds.PlayOneShot(Clip);
	}
}
