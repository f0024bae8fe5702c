/*
 * Copies every Unity log message into a UI Text, wrapping each in a colour tag by type: red for
 * errors and exceptions, yellow for warnings, white otherwise. Stack traces are dropped; the
 * handler is removed on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoggerWindow : MonoBehaviour
{
    public Text logText;

    void Start()
    {
        logText.text = string.Empty;
        Application.logMessageReceived += OnLogReceived;
    }

    void OnDestroy()
    {
        Application.logMessageReceived -= OnLogReceived;
    }

    void OnLogReceived(string log, string stackTrace, LogType logType)
    {
        string colorTag = "white";
        switch (logType)
        {
            case LogType.Error: colorTag = "red"; break;
            case LogType.Exception: colorTag = "red"; break;
            case LogType.Warning: colorTag = "yellow"; break;
        }
        logText.text += "<color="+colorTag+">";
        logText.text += log;
        logText.text += "</color>\n";
    }

}
