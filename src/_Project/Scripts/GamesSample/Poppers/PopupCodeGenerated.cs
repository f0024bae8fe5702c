/*
 * Shows a generated code together with its messages and a countdown label. Show clones the prefab
 * through Create, fills the texts, stores the back and close callbacks and hands the popup to the
 * popup manager. The caller starts the SetTime coroutine, which rewrites the time label once a
 * second and invokes its callback when the count reaches zero. The back-button path runs
 * previewCallback first, falls back to closeCallback, and then closes without the stack-removal
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PopupCodeGenerated : Popup
{
    public Text messageLeaveScreen;
    public Text messageCode;
    public Text displayCode;
    public Text messageTime;
    public Text time;
    public Text messageWarning;

    /// <summary>
    /// Last value passed to SetCode. GetCode returns this field rather than reading the label.
    /// </summary>
    private string code;
    protected UnityEngine.Events.UnityAction previewCallback;
    protected UnityEngine.Events.UnityAction closeCallback;

    //******************************************************************************Methods and function for the popup template
    #region  popup template
    //code
    public void SetCode(string code)
    {
        this.code = code;
        displayCode.text = code;
    }

    public string GetCode()
    {
        return code;
    }

    //message leave screen
    public void SetMessageLeaveScreen(string messageLeaveScreen)
    {
        this.messageLeaveScreen.text = messageLeaveScreen;
    }

    //Message Code
    public void SetMessageCode(string messageCode)
    {
        this.messageCode.text = messageCode;
    }

    /// <summary>
    /// Counts down from time seconds and formats each second as minutes plus seconds, with the
    /// abbreviations taken from TextManager.Tr. For 125 it shows 2 m 5 s, then 2 m 4 s, and so on.
    /// Once m is zero the minutes part is dropped, so 59 shows only 59 s. The loop stops only at
    /// exactly zero, so time must be zero or positive. While the label is inactive its text is not
    /// written, but counting continues.
    /// </summary>
    public IEnumerator SetTime(int time, UnityEngine.Events.UnityAction endTimerActionCallBack)
    {
        string displaytime = string.Empty;
        while (time != 0)
        {
            displaytime = string.Empty;
            int m = time / 60;
            int s = time - (m * 60);

            if (m != 0)
                displaytime += m.ToString() + TextManager.Tr("_ABREVIATION_NB_MINUTES", " m");

            displaytime += s.ToString() + TextManager.Tr("_ABREVIATION_NB_SECONDES", " s");

            if (this.time.isActiveAndEnabled)
                this.time.text = displaytime;

            time -= 1;

            yield return new WaitForSeconds(1);
        }

        // Reached after the last one-second wait. With time 3 the label shows 3, 2 and 1 s, and
        // the callback fires about three seconds after the start. With time 0 it fires at once.
        endTimerActionCallBack.Invoke();

        yield return null;
    }

    public void SetMessageTime(string messageTime)
    {
        this.messageTime.text = messageTime;
    }

    public void SetMessageWarning(string messageWarning)
    {
        this.messageWarning.text = messageWarning;
    }
    #endregion

    //close popup return to previous popup
    public override void CloseWithBackButton()
    {
        // Back goes to previewCallback when one was given, otherwise to closeCallback.
        // Close(false, false) then destroys the popup without running the stored close callback
        // and passes false for the stack-removal callback.
        if (previewCallback != null)
            previewCallback();
        else if (closeCallback != null)
            closeCallback();
        Close(false, false);
    }
    #region  popup Template Behaviour
    public static PopupCodeGenerated Create()
    {
        // Needs a ConnectionPopupTemplateBehaviour that has already run Awake in the scene,
        // because the prefab comes from its template.
        PopupCodeGenerated popup = Instantiate(ConnectionPopupTemplateBehaviour.instance.defaultTemplate.defaultPopupCodeGenerated);
        popup.name = "Popup Code Generated";
        return popup;
    }

    public static PopupCodeGenerated Show(string title, string messageLeaveScreen, string messageCode, string displayCode, string messageTime, string time, string messageWarning, UnityEngine.Events.UnityAction previewButton = null, UnityEngine.Events.UnityAction closeCallback = null, bool force = false)
    {
        PopupCodeGenerated result = PopupCodeGenerated.Create();
        Show(result, title, messageLeaveScreen, messageCode, displayCode, messageTime, time, messageWarning, previewButton, closeCallback, force);
        return result;
    }

    private static void Show(PopupCodeGenerated popup, string title, string messageLeaveScreen, string messageCode, string displayCode, string messageTime, string time, string messageWarning, UnityEngine.Events.UnityAction previewButton = null, UnityEngine.Events.UnityAction closeCallback = null, bool force = false)
    {
        popup.SetTitle(title);
        popup.SetMessageLeaveScreen(messageLeaveScreen);
        popup.SetMessageCode(messageCode);
        // The displayed code also becomes the value that GetCode returns.
        popup.SetCode(displayCode);
        popup.SetMessageTime(messageTime);
        popup.SetMessageWarning(messageWarning);
        popup.previewCallback = previewButton;
        popup.closeCallback = closeCallback;
        // With no back callback the back button is hidden. Otherwise it gets the callback followed
        // by Close.
        if (previewButton != null)
        {
            popup.SetPreviewButton(previewButton);
        }
        else
        {
            popup.backButton.gameObject.SetActive(false);
        }
        popup.SetCloseCallback(closeCallback);
        popup.SetForced(force);
        popup.SetPreviewButton(previewButton);
        popup.Show();
    }
    #endregion

    /// <summary>
    /// Stops the countdown coroutine by name, then destroys the popup without calling the stored
    /// close callback.
    /// </summary>
    public void Close()
    {
        StopCoroutine("SetTime");
        Close(false);
    }

    /// <summary>
    /// After the base wiring (listeners cleared, the callback, then the base Close), this adds this
    /// class's Close as well. A click therefore runs the callback, the base Close and then this
    /// Close.
    /// </summary>
    public void SetCloseCallback(UnityEngine.Events.UnityAction closeCallback)
    {
        base.SetCloseCallback(closeCallback);
        closeButton.onClick.AddListener(Close);
    }
}
