/*
 * A single-button alert: the confirm button runs an optional callback and then closes. Extra
 * GameObjects can be placed into a vertical layout under the message. Both static Show overloads
 * instantiate a popup from the default template or a given prefab. The private Show then sets
 * title, message, items, confirm callback and force before showing. The back button also runs the
 * confirm callback before closing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PopupAlert : Popup
{
	public Text messageText;

	[SerializeField] VerticalLayoutGroup itemContainer;

    public Text confirmTitleButtonText;
	public Button confirmButton;

    protected UnityAction confirmCallback;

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

	public void SetActiveCloseButton(bool active)
	{
		closeButton.gameObject.SetActive(active);
	}

	public void SetItemContainer(GameObject[] itemList)
	{
		// Without an assigned layout group the items are left where they are; null entries are
		// skipped.
		if (itemContainer == null)
			return;
		foreach (GameObject item in itemList)
		{
			if (item != null)
				item.transform.SetParent(itemContainer.transform);
		}
	}

	public string GetConfirmText()
	{
		return confirmTitleButtonText.text;
	}

	public void SetConfirmText( string title )
	{
		confirmTitleButtonText.text = title;
	}

    /// <summary>
    /// Clearing listeners removes Close from Awake and any earlier callback. Close is re-added
    /// after the callback so the callback runs first; a null callback leaves only Close.
    /// </summary>
    public virtual void SetConfirmCallback( UnityAction confirmCallback )
	{
		confirmButton.onClick.RemoveAllListeners();
		this.confirmCallback = confirmCallback;
		if (confirmCallback != null)
		{
			confirmButton.onClick.AddListener(confirmCallback);
		}
		confirmButton.onClick.AddListener(Close);
	}

	public override void CloseWithBackButton()
	{
        // The back button counts as confirming: the stored callback runs, if any, before closing.
        if (confirmCallback != null)
             confirmCallback();
        Close(false, false);
	}

	public static PopupAlert Create()
	{
		PopupAlert popup = Instantiate(BasicPopupTemplateBehaviour.instance.defaultTemplate.defaultAlert);
		popup.name = "Popup Confirm";
		return popup;
	}

	/// <summary>
	/// itemList is a params array, so callers can list items directly or pass none, which gives an
	/// empty array.
	/// </summary>
	public static PopupAlert Show(
		string title,
		string message,
		UnityAction confirmCallback = null, 
        bool force = false,
        params GameObject[] itemList)
	{
		PopupAlert popup = Create();
		Show(popup, title, message, confirmCallback, force, itemList);
		return popup;
	}

	public static PopupAlert Show(
		string title,
		string message,
        UnityAction confirmCallback, 
		PopupAlert prefabTemplate, 
        bool force = false,
        params GameObject[] itemList)
	{
		PopupAlert popup = Instantiate(prefabTemplate);
		Show(popup, title, message, confirmCallback, force, itemList);
		return popup;
	}

	static void Show(
		PopupAlert popup, 
		string title,
		string message,
        UnityAction confirmCallback,
		bool force,
        GameObject[] itemList)
	{
		popup.SetTitle(title);
		popup.SetMessage(message);
		popup.SetItemContainer(itemList);
        popup.SetConfirmCallback (confirmCallback);
		popup.SetForced(force);
		popup.Show();
	}
}
