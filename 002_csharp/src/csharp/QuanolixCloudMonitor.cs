/*
 * The timer callbacks run on thread-pool threads, which is why mPaused is volatile;
 * QuanolixCloud.Shutdown calls Stop.
 */
using System;
using System.Threading;

namespace DalviVex
{
// Checks the signed-in user's session with the server at a fixed interval; paused while the app is in background.
public static class QuanolixCloudMonitor
{
    private static Timer mTimer;
    private static volatile bool mPaused;
    private static EventCallback mEventCB;

    ///////////////////////////////////////////////////////////////////////////

    public static void Start(float intervalSecs, EventCallback eventCB)
    {
        // Restarting replaces the old timer instead of running two.
        Stop();
        mEventCB = eventCB;
        // Seconds become milliseconds, so 30.5 gives 30500; the first check comes one interval
        // after Start, not at once.
        int interval = (int)(intervalSecs * 1000.0f);
        mTimer = new Timer((object state) => {
            if (!mPaused && QuanolixCloud.IsAuthenticated())
            {
                QuanolixCloud.GetUserModule().CheckSession(mEventCB);
            }
        }, null, interval, interval);
    }

    public static void Stop()
    {
        if (mTimer != null)
        {
            mTimer.Dispose();
            mTimer = null;
        }
    }

    public static void SetPaused(bool paused)
    {
        mPaused = paused;
    }
}
}
