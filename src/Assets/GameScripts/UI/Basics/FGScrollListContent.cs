/*
 * Lets one list container switch the Outline effects of all its item rows on or off in one call.
 * Whenever its children change, the container instance (isChild false) adds a child instance to
 * each direct child that lacks one and links it back as parentContent. Each child registers the
 * Outlines found under it with the parent and unregisters when disabled, so the parent's children
 * list follows the active rows. enableOutline then applies a state to every registered group,
 * skipping groups already in that state.
 */
using UnityEngine;
using System.Collections.Generic;

public class FGScrollListContent : MonoBehaviour
{
	public FGScrollList scrollList;

	[HideInInspector]
	public bool isChild = false;

	[HideInInspector]
	public FGScrollListContent parentContent;

	[System.Serializable]
	public class FGScrollListContentChild
	{
		public Outline[] outlines;
		public bool previousOutlinesState;
	};

	[HideInInspector]
	public bool outlineEnabled = true;

	/// <summary>
	/// Set while registered with the parent. Null means not registered, which guards against
	/// registering twice.
	/// </summary>
	private FGScrollListContentChild childRegistration;

	private List<FGScrollListContentChild> children = new List<FGScrollListContentChild>();
	private Transform myTransform;

	void Awake()
	{
		myTransform = transform;
	}

	void OnTransformChildrenChanged()
    {
		if (!isChild)
		{
			foreach (Transform child in myTransform)
			{
				if (child.GetComponent<FGScrollListContent>() == null)
				{
					FGScrollListContent newFGScrollListContent = child.gameObject.AddComponent<FGScrollListContent>();
					newFGScrollListContent.isChild = true;
					newFGScrollListContent.parentContent = this;
				}
			}
		}
		else
		{
			// A child whose hierarchy changed unregisters and re-registers, so its Outline array
			// is collected again with added or removed descendants.
			OnDisable();
			OnEnable();
		}
	}

	void Start()
	{
		// AddComponent runs OnEnable before the parent assigns isChild and parentContent, so
		// OnEnable skips registration and Start performs it.
		if (isChild && childRegistration == null)
		{
			childRegistration = parentContent.registerChild(GetComponentsInChildren<Outline>());
		}
	}

	void OnEnable()
    {
		if (isChild && childRegistration == null)
        {
			childRegistration = parentContent.registerChild(GetComponentsInChildren<Outline>());
			foreach (Outline outline in childRegistration.outlines)
            {
				// A re-enabled row adopts the parent's current state so it matches the other rows.
				outline.enabled = parentContent.outlineEnabled;
			}
		}
	}

	void OnDisable()
    {
		if (isChild && childRegistration != null)
        {
			parentContent.removeChild(childRegistration);
			childRegistration = null;
		}
	}

	public void enableOutline(bool _enable)
    {
		outlineEnabled = _enable;
		foreach (FGScrollListContentChild child in children)
		{
			// Only groups whose recorded state differs are touched. Calling enableOutline(false)
			// every frame therefore writes each Outline once.
			if(child.previousOutlinesState != _enable)
            {
				foreach (Outline outline in child.outlines)
				{
					outline.enabled = _enable;
				}
				child.previousOutlinesState = _enable;
			}
		}
	}

	public void removeChild(FGScrollListContentChild _child)
	{
		children.Remove(_child);
	}

	public void addChild(FGScrollListContentChild _child)
	{
		children.Add(_child);
	}

	public FGScrollListContentChild registerChild(Outline[] _outlines)
	{
		FGScrollListContentChild child = new FGScrollListContentChild();
		child.outlines = new Outline[_outlines.Length];
		child.outlines = _outlines;
		// New groups are recorded as enabled, so a following enableOutline(true) skips them.
		child.previousOutlinesState = true;
		addChild(child);
		return child;
	}
}
