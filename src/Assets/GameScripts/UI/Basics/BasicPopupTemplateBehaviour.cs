/*
 * Exposes the most recently awakened instance statically, so popup Create methods can reach the
 * default BasicPopupTemplate asset.
 */
using UnityEngine;

public class BasicPopupTemplateBehaviour : MonoBehaviour
{
	public BasicPopupTemplate defaultTemplate;

	static BasicPopupTemplateBehaviour _instance;
	public static BasicPopupTemplateBehaviour instance
	{
		get
		{
			return _instance;
		}
	}

	void Awake()
	{
		_instance = this;
	}
}
