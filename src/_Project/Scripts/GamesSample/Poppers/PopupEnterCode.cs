/*
 * Popup where the player types a code, either in the input field or through a TouchScreenKeyboard.
 * While keyboardOpen is true, OnGUI captures key presses and builds codeDisplay, which is copied
 * into the input field. Update and OnGUI close the keyboard on Escape, and Update also closes it
 * when the on-screen keyboard reports done. DisplayOfCodeInTheInputField sets a length limit and
 * reformats the field into space-separated blocks on each change. The back-button path prefers
 * previewCallback over closeCallback, as in the other connection popups.
 */
using UnityEngine;
 using UnityEngine.UI;
 using System;
 
 public class PopupEnterCode : PopupAlertInputText
 {
     public Text messageInfo;
     /// <summary>
     /// The code without the spaces that FormattingInputField inserts. The keyboard handlers edit
     /// this string and then push it to the input field.
     /// </summary>
     string codeDisplay = string.Empty;
     string textKeyboard = string.Empty;
     /// <summary>
     /// True between ShowKeyboard and CloseKeyboard. It gates key capture in OnGUI and the Escape
     /// check in Update.
     /// </summary>
     bool keyboardOpen = false;
     TouchScreenKeyboard keyBoard;
     Vector2 positionKeyboardShow;
     Vector2 positionKeyboardHide;
     bool positionIsFound = false;
     public GameObject keyboardBackground;
     protected UnityEngine.Events.UnityAction previewCallback;
     protected UnityEngine.Events.UnityAction closeCallback;
 
     /// <summary>
     /// Calls base.Start so the popup is still moved to the last sibling.
     /// </summary>
     private void Start()
     {
         base.Start();
     }
 
     public void SetMessageInfo(string messageInfo)
     {
         this.messageInfo.text = messageInfo;
     }
 
     public void DisplayOfCodeInTheInputField(int nbLettersGroup, int nbLettersMax)
     {
         // The limit also caps typed keys, because KeyPressedEventHandler ignores letters once the
         // field holds this many characters.
         inputField.characterLimit = nbLettersMax;
         inputField.onValueChanged.AddListener((val) => 
         {
             FormattingInputField(nbLettersGroup);
         });
     }
 
     /// <summary>
     /// Rebuilds the text from codeDisplay. It keeps the characters at indices 0-3, 5-7 and 9-11
     /// and puts a space before the characters at 4 and 8. For example, ABCDEFGHIJKL becomes ABCD
     /// EFGH IJKL. Characters from index 12 on are not copied.
     /// </summary>
     private void FormattingInputField(int nbLettersGroup)
     {
         string formattedCode = string.Empty;
         for (int i = 0; i < codeDisplay.Length; i++)
         {
             if (i < 4 || (i > 4 && i < 8) || (i > 8 && i < 12))
             {
                 formattedCode += codeDisplay[i];
             }
             else if (i == 4 || i == 8)
             {
                 formattedCode += " ";
                 formattedCode += codeDisplay[i];
             }
         }
 
         inputField.text = formattedCode;
     }
 
     public void ShowKeyboard()
     {
         keyboardOpen = true;
         // Opens the system keyboard with the name/phone pad layout: no autocorrection, single
         // line, not secure, not an alert. Its initial text is textKeyboard and its placeholder is
         // the current field text.
         keyBoard = TouchScreenKeyboard.Open(textKeyboard, TouchScreenKeyboardType.NamePhonePad, false, false, false, false, inputField.text);
     }
 
     public void CloseKeyboard()
     {
         keyboardOpen = false;
         // Takes the on-screen keyboard's final text as the code. keyBoard must be set, so this
         // only works after ShowKeyboard.
         codeDisplay = keyBoard.text;
         inputField.text = codeDisplay;
         keyBoard = null;
     }
 
     private void Update()
     {
         // Escape and the keyboard's done flag both end input. base.Update runs after both checks.
         if (keyboardOpen && Input.GetKeyDown(KeyCode.Escape))
         {
             CloseKeyboard();
         }
 
         if (keyBoard != null && keyBoard.done)
         {
             CloseKeyboard();
         }
         base.Update();
     }
 
     private void OnGUI()
     {
         if (keyboardOpen)
         {
             Event letterPress = Event.current;
             // Only KeyDown events are handled as typing. Escape is checked on any event that
             // carries that key code while the keyboard is open.
             if (letterPress.type == EventType.KeyDown && letterPress.isKey)
             {
                 KeyPressedEventHandler(letterPress);
             }
             if (letterPress.keyCode == KeyCode.Escape)
             {
                 CloseKeyboard();
             }
         }
     }
 
     private void KeyPressedEventHandler(Event letter)
     {
         // Appends letters and digits, stripping the Alpha prefix from digit key names. For
         // example, Alpha7 gives 7 and KeyCode.Q gives Q.
         if ((letter.keyCode >= KeyCode.A && letter.keyCode <= KeyCode.Z) || (letter.keyCode >= KeyCode.Alpha0 && letter.keyCode <= KeyCode.Alpha9))
         {
             if (inputField.text.Length < inputField.characterLimit)
             {
                 codeDisplay += letter.keyCode.ToString().Replace("Alpha", string.Empty);
                 inputField.text = codeDisplay;
             }
         }
         // Backspace removes the last character of codeDisplay when the field is not empty.
         if (letter.keyCode == KeyCode.Backspace && inputField.text.Length != 0)
         {
             codeDisplay = codeDisplay.Substring(0, codeDisplay.Length - 1);
             inputField.text = codeDisplay;
         }
         // Return or keypad Enter finishes input, as Escape does.
         if (letter.keyCode == KeyCode.Return || letter.keyCode == KeyCode.KeypadEnter)
         {
             CloseKeyboard();
         }
     }
 
     #region  popup template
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
 
     public static PopupEnterCode Create()
     {
         PopupEnterCode popup = Instantiate(ConnectionPopupTemplateBehaviour.instance.defaultTemplate.defaultPopupEnterCode);
         popup.name = "Popup Enter Code";
         return popup;
     }
 
     public static PopupEnterCode Show(string title, string messageText, string confirmTitleButton, string messageInfo,
         UnityEngine.Events.UnityAction confirmCallBack, UnityEngine.Events.UnityAction previewCallback, UnityEngine.Events.UnityAction closeCallback= null, bool force = false)
     {
         PopupEnterCode result = PopupEnterCode.Create();
         Show(result, title, messageText, confirmTitleButton, messageInfo, confirmCallBack, previewCallback, closeCallback, force);
         return result;
     }
 
     /// <summary>
     /// The back button is hidden when there is no back callback. Otherwise it runs the callback
     /// and then Close.
     /// </summary>
     private static void Show(PopupEnterCode popup, string title, string messageText,
         string confirmTitleButton, string messageInfo, UnityEngine.Events.UnityAction confirmCallBack,
         UnityEngine.Events.UnityAction previewCallback, UnityEngine.Events.UnityAction closeCallback= null, bool force = false)
     {
         popup.SetTitle(title);
         popup.SetMessage(messageText);
         popup.SetConfirmText(confirmTitleButton);
         popup.SetMessageInfo(messageInfo);
         popup.SetConfirmCallback(confirmCallBack);
         popup.previewCallback = previewCallback;
         popup.closeCallback = closeCallback;
         if (previewCallback != null)
         {
             popup.SetPreviewButton(previewCallback);
         }
         else
         {
             popup.backButton.gameObject.SetActive(false);
         }
         popup.SetCloseCallback(closeCallback);
         popup.SetForced(force);
         popup.Show();
     }
     #endregion
 }
