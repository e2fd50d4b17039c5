/*
 * Registers OneSignal push callbacks on Start. Received notifications are logged and their body is
 * passed to SecretIO.NotificationSystem, and opening the app from a notification records an
 * analytics design event.
 */
using UnityEngine;
using OneSignalPush.MiniJSON;
using GameAnalyticsSDK;
using System.Collections.Generic;

public class NotificationHandler : MonoBehaviour
{
		
	private static string extraMessage;

	// Use this for initialization
	void Start ()
	{
		extraMessage = null;
		// None keeps OneSignal from showing its own alert while the app is in the foreground, but
		// HandleNotificationReceived still runs.
		OneSignal.OSInFocusDisplayOption inFocusDisplaying = OneSignal.OSInFocusDisplayOption.None;
		OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID", "YOUR_GOOGLE_PROJECT_NUMBER")
			.HandleNotificationReceived(HandleNotificationReceived)
			.HandleNotificationOpened(HandleNotificationOpened)
			.InFocusDisplaying(inFocusDisplaying)
			.EndInit();
	}

	private static void HandleNotificationReceived(OSNotification notification)
	{
		OSNotificationPayload payload = notification.payload;
		string message = payload.body;

		print("GameControllerExample:HandleNotificationReceived: " + message);
		print("displayType: " + notification.displayType);

		// The text is kept in the static extraMessage, which Start clears each time this component
		// starts.
		extraMessage = "Notification received with text: " + message;
		SecretIO.NotificationSystem.instance.AddNotification(extraMessage);

		Dictionary<string, object> additionalData = payload.additionalData;
		if (additionalData == null) 
		{
			Debug.Log("[HandleNotificationReceived] Additional Data == null");
		} else 
		{
			Debug.Log("[HandleNotificationReceived] message "+message+", additionalData: " + Json.Serialize(additionalData));
		}
	}

	public static void HandleNotificationOpened(OSNotificationOpenedResult result)
	{
		GameAnalytics.NewDesignEvent("ApplicationOpenedWithNotification");
	}
}
