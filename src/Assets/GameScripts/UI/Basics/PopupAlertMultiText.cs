/*
 * Extends PopupAlert with a list of paragraphs, each a clone of textToDuplicate placed under
 * panelText. The public Show overloads instantiate from the default template or a given prefab.
 * They then share one private Show that fills title, message and paragraphs, stores the preview
 * and close callbacks, and shows the confirm and back buttons only when their callbacks are given.
 * The back button runs the preview callback if set, otherwise the close callback, and then closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;

public class PopupAlertMultiText : PopupAlert
{
	int nbText = 0;
	List<Text> paragraphs = new List<Text>();
	public Transform panelText;
	public Text textToDuplicate;
	protected UnityAction previewCallback;
    protected UnityAction closeCallback;

    protected override void Awake ( )
	{
		base.Awake();
		// Close is registered here, but SetConfirmCallback later removes all listeners and re-adds
		// Close after the callback.
		confirmButton.onClick.AddListener(Close);
	}

	public void AddParagraph(int numberParagraph, string textParagraph)
	{
		// The template stays hidden; each clone is activated and given its text.
		Text paragraphText = Instantiate(textToDuplicate);
		paragraphText.gameObject.SetActive(true);
		paragraphText.text = textParagraph;
		// Trace on an empty list with index 0: Insert gives [p0], then the null insert below gives
		// [null, p0]. A later index smaller than the count overwrites that slot instead of
		// inserting.
		if (paragraphs.Count <= numberParagraph)
			paragraphs.Insert(numberParagraph, paragraphText);
		else
			paragraphs[numberParagraph] = paragraphText;
		paragraphs[numberParagraph].transform.SetParent(panelText);
		// SetParent keeps world scale by default, so the local scale is reset to 1 after
		// reparenting.
		paragraphs[numberParagraph].transform.localScale = new Vector3(1, 1, 1);
		paragraphs.Insert(numberParagraph, null);
	}

	public override void CloseWithBackButton()
	{
		if (previewCallback != null)
            previewCallback();
		else if(closeCallback != null)
		    closeCallback();
		Close(false, false);
	}

    public static PopupAlertMultiText Create()
	{
		PopupAlertMultiText popup = Instantiate(BasicPopupTemplateBehaviour.instance.defaultTemplate.defaultAlertMultiText);
		popup.name = "Popup PopupAlertMultiText";
		return popup;
	}

    public static PopupAlertMultiText Show(
		string title,
		string messageTitle,
		List<string> messageParagraph,
        UnityAction confirmCallback = null,
		UnityAction previewCallBack = null,
        UnityAction closeCallback = null,
        bool force = false)
	{
		PopupAlertMultiText popup = Create();
		Show(popup, title, messageTitle, messageParagraph, confirmCallback, previewCallBack, closeCallback, force);
		return popup;
	}

	public static PopupAlertMultiText Show(
		string title,
		string messageTitle,
		List<string> messageParagraph,
        UnityAction confirmCallback,
		UnityAction previewCallBack,
        UnityAction closeCallback,
		PopupAlertMultiText prefabTemplate,
        bool force = false)
	{
		PopupAlertMultiText popup = Instantiate(prefabTemplate);
		Show(popup, title, messageTitle, messageParagraph, confirmCallback, previewCallBack, closeCallback, force);
		return popup;
	}

	static void Show(
		PopupAlertMultiText popup, 
		string title,
		string messageTitle,
		List<string> messageParagraph,
        UnityAction confirmCallback,
		UnityAction previewCallBack,
        UnityAction closeCallback,
		bool force)
	{
		popup.SetTitle(title);
		popup.SetMessage(messageTitle);

		// Paragraphs are added in list order with their list index; an empty list adds none.
		for (int i = 0; i < messageParagraph.Count; i++)
			popup.AddParagraph(i, messageParagraph[i]);

		popup.previewCallback = previewCallBack;
		popup.closeCallback = closeCallback;

		// SetConfirmCallback is PopupAlert's, so the confirm button runs confirmCallback before
		// closing.
		popup.SetCloseCallback(closeCallback);
        popup.SetConfirmCallback(confirmCallback);
		if (confirmCallback != null)
			popup.confirmButton.gameObject.SetActive(true);
		else
			popup.confirmButton.gameObject.SetActive(false);
        popup.SetPreviewButton(previewCallBack);
		if (previewCallBack != null)
			popup.backButton.gameObject.SetActive(true);
		else
			popup.backButton.gameObject.SetActive(false);
		popup.SetForced (force);
		popup.Show();
	}
}
