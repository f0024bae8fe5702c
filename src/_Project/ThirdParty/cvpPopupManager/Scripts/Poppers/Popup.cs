/*
 * Base for the popups: owns the title bar, the close and back buttons, a close callback and the
 * forced and client-closable flags. Subclasses fill a popup in and then call Show, which passes it
 * to PopupManager. Close(bool, bool) optionally runs the close callback, destroys the object and
 * asks the manager to remove it. Both button setters clear the button's listeners and re-add the
 * callback followed by Close, so a click runs the caller's action before the popup goes.
 */
using UnityEngine;
 using UnityEngine.UI;
 using UnityEngine.Events;
 
 public abstract class Popup : MonoBehaviour
 {
     public Color backgroundColor;
     public bool backgroundCanClose;
 
     public RectTransform titleBar;
     public Text titleText;
 
     public Button closeButton;
 
     public Button backButton;
 
     private UnityAction closeCallback;
     private bool forced;
     private bool clientCanClose = true;
 
     protected virtual void Awake()
     {
         // A popup without a close button only skips this default listener.
         if (closeButton == null)
         {
             return;
         }
         closeButton.onClick.AddListener(Close);
     }
 
     protected virtual void Start()
     {
         // Moving to the last sibling draws the popup above earlier siblings under the same
         // parent.
         transform.SetAsLastSibling();
     }
 
     protected virtual void Update()
     {
 
     }
 
     //Title Bar
     public void ShowTitleBar()
     {
         titleBar.gameObject.SetActive(true);
     }
 
     public void HideTitleBar()
     {
         titleBar.gameObject.SetActive(false);
     }
 
     public string GetTitle()
     {
         return titleText.text;
     }
 
     public void SetPreviewButton(UnityAction previewCallBack)
     {
         // Clearing first makes repeated calls replace listeners rather than stack them. A null
         // callback leaves only Close.
         backButton.onClick.RemoveAllListeners();
         if (previewCallBack != null)
             backButton.onClick.AddListener(previewCallBack);
         backButton.onClick.AddListener(Close);
     }
     public bool IsClosableByClient()
     {
         return clientCanClose;
     }
 
     public void SetClosableByClient(bool clientCanClose)
     {
         this.clientCanClose = clientCanClose;
     }
 
     public bool IsForced()
     {
         return forced;
     }
     public UnityAction GetCloseCallback()
     {
         return closeCallback;
     }
     public void SetTitle(string title)
     {
         titleText.text = title;
     }
 
     public void SetCloseCallback(UnityAction closeCallback)
     {
         closeButton.onClick.RemoveAllListeners();
         this.closeCallback = closeCallback;
         if (closeCallback != null)
             closeButton.onClick.AddListener(closeCallback);
         // Close is added last, so it runs after the callback. It calls Close(false), so the
         // callback is not run a second time.
         closeButton.onClick.AddListener(Close);
     }
 
     public void SetForced(bool forced)
     {
         this.forced = forced;
     }
 
     public virtual void Close()
     {
         Close(false);
     }
 
     public virtual void CloseWithBackButton()
     {
         // Back closes with the close callback and with the stack-removal flag, which defaults to
         // true.
         Close(true, false);
     }
 
     protected void Show()
     {
         PopupManager.instance.Show(this);
     }
 
     public void Close(bool callCloseCallback, bool callPopupRemoveFromStackCallback = true)
     {
         // With callCloseCallback false the stored callback is skipped, as when it already ran as
         // a button listener.
         if (callCloseCallback && closeCallback != null)
             closeCallback();
 
         // Unity's equality check treats a destroyed popup as null, so a second Close neither
         // destroys nor removes it again.
         if (this != null)
         {
             // Destroy is deferred to the end of the frame, so the manager still receives a live
             // reference.
             Destroy(gameObject);
             PopupManager.instance.Remove(this, callPopupRemoveFromStackCallback);
         }
     }
 
     public virtual void PopupHaveBeenActivated()
     {
     }
 
     public virtual void PopupHaveBeenRemovedFromStack()
     {
 
     }
 }
