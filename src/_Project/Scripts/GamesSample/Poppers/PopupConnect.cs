/*
 * Entry popup for connecting, with an optional extra button for game services. Awake subscribes
 * Close to the confirm button. SetConfirmCallback later replaces that wiring so a click runs the
 * caller's callback before closing. The game services button keeps the state it has in the prefab
 * until the caller activates or deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupConnect : PopupAlertInputText
{
    private UnityEngine.Events.UnityAction confirmCallback;
    public Button buttonConnectGameServices;
    public Text textButtonConnectGameServices;

    protected override void Awake()
    {
        base.Awake();
        // Makes confirm close the popup even if no confirm callback is ever set.
        // SetConfirmCallback clears this listener and adds Close again after the callback.
        confirmButton.onClick.AddListener(Close);
    }
    //******************************************************************************Methods and function for the popup template
    public static PopupConnect Create()
    {
        PopupConnect popup = Instantiate(ConnectionPopupTemplateBehaviour.instance.defaultTemplate.defaultPopupConnect);
        popup.name = "Popup PopupPseudoOrConnect";
        return popup;
    }

    public static PopupConnect Show(string title, string message, UnityEngine.Events.UnityAction confirmCallback = null, UnityEngine.Events.UnityAction closeCallback = null, bool force = false)
    {
        PopupConnect result = PopupConnect.Create();
        Show(result, title, message, confirmCallback, closeCallback, force);
        return result;
    }

    private static void Show(PopupConnect popup, string title, string message, UnityEngine.Events.UnityAction confirmCallback, UnityEngine.Events.UnityAction closeCallback, bool force)
    {
        popup.SetTitle(title);
        popup.SetMessage(message);
        // The close callback is wired before the confirm callback. Each setter clears only its own
        // button's listeners.
        popup.SetCloseCallback(closeCallback);
        popup.SetConfirmCallback(confirmCallback);
        popup.SetForced(force);
        popup.Show();
    }


    public void ActivateGameServicesConnect(UnityEngine.Events.UnityAction connectGameServices)
    {
        buttonConnectGameServices.gameObject.SetActive(true);
        // Listeners are added, not replaced, so calling this twice makes one click run the action
        // twice.
        buttonConnectGameServices.onClick.AddListener(connectGameServices);
    }

    public void DesactivateGameServicesConnect()
    {
        buttonConnectGameServices.gameObject.SetActive(false);
    }

    public void SetTextGSButton(string newText)
    {
        textButtonConnectGameServices.text = newText;
    }

    public void SetConfirmCallback(UnityEngine.Events.UnityAction confirmCallback)
    {
        // Clearing first drops the Awake listener. Confirm then ends up with the callback (when it
        // is not null) followed by exactly one Close.
        confirmButton.onClick.RemoveAllListeners();
        this.confirmCallback = confirmCallback;
        if (confirmCallback != null)
            confirmButton.onClick.AddListener(confirmCallback);
        confirmButton.onClick.AddListener(Close);
    }
}
