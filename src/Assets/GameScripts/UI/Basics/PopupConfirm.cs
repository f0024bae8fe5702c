/*
 * A two-button question popup. The positive button runs its callback and then closes; the negative
 * choice is either its own button or the popup's close button. Both static Show overloads
 * instantiate a popup, from the default template or a given prefab, and pass it to ShowPopup.
 * ShowPopup sets texts and callbacks, picks the negative-button layout, applies force, hides the
 * back button and shows the popup. Awake registers Close on both buttons and calls
 * SetClosableByClient(false).
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PopupConfirm : Popup
{
	public Text messageText;
	public Text positiveTitleButtonText;
	public Text negativeTitleButtonText;
	public Button positiveButton;
	public Button negativeButton;
	private UnityAction positiveCallback;
	private UnityAction negativeCallback;

	protected override void Awake ( )
	{
		base.Awake();
		positiveButton.onClick.AddListener(Close);
		negativeButton.onClick.AddListener(Close);
		SetClosableByClient(false);
	}

	public string GetMessage()
	{
		return messageText.text;
	}

	public void SetMessage( string message )
	{
		// An empty message hides the text object. A null message throws, since Equals is called on
		// it.
		if (message.Equals(string.Empty))
		{
			messageText.gameObject.SetActive(false);
		}
		else
		{
			messageText.gameObject.SetActive(true);
		}
		messageText.text = message;
	}

	public string GetPositiveText()
	{
		return positiveTitleButtonText.text;
	}

	public string GetNegativeText()
	{
		return negativeTitleButtonText.text;
	}

	public void SetPositiveText( string positiveText )
	{
		positiveTitleButtonText.text = positiveText;
	}

	public void SetNegativeText( string negativeText )
	{
		negativeTitleButtonText.text = negativeText;
	}

    public void SetPositiveCallback( UnityAction positiveCallback )
	{
		// Clearing listeners drops the Close added in Awake and any earlier callback. Close is
		// re-added last so the callback runs before the popup closes.
		positiveButton.onClick.RemoveAllListeners();
		this.positiveCallback = positiveCallback;
		if (positiveButton != null && positiveCallback != null)
		{
			positiveButton.onClick.AddListener(positiveCallback);
		}
		positiveButton.onClick.AddListener(Close);
	}

    public void SetNegativeCallback( UnityAction negativeCallback )
	{
		negativeButton.onClick.RemoveAllListeners();
		// The stored value is what CloseWithBackButton runs.
		this.negativeCallback = negativeCallback;
		if (negativeButton != null && negativeCallback != null)
		{
			negativeButton.onClick.AddListener(negativeCallback);
		}
		negativeButton.onClick.AddListener(Close);
	}

	public override void CloseWithBackButton()
	{
		// negativeCallback is stored only by SetNegativeCallback. With the negative button shown
		// as cancel it stays null, so the back button only closes.
		if (negativeCallback != null)
			negativeCallback();
        Close(false, false);
	}

	public static PopupConfirm Create()
	{
		PopupConfirm popup = Instantiate(BasicPopupTemplateBehaviour.instance.defaultTemplate.defaultPopupConfirm);
		popup.name = "Popup Positive Negative";
		return popup;
	}

	public static PopupConfirm Show(
		string title,
		string message,
		string positiveText,
		string negativeText,
        UnityAction positiveCallback,
        UnityAction negativeCallback,
		bool showNegativeBtnAsCancelBtn,
        bool force = false,
		UnityAction closeCallback = null)
	{
		PopupConfirm popup = Create();
		ShowPopup(popup, title, message, positiveText, negativeText, positiveCallback, negativeCallback, showNegativeBtnAsCancelBtn, force, closeCallback);
		return popup;
	}

	public static PopupConfirm Show(
		PopupConfirm prefabTemplate,
		string title,
		string message,
		string positiveText,
		string negativeText,
        UnityAction positiveCallback,
        UnityAction negativeCallback,
		bool showNegativeBtnAsCancelBtn,
        bool force = false,
		UnityAction closeCallback = null)
	{
		PopupConfirm popup = Instantiate(prefabTemplate);
		ShowPopup(popup, title, message, positiveText, negativeText, positiveCallback, negativeCallback, showNegativeBtnAsCancelBtn, force, closeCallback);
		return popup;
	}

	static void ShowPopup(
		PopupConfirm popup, 
		string title,
		string message,
		string positiveText,
		string negativeText,
        UnityAction positiveCallback,
        UnityAction negativeCallback,
		bool showNegativeBtnAsCancelBtn,
		bool force,
		UnityAction closeCallback)
	{
		popup.SetTitle(title);
		popup.SetMessage(message);
		popup.SetPositiveText(positiveText);
		popup.SetNegativeText(negativeText);
		popup.SetPositiveCallback(positiveCallback);
		// A null closeCallback leaves the close callback untouched here.
		if (closeCallback != null)
		{
			popup.SetCloseCallback(closeCallback);
		}

		// With showNegativeBtnAsCancelBtn, the close button replaces the negative button.
		// SetCloseCallback is then called again with negativeCallback, after any closeCallback set
		// above.
		if (showNegativeBtnAsCancelBtn)
		{
			popup.negativeButton.gameObject.SetActive(false);
			popup.closeButton.gameObject.SetActive(true);
			popup.SetCloseCallback(negativeCallback);
		}
		else
		{
			popup.negativeButton.gameObject.SetActive(true);
			popup.closeButton.gameObject.SetActive(false);
			popup.SetNegativeCallback(negativeCallback);
		}

		popup.SetForced(force);
		// The back button may be absent from the prefab, hence the null check.
		if (popup.backButton != null)
			popup.backButton.gameObject.SetActive(false);
		popup.Show();
	}
}
