using UnityEngine;

/// <summary>
/// Advertising: the banner and whether interstitial ads may be shown. The no-ads purchase turns
/// both off.
/// </summary>
public class TAd : MonoBehaviour
{
	public GameObject Banner;
	public bool InterstitialAd = true;

	public void Init()
	{
		GE.Ad = this;
	}

	public void HideAd()
	{
		Banner.SetActive(false);
	}
}
