using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FGTimer : MonoBehaviour
{
	/// <summary>
	/// Message name broadcast through Messenger each time the timer ends (see TimeReached).
	/// </summary>
	public static string ON_TIMER_END = "ON_TIMER_END";

	//	Used to know if the timer goes down to 0 or if the timer is counting up
	public enum TimerMode { Counter, Countdown }

	//	Text related
	[Header("Display")]
	public Text				globalText;
	private string			textNbDayRemaining;
	private string			textNbDay;
	private string			textNbHourRemaining;
	private string			textNbHour;
	private string			textNbMinuteRemaining;
	private string			textNbMinute;
	private string			textNbSecondRemaining;
	private string			textNbSecond;

	//	Timer related

	[Header("Time max")]
	public int				maxTime;
	private float			timer;												//	when count down : it is the amount of time the timer starts with / when counter : it is the time already counted
	private double 			timeReference;										//	This timestamp value will be used to compare and calculate the remaining time
	/// <summary>
	/// Starts stopped: Update does nothing until InitTimer, ResetTime or ResetCounter clears this
	/// flag.
	/// </summary>
	private bool			endTimer = true;

	//	Color related
	private bool			greyMode;
	public Color			standardColor = Color.green;
	public Color middleStateColor = Color.yellow;
	public Color lastStateColor = Color.red;
	private int redTime;
	private int orangeTime;

	public UnityEvent onTimerReached;
	public TimerMode mode = TimerMode.Countdown;

	void Awake ()
	{
		if (mode == TimerMode.Countdown)
		{
			timer = this.maxTime;
		}
		else
		{
			timer = 0;
		}
	}

	void Start()
	{
		if (onTimerReached == null)
		{
			onTimerReached = new UnityEvent();
		}
		// Added on top of any listeners set in the inspector, so every end also broadcasts
		// ON_TIMER_END.
		onTimerReached.AddListener(TimeReached);
	}

	//	when the timer reaches the timer max time -> call end timer method
	void Update ()
	{
		// A zero reference means no start stamp was taken yet. Once the end event has fired,
		// endTimer stays set, so it fires only once per run.
		if (timeReference == 0 || endTimer) return;
		// Elapsed time is worked out again from the start stamp every frame, and timer is never
		// decremented. The display math treats the value as seconds.
		var timePassed = (float)(TimeUtils.GetTimeStamp() - timeReference);

		if (mode == TimerMode.Countdown)
		{
			var timeCounter = timer - timePassed;

			if (timeCounter <= 0)
			{
				// Clears the text before listeners run, so a listener that writes to globalText
				// keeps its text.
				SetText(string.Empty, false);
				endTimer = true;
				if (onTimerReached != null)
					onTimerReached.Invoke();
			}
			else
			{
				UpdateTimeDisplay(timeCounter);
				ShowHideDisplay(timeCounter);
				ChangeColor(timeCounter);
			}
		}
		else if (mode == TimerMode.Counter)
		{
			// A maxTime of 0 or less makes the counter run without end.
			if (this.maxTime > 0 && this.timer + timePassed >= this.maxTime)
			{
				endTimer = true;
				if (onTimerReached != null)
					onTimerReached.Invoke();
			}
			else
			{
				UpdateTimeDisplay(timer + timePassed);
				ShowHideDisplay(timer + timePassed);
			}
		}
	}

	public void ResetTime ()
	{
		endTimer = false;
		this.timeReference = TimeUtils.GetTimeStamp();

		if (this.mode == TimerMode.Countdown)
		{
			this.timer = this.maxTime;
		}
		else
		{
			this.timer = 0;
		}
	}

	/// <summary>
	/// Counts from 0 whatever the mode. In Countdown this ends the timer on the next frame.
	/// </summary>
	public void ResetCounter()
	{
		endTimer = false;
		this.timeReference = TimeUtils.GetTimeStamp();
		this.timer = 0;
	}

	//	update the time to display in game
	public void UpdateTimeDisplay (float timer)
	{
		// Example: 3725.4 gives 0 days, 1 hour, 2 minutes and a 5.4 remainder, which rounds up to
		// 6 seconds.
		float t = timer;
		var nbDay = (int)timer / (24 * 60 * 60);
		timer -= nbDay * 24 * 60 * 60;
		var nbHour = (int)timer / 3600;
		timer -= nbHour * 60 * 60;
		var nbMinute = (int)timer / 60;
		timer -= nbMinute * 60;
		var nbSecond = Mathf.CeilToInt(timer);

		textNbDayRemaining = nbDay.ToString();
		textNbHourRemaining = nbHour.ToString();
		textNbMinuteRemaining = nbMinute.ToString();
		// Rounding up a 59.x remainder gives 60. It is hidden when minutes are shown, so no "60s"
		// appears next to them.
		textNbSecondRemaining = (nbSecond == 0 || (nbSecond == 60 && t > 60)) ? string.Empty : nbSecond.ToString();
	}

	//	display only the parameter of the timer with a value
	// ie: the day is shown only if it is not 0
	public void ShowHideDisplay (float timer)
	{
		// Only blanks fields that UpdateTimeDisplay filled, so it must run after it. Example:
		// 90061 shows "1d1h", because minutes are hidden beyond a day and seconds beyond an hour.
		if (timer < (24 * 60 * 60))
			textNbDayRemaining = string.Empty;
		if (timer < (60 * 60) || timer % (24 * 60 * 60) < (60 * 60))
			textNbHourRemaining = string.Empty;
		if (timer < (60) || timer > 24 * 60 * 60 || timer % 3600 < 60)
			textNbMinuteRemaining = string.Empty;
		if (timer > (60 * 60))
			textNbSecondRemaining = string.Empty;

		// Replaces the whole text with the day count or with nothing. The calls below append to
		// it, so the text is rebuilt on every call.
		SetText(textNbDayRemaining, false);

		if (textNbDayRemaining.Length > 0)
			SetText(textNbDay, true);
		if (textNbHourRemaining.Length > 0)
			SetText(textNbHourRemaining + textNbHour, true);
		if (textNbMinuteRemaining.Length > 0)
			SetText(textNbMinuteRemaining + textNbMinute, true);
		if (textNbSecondRemaining.Length > 0)
			SetText(textNbSecondRemaining + textNbSecond, true);
	}

	public void SetGreyMode(bool value)
	{
		this.greyMode = value;
		// Applied at once, even when value is false. Only ChangeColor, which runs only in
		// Countdown, restores the other colours.
		this.SetTextColor(middleStateColor);
	}

	//	Change the color of the text in order to fit with the remaining time
	public void ChangeColor (float timer)
	{
		if (this.greyMode)
		{
			this.SetTextColor(middleStateColor);
		}
		else
		{
			this.SetTextColor(standardColor);

			// The thresholds come from InitTimer. A maxTime below 3 makes redTime 0, which keeps
			// the standard colour. Example: with maxTime 90, 30 or less is red, 31 to 60 is the
			// middle colour and the rest is standard.
			if (redTime != 0 && orangeTime != 0)
			{
				if ((int)timer <= redTime)
				{
					this.SetTextColor(lastStateColor);
				}

				if ((int)timer <= orangeTime && (int)timer > redTime)
				{
					this.SetTextColor(middleStateColor);
				}
			}
		}
	}

	public void SetTimerMode (TimerMode timerMode)
	{
		this.mode = timerMode;
	}

	public int GetMaxTime ()
	{
		return this.maxTime;
	}

	public void SetMaxTime (int s)
	{
		this.maxTime = s;
	}

	//	define the text display for each parameter of the timer
	public void InitText ()
	{
		this.textNbDay = "d";
		this.textNbHour = "h";
		this.textNbMinute = "m";
		this.textNbSecond = "s";
	}

	public void InitTimer (float timer, int maxTime = 0)
	{
		// Example: a timer of 125.5 with max 100 raises the max to 126, which gives red at 42 and
		// orange at 84.
		if (maxTime != 0 && timer > maxTime)
			maxTime = Mathf.CeilToInt(timer);
		this.InitText();
		this.timeReference = TimeUtils.GetTimeStamp();
		this.timer = timer;
		this.maxTime = maxTime;
		this.redTime = maxTime / 3;
		// Integer division comes first: 5 / 3 * 2 is 2.
		this.orangeTime = maxTime / 3 * 2;
		this.endTimer = false;
	}

	public float GetTimer()
	{
		// Stop does not freeze this value: it keeps following the clock from timeReference.
		var timePassed = (float)(TimeUtils.GetTimeStamp() - timeReference);
		return mode == TimerMode.Counter ? this.timer + timePassed : this.timer - timePassed;
	}

	public void SetTimer (float timer)
	{
		// timeReference is left as it is, so the time elapsed since the last start is still added
		// or subtracted.
		this.timer = timer;
	}

	//	stop the timer
	public void Stop ()
	{
		this.endTimer = true;
	}

	public void TimeReached ()
	{
		Messenger.Broadcast(ON_TIMER_END);
	}

	public void SetStandardColor (float r, float g, float b)
	{
		standardColor = new Color(r, g, b);
	}

	public void SetMiddleStateColor(float r, float g, float b)
	{
		middleStateColor = new Color(r, g, b);
	}

	public void SetLastStateColor (float r, float g, float b)
	{
		lastStateColor = new Color(r, g, b);
	}

	//	function called in ShowHideDisplay to change the value of the string
	//		that will be displayed in game
	private void SetText (string text, bool append = true)
	{
		if (globalText != null)
		{
			if (!append)
				globalText.text = text;
			else
				globalText.text += text;
		}
	}

	//	function called in ChangeColor to change the color of the text in game
	private void SetTextColor (Color color)
	{
		if (globalText != null)
		{
			globalText.color = color;
		}
	}
}
