/*
 * Countdown timer that Update lowers by each frame's dt until it reaches zero; the owner polls
 * IsTimerDone and calls CallCallback itself, which passes the stored cookie.
 */
using System;

public class TimerObject
{
    #region Member Variables

    private float timer;

    #endregion

    #region Properties

    public float Duration { get; private set; }
    public object Cookie { get; private set; }
    public Action<object> Callback { get; private set; }
    /// <summary>
    /// Done once timer is zero or below, so a zero or negative duration is done at once; e.g.
    /// duration 1 with dt 0.4 reads 0.6, 0.2, then -0.2 and is done.
    /// </summary>
    public bool IsTimerDone { get { return timer <= 0; } }

    #endregion

    #region Public

    public void Initialize(float duration, object cookie, Action<object> callback)
    {
        Duration = duration;
        Cookie = cookie;
        Callback = callback;
        timer = Duration;
    }

    public void Update(float dt)
    {
        if (IsTimerDone)
        {
            return;
        }

        timer -= dt;
    }

    public void CallCallback()
    {
        if (Callback != null)
        {
            Callback(Cookie);
        }
    }
    #endregion
}
