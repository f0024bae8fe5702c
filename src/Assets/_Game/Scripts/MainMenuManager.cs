/*
 * Controls the main menu's bottom bar. Each button in panelsButton shows the panel at the same
 * index in panelsContent and highlights itself, and the FIGHT index also shows the in-game object
 * container. Start waits for GameLogicManager to initialize before adjusting the layout for the
 * no-ads case.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class MainMenuManager : MonoBehaviour
{
    /// <summary>
    /// Positions in panelsButton and panelsContent; only FIGHT is checked here, to show the in-game
    /// container.
    /// </summary>
    public static int COLLECTION = 0;
    public static int FIGHT = 1;
    public static int BANK = 2;

    public RectTransform downBarTransform;
    public GameObject inGame_GameObjectsContainer;

    [Header("Button in down bar")]
    public CustomButton[] panelsButton;

    [Header("Panels linked to down bar")]
    public GameObject[] panelsContent;

    public static MainMenuManager Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    private IEnumerator Start()
    {
        // wait for logic manager be initialized
        while (!GameLogicManager.Instance.Initialized)
        {
            yield return null;
        }

        ResizeMenuIfNoAd();
    }

    void OnEnable()
    {
        foreach (CustomButton c in panelsButton)
        {
            if (c != null)
            {
                c.Init();
                // A button click passes its index, which opens that panel without the deactivation
                // pass.
                c.OnClick += (index) =>
                {
                    ActivateMenu(index, false);
                };
            }
        }
    }

    public void ResizeMenuIfNoAd()
    {
        if (!GameLogicManager.Instance.areAdsEnabled)
        {
            // Zeroing offsetMin puts the menu's lower and left edges on its anchors when ads are
            // off.
            GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
        }
    }

    public void ActivateMenu(int index)
    {
        ActivateMenu(index, true);
    }

    public void ActivateMenu(int index, bool deactivateAllOtherMenus)
    {
        if (deactivateAllOtherMenus)
        {
            DeactivateAllMenu(false);
        }

        if (index == FIGHT)
        {
            inGame_GameObjectsContainer.SetActive(true);
        }
        else
        {
            inGame_GameObjectsContainer.SetActive(false);
        }

        // The loop runs over panelsButton but indexes panelsContent too, so panelsContent needs at
        // least as many entries; a null content slot also skips that button's highlight.
        for (int i = 0; i < panelsButton.Length; ++i)
        {
            if (panelsContent[i] != null)
            {
                if (i == index)
                {
                    panelsContent[i].SetActive(true);
                }
                else
                {
                    panelsContent[i].SetActive(false);
                }
                panelsButton[i].SetHighlited(i == index);
            }
        }
    }

    public void DeactivateAllMenu(bool includingDownBarPanels)
    {
        // With false, as ActivateMenu passes, no panel is changed.
        if (includingDownBarPanels)
        {
            for (int i = 0; i < panelsButton.Length; ++i)
            {
                if (panelsContent[i] != null)
                {
                    panelsContent[i].SetActive(false);
                }
            }
        }
    }
}
