/*
 * Turns the menu's panel buttons into one group where a click highlights only the clicked button.
 * Start gives each button a groupId by its order and hooks its OnClick. Each enable selects the
 * FIGHT panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class CustomToggleGroup : MonoBehaviour {

    int index;
    List<CustomButton> togs = new List<CustomButton>();

    void OnEnable()
    {
        if (MainMenuManager.Instance != null)
        {
            // Unity calls OnEnable before Start, so on the first enable togs is still empty and no
            // button is highlighted yet.
            OnClick(MainMenuManager.FIGHT);
            MainMenuManager.Instance.ActivateMenu(MainMenuManager.FIGHT, false);
        }
    }
    void Start()
    {
        togs.Clear();
        index = 0;
        int buttonIndex = 0;
        foreach (var tog in MainMenuManager.Instance.panelsButton)
        {
            togs.Add(tog);
            // The groupId is the button's position in panelsButton, and OnClick compares it to i.
            tog.groupId = buttonIndex;
            tog.OnClick += (int _index) =>
            {
                OnClick(_index);
            };
            buttonIndex++;
        }
    }

    void OnClick(int index)
    {
        this.index = index;
        for (int i = 0; i < togs.Count; i++)
        {
            togs[i].GetComponent<Animator>().SetBool("Highlighted", i == index);
        }
    }
}
