// Stand-in for the OneSignal push SDK (global OneSignal, OSNotification*, OneSignalPush.MiniJSON.Json):
// StartInit(...)...EndInit() keeps the handlers; the device delivers a notification with DeliverNotification(text)
// and opens the last one with OpenNotification(). Json.Serialize hands on to System.Text.Json.
using System;
using System.Collections.Generic;

public class OSNotificationPayload
{
    public string body;
    public Dictionary<string, object> additionalData;
}

public class OSNotification
{
    public enum DisplayType { Notification, InAppAlert, None }
    public DisplayType displayType;
    public OSNotificationPayload payload;
}

public class OSNotificationOpenedResult { }

public class OneSignal
{
    public enum OSInFocusDisplayOption { None, InAppAlert }
    public delegate void NotificationReceived(OSNotification notification);
    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public class UnityBuilder
    {
        internal string appId;
        internal NotificationReceived received;
        internal NotificationOpened opened;
        internal OSInFocusDisplayOption inFocus = OSInFocusDisplayOption.InAppAlert;

        public UnityBuilder HandleNotificationReceived(NotificationReceived handler) { received = handler; return this; }
        public UnityBuilder HandleNotificationOpened(NotificationOpened handler) { opened = handler; return this; }
        public UnityBuilder InFocusDisplaying(OSInFocusDisplayOption display) { inFocus = display; return this; }

        public void EndInit()
        {
            started = this;
            Console.WriteLine("PUSH init app " + appId + " (display in focus: " + inFocus + ")");
        }
    }

    static UnityBuilder started;
    static OSNotification last;

    public static UnityBuilder StartInit(string appId, string googleProjectNumber)
    {
        return new UnityBuilder { appId = appId };
    }

    // Device feed: a push arrives while the app runs.
    public static void DeliverNotification(string text)
    {
        OSNotification n = new OSNotification
        {
            payload = new OSNotificationPayload { body = text },
            displayType = started == null ? OSNotification.DisplayType.Notification : (OSNotification.DisplayType)Enum.Parse(typeof(OSNotification.DisplayType), started.inFocus.ToString()),
        };
        last = n;
        Console.WriteLine("PUSH received: " + text);
        if (started == null) Console.WriteLine("PUSH not initialised: no handler");
        else if (started.received != null) started.received(n);
    }

    // Device feed: the user taps the last delivered notification.
    public static void OpenNotification()
    {
        if (last == null) { Console.WriteLine("PUSH open: no notification"); return; }
        Console.WriteLine("PUSH opened: " + last.payload.body);
        if (started != null && started.opened != null) started.opened(new OSNotificationOpenedResult());
    }
}

namespace OneSignalPush.MiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj) { return System.Text.Json.JsonSerializer.Serialize(obj); }
    }
}
