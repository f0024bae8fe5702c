/*
 * One entry of a PopupEnum list. It holds a value and its button label, and on click reports
 * itself to its popupEnum.
 */
using UnityEngine;
 using UnityEngine.UI;
 
 public class PopupEnumValue : MonoBehaviour
 {
     public PopupEnum popupEnum;
     public Text enumValueButtonTitleText;
 
     private System.Object enumData;
 
     public System.Object GetData()
     {
         return enumData;
     }
     public void SetData(System.Object data, string enumValueButtonTitle)
     {
         enumData = data;
         enumValueButtonTitleText.text = enumValueButtonTitle;
     }
     public void OnEnumValueClick()
     {
         popupEnum.OnEnumValueClicked(this);
     }
 }
