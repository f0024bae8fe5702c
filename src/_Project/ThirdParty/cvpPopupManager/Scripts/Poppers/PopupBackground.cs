/*
 * Each pointer press on a popup background notifies PopupManager, then broadcasts
 * ON_POPUP_POINTER_DOWN with the event data through Messenger.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PopupBackground : MonoBehaviour, IPointerDownHandler
{
    public static string ON_POPUP_POINTER_DOWN = "ON_POPUP_POINTER_DOWN";

    public void OnPointerDown(PointerEventData eventData)
    {
        PopupManager.OnBackgroundClick();
        Messenger.Broadcast(ON_POPUP_POINTER_DOWN, eventData);
    }
}
