/*
 * Publishes its template asset through a static instance set in Awake. The instance is null until
 * one of these wakes, and the latest one to wake replaces it.
 */
using UnityEngine;

public class ConnectionPopupTemplateBehaviour : MonoBehaviour
{
    public ConnectionPopupTemplate defaultTemplate;

    private static ConnectionPopupTemplateBehaviour _instance;
    private void Awake()
    {
        _instance = this;
    }

    public static ConnectionPopupTemplateBehaviour instance
    {
        get
        {
            return _instance;
        }
    }
}
