/*
 * Counts a float number of seconds down each frame unless paused. It shows the remaining time in a
 * Text, either as whole seconds or as m:ss, and can also show a separate countdown label near the
 * end. When the count first reaches zero it is clamped and CompleteTimerEvent fires with the
 * starting value captured in Start. Subscribe and Unsubscribe only add and remove handlers on that
 * event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Timer : MonoBehaviour {

    public delegate void CompleteTimerEventHandler(float initialValue);
    public event CompleteTimerEventHandler CompleteTimerEvent;

    public float Seconds;
    public bool Pause;

    [SerializeField]
    private bool OnlySeconds;

    public Text Display;

    [Header("CountDown - Can be null")]
    public GameObject CountDownContainer;
    public Text CountDownText;
    public float showCountDownThreshold = 3f;

    public float InitialValue { get; private set; }

    #region REGISTER

    List<CompleteTimerEventHandler> Listeners;

    #endregion REGISTER

    void Start ()
    {
        // Captured once, so listeners get the duration the timer started with even though Seconds
        // is consumed down to zero.
        InitialValue = Seconds;
        RefreshDisplay();
    }

    // Update is called once per frame
    void Update ()
    {
        if (Pause) return;

        // Once Seconds is 0 this branch is skipped, so the event fires only once and the display
        // stops updating until Seconds is set above zero again.
        if (Seconds > 0)
        {
            Seconds -= Time.deltaTime;

            if (Seconds <= 0)
            {
                // Clamps the overshoot of the last frame so the display and the zero check see
                // exactly 0 rather than a small negative value.
                Seconds = 0;
                CompleteTimerEvent?.Invoke(InitialValue);
            }

            RefreshDisplay();
        }
    }

    #region DISPLAY

    void RefreshDisplay()
    {
        if (OnlySeconds)
        {
            Display.text = Mathf.CeilToInt(Seconds).ToString();
        }
        else
        {
            // Rounds up, so 75.2 seconds gives 76, shown as "1:16", and the last fractional second
            // still reads "0:01".
            int totalSeconds = Mathf.CeilToInt(Seconds);

            Display.text = (totalSeconds / 60).ToString() + ":" + (totalSeconds % 60).ToString().PadLeft(2, '0');
        }

        if (CountDownContainer != null && CountDownText != null)
        {
            // The label appears once the time drops to the threshold; with the default of 3, a
            // value of 2.4 shows "3".
            if (Seconds <= showCountDownThreshold)
            {
                CountDownContainer.gameObject.SetActive(true);
                CountDownText.text = Mathf.CeilToInt(Seconds).ToString();
            }
            else if (CountDownContainer.gameObject.activeSelf)
            {
                CountDownContainer.gameObject.SetActive(false);
            }
        }
    }

    #endregion DISPLAY

    #region REGISTER

    #region EVENT SUBSCRIPTION

    public void Subscribe (CompleteTimerEventHandler pListener)
    {
        CompleteTimerEvent += pListener;
    }

    public void Unsubscribe (CompleteTimerEventHandler pListener)
    {
        CompleteTimerEvent -= pListener;
    }

    #endregion EVENT SUBSCRIPTION

    #endregion REGISTER
}
