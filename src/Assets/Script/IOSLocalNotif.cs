/*
 * Schedules seven iOS local reminders at 1, 3, 7, 14, 21, 28 and 35 days from now, using
 * translated texts with the app name put in place of "%1s". Awake builds the texts; Start and
 * every pause cancel all pending local notifications and schedule the set again, so the day counts
 * restart from the latest pause.
 */
using UnityEngine;

public class IOSLocalNotif : MonoBehaviour
{
    string[] contents;

    string app_name;
    /// <summary>
    /// Matched by index with contents; both arrays must keep the same length.
    /// </summary>
    int[] days = new int[] { 1, 3, 7, 14, 21, 28, 35};

    void Awake()
    {
        app_name = TextManager.translate["app_name"];
        contents = new string[days.Length];
        // Texts 3, 4 and 2 are reused for the last three reminders.
        contents[0] = TextManager.translate["res_notif_1"].Replace("%1s", app_name);
        contents[1] = TextManager.translate["res_notif_2"].Replace("%1s", app_name);
        contents[2] = TextManager.translate["res_notif_3"].Replace("%1s", app_name);
        contents[3] = TextManager.translate["res_notif_4"].Replace("%1s", app_name);
        contents[4] = TextManager.translate["res_notif_3"].Replace("%1s", app_name);
        contents[5] = TextManager.translate["res_notif_4"].Replace("%1s", app_name);
        contents[6] = TextManager.translate["res_notif_2"].Replace("%1s", app_name);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            createNotifs();
        }
    }

    void Start()
    {
        createNotifs();
    }

    public void createNotifs()
    {
        UnityEngine.iOS.NotificationServices.CancelAllLocalNotifications();
        for (int i = 0; i < days.Length; i++)
        {
            UnityEngine.iOS.LocalNotification notif = new UnityEngine.iOS.LocalNotification();
            notif.fireDate = System.DateTime.Now.AddDays(days[i]);
            notif.alertBody = contents[i];
            UnityEngine.iOS.NotificationServices.ScheduleLocalNotification(notif);
        }
    }
}
