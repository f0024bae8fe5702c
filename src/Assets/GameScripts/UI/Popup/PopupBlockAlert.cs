/*
 * A message-only popup with no buttons of its own: the back button is ignored, so it stays open
 * until other code closes it. Both Show overloads instantiate it, from the default template or a
 * given prefab, and set title, message and force before showing.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupBlockAlert : Popup
{
	public Text messageText;

	protected override void Awake ( )
	{
		base.Awake();
	}

	public string GetMessage()
	{
		return messageText.text;
	}

	public void SetMessage( string message )
	{
		messageText.text = message;
	}

	public override void CloseWithBackButton()
	{
		//Nothing is happened.
	}

	public static PopupBlockAlert Create()
	{
		PopupBlockAlert popup = Instantiate(BasicPopupTemplateBehaviour.instance.defaultTemplate.defaultBlockAlert);
		popup.name = "Popup Block Alert";
		return popup;
	}

	public static PopupBlockAlert Show(
		string title,
		string message,
        bool force = false)
	{
		PopupBlockAlert popup = Create();
		Show(popup, title, message, force);
		return popup;
	}

	public static PopupBlockAlert Show(
		string title,
		string message,
		PopupBlockAlert prefabTemplate,
        bool force = false)
	{
		PopupBlockAlert popup = Instantiate(prefabTemplate);
		Show(popup, title, message, force);
		return popup;
	}

	static void Show(
		PopupBlockAlert popup, 
		string title,
		string message,
		bool force)
	{
		popup.SetTitle(title);
		popup.SetMessage(message);
		popup.SetForced(force);
		popup.Show();
	}
}
