/*
 * Popup with a message, a second message for the choices, and one button per entry of a
 * label-to-callback dictionary. Show adds the buttons in the order the dictionary yields its keys.
 * Each button is cloned from buttonToDuplicate into panelButton, labelled, and given its callback,
 * so a click runs that callback and then Close. buttons and buttonsCallback are indexed in step by
 * button number. The back path runs previewCallback if set, otherwise closeCallback, then closes
 * without the stored close callback.
 */
using UnityEngine;
 using UnityEngine.UI;
 using System.Collections.Generic;
 
 public class PopupMultiChoices : Popup
 {
     public Text messageText;
     public Text messageChoices;
     /// <summary>
     /// Indexed by button number, in step with buttonsCallback.
     /// </summary>
     private List<Button> buttons = new List<Button>();
     private List<UnityEngine.Events.UnityAction> buttonsCallback = new List<UnityEngine.Events.UnityAction>();
     private int nbButtons;
     public Transform panelButton;
     public Button buttonToDuplicate;
     protected UnityEngine.Events.UnityAction previewCallback;
     protected UnityEngine.Events.UnityAction closeCallback;
 
     protected override void Awake()
     {
         base.Awake();
     }
 
     //Messages
     #region Message et MessageTranslation
     public string GetMessage()
     {
         return messageText.text;
     }
 
     /// <summary>
     /// A null message hides the label instead of clearing it; an empty string still shows it.
     /// </summary>
     public void SetMessage(string message)
     {
         if (message != null)
         {
             messageText.text = message;
             messageText.gameObject.SetActive(true);
         }
         else
         {
             messageText.gameObject.SetActive(false);
         }
     }
 
     public string GetMessageChoices()
     {
         return messageChoices.text;
     }
     public void SetMessageChoices(string message)
     {
         if (message != null)
         {
             messageChoices.text = message;
             messageChoices.gameObject.SetActive(true);
         }
         else
         {
             messageChoices.gameObject.SetActive(false);
         }
     }
     #endregion
 
     //Button
     #region Button
     public string GetConfirmText(int numButton)
     {
         // Reads the first Text found under the button, so the template button must contain one.
         return buttons[numButton].GetComponentInChildren<Text>().text;
     }
 
     public void SetConfirmText(int numButton, string title)
     {
         buttons[numButton].GetComponentInChildren<Text>().text = title;
     }
 
     /// <summary>
     /// Replaces the button's listeners so it runs confirmCallback (if any) and then Close.
     /// numButton must already exist, as added by AddButton.
     /// </summary>
     public void SetButtonCallback(int numButton, UnityEngine.Events.UnityAction confirmCallback)
     {
         buttons[numButton].onClick.RemoveAllListeners();
         buttonsCallback[numButton] = confirmCallback;
         if (confirmCallback != null)
             buttons[numButton].onClick.AddListener(confirmCallback);
         buttons[numButton].onClick.AddListener(Close);
     }
 
     /// <summary>
     /// Clones the template button and activates it. When numButton is at or past the end, the
     /// clone is inserted, which requires numButton to equal buttons.Count; otherwise it replaces
     /// the existing entry. A null slot is inserted into buttonsCallback at numButton. Adding 0, 1
     /// and 2 in order gives three buttons and three slots.
     /// </summary>
     public void AddButton(int numButton)
     {
         Button newButton = Instantiate<Button>(buttonToDuplicate);
         newButton.gameObject.SetActive(true);
         // SetButtonCallback clears this listener and re-adds Close after the callback.
         newButton.onClick.AddListener(Close);
         if (buttons.Count <= numButton)
             buttons.Insert(numButton, newButton);
         else
             buttons[numButton] = newButton;
         // SetParent keeps the world transform by default, so the local scale is reset to one
         // afterwards.
         buttons[numButton].transform.SetParent(panelButton);
         buttons[numButton].transform.localScale = new Vector3(1, 1, 1);
         buttonsCallback.Insert(numButton, null);
     }
 
     /// <summary>
     /// Adds one cloned button at index nbButtons, parents it to panelButton and inserts a null
     /// callback slot for it.
     /// </summary>
     public void ChangeButtons(Dictionary<string, UnityEngine.Events.UnityAction> buttonCallBack)
     {
         Button newButton = Instantiate<Button>(buttonToDuplicate);
         newButton.gameObject.SetActive(true);
         newButton.onClick.AddListener(Close);
 
         // Unity's Object bool conversion is false for a destroyed button. A slot holding one
         // therefore gets the new button inserted in front of it instead of being overwritten.
         if (buttons.Count <= nbButtons || !buttons[nbButtons])
             buttons.Insert(nbButtons, newButton);
         else
             buttons[nbButtons] = newButton;
 
         buttons[nbButtons].transform.SetParent(panelButton);
         buttons[nbButtons].transform.localScale = new Vector3(1, 1, 1);
 
         buttonsCallback.Insert(nbButtons, null);
     }
     #endregion
 
     //close popup return to previous popup
     public override void CloseWithBackButton()
     {
         // Back runs previewCallback if present, otherwise closeCallback. It then closes without
         // the stored close callback and passes false for the stack-removal callback.
         if (previewCallback != null)
             previewCallback();
         else if (closeCallback != null)
             closeCallback();
         Close(false, false);
     }
 
     #region PopupTemplate
     public static PopupMultiChoices Create()
     {
         // The prefab comes from the basic popup template, not from the connection one.
         PopupMultiChoices popup = Instantiate(BasicPopupTemplateBehaviour.instance.defaultTemplate.defaultMultiChoices);
         popup.name = "Popup Multi Choices";
         return popup;
     }
 
     public static PopupMultiChoices Show(string title, string message, string messageChoices, Dictionary<string, UnityEngine.Events.UnityAction> buttonCallBack, UnityEngine.Events.UnityAction previewButton = null, UnityEngine.Events.UnityAction closeCallback = null, bool force = false)
     {
         PopupMultiChoices result = PopupMultiChoices.Create();
         Show(result, title, message, messageChoices, buttonCallBack, previewButton, closeCallback, force);
         return result;
     }
 
     public static PopupMultiChoices Show(string title, string message, string messageChoices, Dictionary<string, UnityEngine.Events.UnityAction> buttonCallBack, UnityEngine.Events.UnityAction previewButton, UnityEngine.Events.UnityAction closeCallback, PopupMultiChoices prefabTemplate, bool force = false)
     {
         PopupMultiChoices result = Instantiate(prefabTemplate);
         Show(result, title, message, messageChoices, buttonCallBack, previewButton, closeCallback, force);
         return result;
     }
 
     private static void Show(PopupMultiChoices popup, string title, string message, string messageChoices, Dictionary<string, UnityEngine.Events.UnityAction> buttonCallBack, UnityEngine.Events.UnityAction previewButton = null, UnityEngine.Events.UnityAction closeCallback = null, bool force = false)
     {
         popup.SetTitle(title);
         popup.SetMessage(message);
         popup.SetMessageChoices(messageChoices);
         popup.SetMessageChoices(messageChoices);
         popup.SetCloseCallback(closeCallback);
         // cpt numbers buttons from 0 in key order, so AddButton always appends. For example, keys
         // Yes and No give buttons 0 and 1.
         int cpt = 0;
         // A null dictionary leaves the popup with no choice buttons.
         if (buttonCallBack != null)
         {
             foreach(string button in buttonCallBack.Keys)
             {
                 popup.AddButton(cpt);
                 popup.SetConfirmText(cpt, button);
                 popup.SetButtonCallback(cpt, buttonCallBack[button]);
                 cpt++;
             }
         }
          
         popup.SetForced(force);
         popup.previewCallback = previewButton;
         popup.closeCallback = closeCallback;
         if (previewButton != null)
         {
             popup.SetPreviewButton(previewButton);
         }
         else if (popup.backButton != null)
         {
             popup.backButton.gameObject.SetActive(false);
         }
         popup.Show();
     }
     #endregion
 
 }
