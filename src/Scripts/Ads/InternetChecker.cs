using System.Collections;
using UnityEngine;

/**
 * Pings the game's server regularly and tells whether the internet can be reached.
 */
public class InternetChecker : MonoBehaviour
{
    public static InternetChecker instance { get; private set; }
    public static bool HasInternetAccess { get; private set; }

    public float timeToWaitBetweenPings = 5f;

    private string LogHeader { get { return "[<color=#cc00ff>" + GetType().Name + "</color>] "; } }

    void Awake()
    {
        // The last InternetChecker to wake replaces the static reference.
        instance = this;
        HasInternetAccess = false;
    }

    /// <summary>
    /// As a coroutine this loops for the object's whole lifetime. The wait is in real time, so
    /// Time.timeScale does not slow the pings.
    /// </summary>
    IEnumerator Start()
    {
        while (true)
        {
            WWW www = new WWW(GameLogicManager.Instance.config.url_root);
            yield return www;

            bool access = string.IsNullOrEmpty(www.error);
            // Logs only when the state changes, not on every ping.
            if (access != HasInternetAccess)
            {
                Debug.Log(LogHeader + (access ? "Internet access retrieved" : "No internet access: " + www.error));
            }
            HasInternetAccess = access;
            www.Dispose();

            yield return new WaitForSecondsRealtime(timeToWaitBetweenPings);
        }
    }
}
