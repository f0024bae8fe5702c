/*
 * Holds references to the five connection popup prefabs. Each popup's Create method clones its
 * prefab through the scene's ConnectionPopupTemplateBehaviour.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Connection Popup Template", menuName = "CrossPromotion/Default Prefab References/ Popup Template Connection", order = 1)]
public class ConnectionPopupTemplate : ScriptableObject
{
    [Header("Popup")]
    public PopupConnect defaultPopupConnect;
    public PopupCodeGenerated defaultPopupCodeGenerated;
    public PopupConfirmChangeAccount defaultPopupConfirmChangeAccount;
    public PopupEnterCode defaultPopupEnterCode;
    public PopupConfirmDeleteAccount defaultPopupDeleteAccount;
}
