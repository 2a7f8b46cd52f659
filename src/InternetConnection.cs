/*
 * Tracks a shared online flag by pinging a fixed address. Start pings once, and Update pings again
 * each time the static timer reaches m_CheckInterval. A ping that does not finish within
 * m_PingTimeOut, or that finishes with a negative time, counts as offline. SetHasInternet fires
 * the lost or gained event only when the flag actually changes. BlockInternet forces the flag
 * offline and holds off any gain until UnblockInternet is called.
 */
using UnityEngine;
using System.Collections;

public class InternetConnection : MonoBehaviour
{
    /// <summary>
    /// Both flags are static, so every instance shares them; starting at true means a first
    /// successful ping raises no gained event.
    /// </summary>
    private static bool m_HasInternet = true;
    private static bool m_IsBlockingInternet = false;

    public float m_CheckInterval = 5.0f;
    public string m_IPCheck = "74.125.237.16";
    public string m_DNSCheck = "www.google.com";
    public float m_PingTimeOut = 2.0f;

    /// <summary>
    /// Static, so with several instances each Update adds to the same timer; CheckInternet sets it
    /// back to zero.
    /// </summary>
    private static float m_CheckTimer;

    public static event System.Action InternetLostDelegate;
    public static event System.Action InternetGainedDelegate;
    public static event System.Action InternetBlockedDelegate;
    public static event System.Action InternetUnblockedDelegate;


    private void Start()
    {
        CheckInternet();
    }

    void Update()
    {
        m_CheckTimer += scrTimeKeeper.Instance.f_realDeltaTime;
        if (m_CheckTimer >= m_CheckInterval)
        {
            CheckInternet();
        }
    }

    public static bool HasInternet()
    {
        return m_HasInternet;
    }

    public static void BlockInternet()
    {
        m_IsBlockingInternet = true;
        SetHasInternet(false);
        InternetBlockedEvent();
    }

    public static void UnblockInternet()
    {
        // The flag is left offline here; only the next successful ping after this call sets it
        // back and fires the gained event.
        m_IsBlockingInternet = false;
        InternetUnblockedEvent();
    }

    private void CheckInternet()
    {
        m_CheckTimer = 0.0f;

        // Pings over several frames; the coroutine sets the flag from the outcome.
        StartCoroutine(PingInternet(m_IPCheck));
    }

    private IEnumerator PingInternet(string a_IP)
    {
        Ping _Ping = new Ping(a_IP);

        // With the defaults (2 s timeout, 5 s interval), a hanging ping gives up well before the
        // next check starts.
        float _Timeout = m_PingTimeOut;
        float _Timer = 0.0f;
        bool _Failed = false;

        while (!_Ping.isDone && !_Failed)
        {
            _Timer += scrTimeKeeper.Instance.f_realDeltaTime;
            if (_Timer >= _Timeout)
            {
                _Failed = true;
            }
            yield return _Ping.isDone;
        }

        // If the outcome was bad, fail.
        if (_Ping.isDone && _Ping.time < 0)
        {
            _Failed = true;
        }

        SetHasInternet(!_Failed);
    }

    private static void SetHasInternet(bool a_HasInternet)
    {
        if (m_HasInternet != a_HasInternet)
        {
            if (a_HasInternet)
            {
                // While blocked, gains are dropped and the flag stays false, but losses below are
                // always applied.
                if (!m_IsBlockingInternet)
                {
                    m_HasInternet = a_HasInternet;
                    InternetGainedEvent();
                }
            }
            else
            {
                m_HasInternet = a_HasInternet;
                InternetLostEvent();
            }
        }
    }


    private static void InternetLostEvent()
    {
        if (InternetLostDelegate != null)
        {
            InternetLostDelegate();
        }
    }

    private static void InternetGainedEvent()
    {
        if (InternetGainedDelegate != null)
        {
            InternetGainedDelegate();
        }
    }

    private static void InternetBlockedEvent()
    {
        if (InternetBlockedDelegate != null)
        {
            InternetBlockedDelegate();
        }
    }


    private static void InternetUnblockedEvent()
    {
        if (InternetUnblockedDelegate != null)
        {
            InternetUnblockedDelegate();
        }
    }
}
