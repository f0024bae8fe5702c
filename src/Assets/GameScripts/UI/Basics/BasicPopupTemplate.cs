/*
 * Holds one default prefab reference per popup type; the popup classes' parameterless Create
 * methods instantiate copies of these.
 */
using UnityEngine;

public class BasicPopupTemplate : ScriptableObject
{
	public PopupConfirm defaultPopupConfirm;

	public PopupAlert defaultAlert;

	public PopupBlockAlert defaultBlockAlert;

	public PopupMultiChoices defaultMultiChoices;

	public PopupEnum defaultEnum;

	public PopupAlertInputText defaultAlertInputText;

	public PopupAlertMultiText defaultAlertMultiText;
}
