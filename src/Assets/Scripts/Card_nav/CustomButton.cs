/*
 * Button that sets an Animator bool called "Highlighted", with a starting value from isOn. On
 * pointer down it calls the OnClick delegate with its groupId, if one is assigned, then invokes
 * the onClick UnityEvent.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class CustomButton : MonoBehaviour, IPointerDownHandler
{
    public bool isOn = false;
    public CustomToggleGroup group;

    public Action<int> OnClick;
    [SerializeField]
    public UnityEngine.Events.UnityEvent onClick;

    [HideInInspector]
    public int groupId;

    private Animator animator;

    protected void OnEnable()
    {
        if (animator == null)
        {
            // The Animator is fetched on the first enable only.
            Init();
        }
    }

    public void Init()
    {
        animator = GetComponent<Animator>();
        animator.SetBool("Highlighted", isOn);
    }

    public void SetHighlited(bool isHighlited)
    {
        animator.SetBool("Highlighted", isHighlited);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (OnClick != null)
        {
            OnClick(groupId);
        }
        onClick.Invoke();
    }
}
