// Stand-in for the Google Analytics plugin's GoogleAnalyticsV3 component (analytics service): each
// hit the game's scripts log is written as one log line through Debug.Log.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value = 0)
    {
        Debug.Log("GA event: " + eventCategory + " / " + eventAction + " / " + eventLabel + " / " + value);
    }

    public void LogScreen(string title)
    {
        Debug.Log("GA screen: " + title);
    }
}
