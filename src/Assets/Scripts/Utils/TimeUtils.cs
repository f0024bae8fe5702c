using System;
using UnityEngine;

public static class TimeUtils
{
    private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    private static double startTimeStamp = -1;
    private static float lastRealtime;

    /// <summary>
    /// Unix time in seconds, following the game's real-time clock from the first call on
    /// </summary>
    public static double GetTimeStamp()
    {
        float realtime = Time.realtimeSinceStartup;
        if (startTimeStamp < 0)
        {
            startTimeStamp = (DateTime.UtcNow - UnixEpoch).TotalSeconds - realtime;
        }
        else if (realtime < lastRealtime)
        {
            // The clock restarted (a new run): keep the time stamps going forward
            startTimeStamp += lastRealtime - realtime;
        }
        lastRealtime = realtime;
        return startTimeStamp + realtime;
    }
}
