/*
 * Asks the player to confirm an account change and shows a rank and a pseudo alongside the usual
 * message and confirm button. Show clones the prefab through Create, fills every text, wires the
 * confirm and close callbacks and records the forced flag before handing the popup to the popup
 * manager. The setters write straight into the Text fields, so they need a clone whose fields are
 * assigned in the prefab.
 */
using UnityEngine;
 using UnityEngine.UI;
 
 public class PopupConfirmChangeAccount : PopupAlertInputText
 {
     public Text rankText;
     public Text pseudoText;
     public Text messageTypeInConfirm;
 
     #region  popup template
     public void SetMessageTypeInConfirm(string messageTypeInConfirm)
     {
         this.messageTypeInConfirm.text = messageTypeInConfirm;
     }
 
     public void SetPseudoText(string pseudoText)
     {
         this.pseudoText.text = pseudoText;
     }
 
     /// <summary>
     /// The rank is shown as its plain decimal string, with no padding or suffix; for example, 42
     /// shows as 42.
     /// </summary>
     public void SetRankText(int rank)
     {
         rankText.text = rank.ToString();
     }
     #endregion
 
     #region  popup template
     public static PopupConfirmChangeAccount Create()
     {
         // Requires the scene's ConnectionPopupTemplateBehaviour to have woken, since the prefab
         // comes from its template.
         PopupConfirmChangeAccount popup = Instantiate(ConnectionPopupTemplateBehaviour.instance.defaultTemplate.defaultPopupConfirmChangeAccount);
         popup.name = "Popup Code Generated";
         return popup;
     }
 
     public static PopupConfirmChangeAccount Show(string title, string messageText, string confirmTitleButton, int rank, string pseudoText, string messageTypeInConfirm, UnityEngine.Events.UnityAction confirmCallBack, UnityEngine.Events.UnityAction closeCallback = null, bool force = false)
     {
         PopupConfirmChangeAccount result = PopupConfirmChangeAccount.Create();
         Show(result, title, messageText, confirmTitleButton, rank, pseudoText, messageTypeInConfirm, confirmCallBack, closeCallback, force);
         return result;
     }
 
     /// <summary>
     /// Show is called last, so the popup manager receives the popup with every label and callback
     /// already in place.
     /// </summary>
     private static void Show(PopupConfirmChangeAccount popup, string title, string messageText, string confirmTitleButton, int rank, string pseudoText, string messageTypeInConfirm, UnityEngine.Events.UnityAction confirmCallBack, UnityEngine.Events.UnityAction closeCallback = null, bool force = false)
     {
         popup.SetTitle(title);
         popup.SetMessage(messageText);
         popup.SetConfirmText(confirmTitleButton);
         popup.SetRankText(rank);
         popup.SetPseudoText(pseudoText);
         popup.SetMessageTypeInConfirm(messageTypeInConfirm);
         popup.SetConfirmCallback(confirmCallBack);
         popup.SetCloseCallback(closeCallback);
         popup.SetForced(force);
         popup.Show();
     }
     #endregion
 }
