/*
 * Holds a default soft-purchase popup, reached through a static Instance that the last object to
 * run Awake sets.
 */
using UnityEngine;

public class SplashPopupTemplateBehaviour : MonoBehaviour
{
    public PopupPurchaseSoft defaultPopupPurchaseSoft;

    private static SplashPopupTemplateBehaviour _instance;
    private void Awake()
    {
        _instance = this;
    }

    public static SplashPopupTemplateBehaviour Instance
    {
        get
        {
            return _instance;
        }
    }
}
