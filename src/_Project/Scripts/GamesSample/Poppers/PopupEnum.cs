/*
 * List popup that turns an array of values into one clickable entry each and reports the chosen
 * value through an EnumCallback. SetEnumValues empties the container and instantiates a
 * PopupEnumValue per value. Each entry is titled with the matching title or the value's ToString.
 * When an entry's OnEnumValueClick runs, it calls OnEnumValueClicked on its popupEnum, which hands
 * the stored value to the callback and closes the popup.
 */
using UnityEngine;
 using UnityEngine.UI;
 using System;
 
 public class PopupEnum : Popup
 {
     public PopupEnumValue prefabEnumValue;
     public RectTransform enumValuesContainer;
     private EnumCallback enumCallback;
 
     public delegate void EnumCallback(System.Object enumData);
 
     //******************************************************************************Methods and function for the popup template
     public void SetEnumCallback(EnumCallback enumCallback)
     {
         this.enumCallback = enumCallback;
     }
         public void OnEnumValueClicked(PopupEnumValue enumValue)
     {
         if (enumCallback != null)
             enumCallback(enumValue.GetData());
 
         Close();
     }
     public void ClearEnumValues()
     {
         // Destroy takes effect at the end of the frame, so childCount stays fixed during the loop
         // and every child is removed.
         for (int i = 0; i < enumValuesContainer.childCount; i++)
         {
             Destroy(enumValuesContainer.GetChild(i).gameObject);
         }
     }
     public void SetEnumValues(object[] values, string[] titles)
     {
         ClearEnumValues();
         for (int i = 0; i < values.Length; i++)
         {
             AddEnumValue(values[i], titles != null ? titles[i] : null);
         }
     }
     public void AddEnumValue(object value, string title)
     {
         PopupEnumValue enumValue = Instantiate<PopupEnumValue>(prefabEnumValue);
         // A null title falls back to value.ToString(), so value must not be null in that case.
         enumValue.SetData(value, title != null ? title : value.ToString());
         // Passing false keeps the prefab's local layout rather than its world position inside the
         // container.
         enumValue.transform.SetParent(enumValuesContainer, false);
     }
 
     //******************************************************************************Methods and function for the popup template Behaviour
     public static PopupEnum Create()
     {
         // The prefab comes from BasicPopupTemplateBehaviour, not from the connection template.
         PopupEnum popup = GameObject.Instantiate(BasicPopupTemplateBehaviour.instance.defaultTemplate.defaultEnum);
         popup.name = "Popup Enum";
         return popup;
     }

     public static PopupEnum Show(string title, object[] enumValues, string[] enumValueTitles, EnumCallback enumCallback, UnityEngine.Events.UnityAction closeCallback, bool force = false)
     {
         PopupEnum result = PopupEnum.Create();
         Show(result, title, enumValues, enumValueTitles, enumCallback, closeCallback, force);
         return result;
     }
 
     public static PopupEnum Show(string title, object[] enumValues, string[] enumValueTitles, EnumCallback enumCallback, UnityEngine.Events.UnityAction closeCallback, PopupEnum prefabTemplate, bool force = false)
     {
         // Overload for a caller-supplied prefab. It skips Create and the naming that Create does.
         PopupEnum result = Instantiate(prefabTemplate);
         Show(result, title, enumValues, enumValueTitles, enumCallback, closeCallback, force);
         return result;
     }
 
     private static void Show(PopupEnum popup, string title, object[] enumValues, string[] enumValueTitles, EnumCallback enumCallback, UnityEngine.Events.UnityAction closeCallback, bool force)
     {
         popup.SetTitle(title);
         popup.SetEnumCallback(enumCallback);
         popup.SetCloseCallback(closeCallback);
         popup.SetForced(force);
         // Entries are built after the callback is set and before Show, so no entry can be clicked
         // before the callback exists.
         popup.SetEnumValues(enumValues, enumValueTitles);
         popup.Show();
     }
 }
