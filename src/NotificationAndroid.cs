/*
 * Schedules and clears Android local notifications by calling static methods of a Java helper
 * class through AndroidJavaClass. The Notify property loads the class lazily; if loading fails, a
 * warning is logged and the public methods return without doing anything.
 */
using UnityEngine;
using System;

public class NotificationAndroid : MonoBehaviour
{
	private const string AndroidJavaNotifyClass = "com.PelleVel.NotifyLib.NotificationHelper";

	private AndroidJavaClass NotifyJava { get; set; }

	private AndroidJavaClass Notify
	{
		get {
			// A failed load leaves NotifyJava null, so each later access tries to load the class
			// again.
			if (NotifyJava == null)
			{
				try{
					NotifyJava = new AndroidJavaClass(AndroidJavaNotifyClass);
				}
				catch (Exception exc)
				{
					Debug.LogWarning("AndroidNotify " + exc);
				}
			}
			return NotifyJava;
		}
	}

	public void ScheduleNotification(string title, string note, string text, float delay, float period)
	{
		Debug.Log( "Start ScheduleNotification" );
		if (Notify == null)
		{
			return;
		}
		// delay and period are passed through as floats; the helpers in this class pass seconds
		// and a period of 0.
		Notify.CallStatic("scheduleLocalNotification", title, note, text, delay, period );
		Debug.Log ( String.Format( "NotifyAndroid ScheduleNotification \n {0} {1} {2} \n {3} ", title, delay, period, text) );
	}

	public void ClearNotifications()
	{
		Debug.Log( "Start ClearNotifications" );
		if (Notify == null)
		{
			return;
		}
		Notify.CallStatic("clearNotifications");
		Debug.Log( "ClearNotifications end" );
	}



	public void SetFullStoreNotify(int seconds)
	{
		String Title = I2.Loc.LocalizationManager.GetTermTranslation("Messages/Amneka");
		string Text = I2.Loc.LocalizationManager.GetTermTranslation("Messages/Amnekaza is full");
		ScheduleNotification(Title, Text, Text, seconds, 0f);
	}

	public void SetRandomNotify(int seconds)
	{
		String Title = I2.Loc.LocalizationManager.GetTermTranslation("Messages/Amneka");
		string[] MsgKeys = new []{  "Messages/NotifyRandomMsg0", 
									"Messages/NotifyRandomMsg1",
									"Messages/NotifyRandomMsg2",
									"Messages/NotifyRandomMsg3",
		};
		// Integer Random.Range excludes its upper bound, so the index is 0 to 3.
		int i = UnityEngine.Random.Range(0, MsgKeys.Length);
		string Text = I2.Loc.LocalizationManager.GetTermTranslation(MsgKeys[i]);
		ScheduleNotification(Title, Text, Text, seconds, 0f);
	}


	public void TestNotification()
	{
		ClearNotifications();
		ScheduleNotification("Title", "Note", "Text", 30, 0);
	}


	public void TestNotification2()
	{
		int seconds = FactoriesHelper.CalculateSecondsToFullStorage();
		Debug.Log("Notify delay = " + seconds);
		// Existing notifications are cleared and replaced only when a positive time to full
		// storage comes back.
		if(seconds > 0 )
		{
			ClearNotifications();
			SetFullStoreNotify(seconds);
		}

	
	}

}
