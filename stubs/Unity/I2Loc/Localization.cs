// Stand-in for I2 Localization. The language asset with the game's texts is not here, so a term
// translates to the term itself; Localize writes that onto the label of its object. The current
// language is remembered between runs, as I2 remembers it.
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        /// <summary>Kept in PlayerPrefs ("I2 Language") as I2 keeps it: a new run starts with the
        /// language chosen last, else the system's.</summary>
        public static string CurrentLanguage
        {
            get { return PlayerPrefs.GetString("I2 Language", Application.systemLanguage.ToString()); }
            set { PlayerPrefs.SetString("I2 Language", value); }
        }

        public static string GetTermTranslation(string Term) { return Term; }
        public static string GetTermTranslation(string Term, bool FixForRTL) { return Term; }
    }

    public class Localize : MonoBehaviour
    {
        public string mTerm = "";

        public void SetTerm(string primary)
        {
            mTerm = primary;
            OnLocalize();
        }

        public void OnLocalize()
        {
            UILabel label = gameObject.GetComponent<UILabel>();
            label.text = LocalizationManager.GetTermTranslation(mTerm);
        }
    }
}
