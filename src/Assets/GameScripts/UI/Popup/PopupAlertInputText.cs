/*
 * An alert with a text input. The private Show sets title, message and the optional default text,
 * and makes the field submit on Enter instead of adding lines. The confirm button runs its
 * callback and then closes. Callers can then gate the confirm button on the input, by exact length
 * or by exact text, through ButtonChangeColorOnInputSize or ButtonChangeColorOnInputString. The
 * check runs once immediately and again on every edit: a match turns the button green and enabled,
 * otherwise it is gray and disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PopupAlertInputText : Popup
{
	public Text messageText;
	public Text confirmTitleButtonText;
	public Button confirmButton;
	public InputField inputField;
	private UnityAction confirmCallback;

	protected override void Awake ( )
	{
		base.Awake();
		confirmButton.onClick.AddListener(Close);
	}

	public string GetMessage()
	{
		return messageText.text;
	}

	public void SetMessage( string message )
	{
		messageText.text = message;
	}

	public void SetDefaultInput(string message)
	{
		inputField.text = message;
	}

	public void SetMessage( string message, Color color)
	{
		messageText.text = message;
		messageText.color = color;
	}

	public string GetConfirmText()
	{
		return confirmTitleButtonText.text;
	}

	public void SetConfirmText( string title )
	{
		confirmTitleButtonText.text = title;
	}

    public void SetConfirmCallback( UnityAction confirmCallback )
	{
		// Clearing listeners removes Close from Awake. Close is re-added after the callback so the
		// callback runs before closing.
		confirmButton.onClick.RemoveAllListeners();
		this.confirmCallback = confirmCallback;
		if (confirmCallback != null)
		{
			confirmButton.onClick.AddListener(confirmCallback);
		}
		confirmButton.onClick.AddListener(Close);
	}

	/// <summary>
	/// Used for bank card number for example, to select if the client can typed the good size to confirm the number
	/// </summary>
	/// <param name="nbLettersGroup">the group of letter to calcul anyway</param>
	/// <param name="size">The size of text to type</param>
	public void ButtonChangeColorOnInputSize(int nbLettersGroup, int size)
	{
		// The character limit stops input longer than size, so a match comes exactly when the
		// field is full. For example, size 16 with 15 characters typed leaves the button gray and
		// disabled.
		inputField.characterLimit = size;
		ChangeStateButton(size);
		// The listener is not removed here, so each call adds one more check on every edit.
		inputField.onValueChanged.AddListener(delegate
		{
			ChangeStateButton(size);
		});
	}

	/// <summary>
	/// Used for bank card number for example, to select if the client can typed the good size to confirm the number
	/// </summary>
	/// <param name="inputAttempt">The string number to attain</param>
	public void ButtonChangeColorOnInputString(string inputAttempt)
	{
		// Evaluated once right away, so a default text that already matches turns the button
		// green.
		ChangeStateButton(inputAttempt);
		inputField.onValueChanged.AddListener(delegate
		{
			ChangeStateButton(inputAttempt);
		});
	}

	public void ChangeStateButton(string inputAttempt)
	{
		// string.Equals is an ordinal, case-sensitive comparison: when expecting abc, typing ABC
		// stays gray.
		if (inputField.text.Equals(inputAttempt))
		{
			// Only the matching branch touches backgroundCanClose, setting it false; the other
			// branch leaves it as it was.
			confirmButton.enabled = true;
			backgroundCanClose = false;
			ColorBlock colors = confirmButton.colors;
			colors.normalColor = Color.green;
			colors.pressedColor = Color.green;
			colors.highlightedColor = Color.green;
			confirmButton.colors = colors;
		}
		else
		{
			// The Button component itself is disabled, not only recolored, so clicks do not reach
			// it.
			confirmButton.enabled = false;
			ColorBlock colors = confirmButton.colors;
			colors.normalColor = Color.gray;
			colors.pressedColor = Color.gray;
			colors.highlightedColor = Color.gray;
			confirmButton.colors = colors;
		}
	}

	public void ChangeStateButton(int size)
	{
		// Compares length only, so any characters count: size 4 matches abcd as well as 1234.
		if (inputField.text.Length == size)
		{
			confirmButton.enabled = true;
			backgroundCanClose = false;
			ColorBlock colors = confirmButton.colors;
			colors.normalColor = Color.green;
			colors.pressedColor = Color.green;
			colors.highlightedColor = Color.green;
			confirmButton.colors = colors;
		}
		else
		{
			confirmButton.enabled = false;
			ColorBlock colors = confirmButton.colors;
			colors.normalColor = Color.gray;
			colors.pressedColor = Color.gray;
			colors.highlightedColor = Color.gray;
			confirmButton.colors = colors;
		}
	}

	public static PopupAlertInputText Create()
	{
		PopupAlertInputText popup = Instantiate(BasicPopupTemplateBehaviour.instance.defaultTemplate.defaultAlertInputText);
		popup.name = "Popup Confirm";
		return popup;
	}

	public static PopupAlertInputText Show(
		string title,
		string message,
        UnityAction confirmCallback = null,
        UnityAction closeCallback = null,
        bool force = false,
		string defaulTxt = "")
	{
		PopupAlertInputText popup = Create();
		Show(popup, title, message, confirmCallback, closeCallback, force, defaulTxt);
		return popup;
	}

	public static PopupAlertInputText Show(
		string title,
		string message,
        UnityAction confirmCallback, 
        UnityAction closeCallback,
		PopupAlertInputText prefabTemplate,
        bool force = false,
		string defaulTxt = "")
	{
		PopupAlertInputText popup = Instantiate(prefabTemplate);
		Show(popup, title, message, confirmCallback, closeCallback, force, defaulTxt);
		return popup;
	}

	static void Show(
		PopupAlertInputText popup, 
		string title,
		string message,
        UnityAction confirmCallback,
        UnityAction closeCallback,
        bool force, 
		string defaulTxt)
	{
		// Set on every Show, overriding the prefab's line type.
		popup.inputField.lineType = InputField.LineType.MultiLineSubmit;
		popup.SetTitle(title);
		popup.SetMessage(message);
        popup.SetCloseCallback(closeCallback);
        popup.SetConfirmCallback(confirmCallback);
		popup.SetForced(force);
		// The default text is written last. Gating set up afterwards evaluates it at once.
		popup.SetDefaultInput(defaulTxt);
		popup.Show();
	}
}
