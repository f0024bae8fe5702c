/*
 * Yes/no confirmation for deleting an account, built on PopupConfirm with added rank and pseudo
 * labels. Show clones the prefab referenced by the connection template and sets both button texts,
 * both callbacks and the two labels. It then records whether the popup is forced and passes it to
 * the popup manager.
 */
using UnityEngine;
 using UnityEngine.UI;
 
 public class PopupConfirmDeleteAccount : PopupConfirm
 {
     public Text rankText;
     public Text pseudoText;
     //******************************************************************************Methods and function for the popup template
     public void SetPseudoText(string pseudoText)
     {
         this.pseudoText.text = pseudoText;
     }
     /// <summary>
     /// The rank is displayed as its decimal string; for example, 7 becomes "7".
     /// </summary>
     public void SetRankText(int rank)
     {
         rankText.text = rank.ToString();
     }
     //******************************************************************************Methods and function for the popup template Behaviour
     public static PopupConfirmDeleteAccount Create()
     {
         // Needs the scene's ConnectionPopupTemplateBehaviour to have run Awake, because the
         // prefab is read from its template asset.
         PopupConfirmDeleteAccount popup = Instantiate(ConnectionPopupTemplateBehaviour.instance.defaultTemplate.defaultPopupDeleteAccount);
         popup.name = "Popup Delete Account";
         return popup;
     }
 
     public static PopupConfirmDeleteAccount Show(string title, string message, int rank, string pseudo, string positiveText, string negativeText, UnityEngine.Events.UnityAction positiveCallback, UnityEngine.Events.UnityAction negativeCallback, bool force = false)
     {
         PopupConfirmDeleteAccount result = PopupConfirmDeleteAccount.Create();
         Show(result, title, message, rank, pseudo, positiveText, negativeText, positiveCallback, negativeCallback, force);
         return result;
     }
 
     /// <summary>
     /// Unlike the public overload, force has no default here; the public Show always passes it on.
     /// Show runs last, so the manager gets a fully filled popup.
     /// </summary>
     private static void Show(PopupConfirmDeleteAccount popup, string title, string message, int rank, string pseudo, string positiveText, string negativeText, UnityEngine.Events.UnityAction positiveCallback, UnityEngine.Events.UnityAction negativeCallback, bool force)
     {
         popup.SetTitle(title);
         popup.SetMessage(message);
         popup.SetPositiveText(positiveText);
         popup.SetNegativeText(negativeText);
         popup.SetRankText(rank);
         popup.SetPseudoText(pseudo);
         popup.SetPositiveCallback(positiveCallback);
         popup.SetNegativeCallback(negativeCallback);
         popup.SetForced(force);
         popup.Show();
     }
 }
