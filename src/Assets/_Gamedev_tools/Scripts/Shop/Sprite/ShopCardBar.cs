/*
 * Displays one card in the shop grid. Init fills cost, name, level and icon, greying the icon for
 * locked cards. A tap toggles selection through CardShopWindow: OnClick reads the flag set by
 * Select and Unselect to choose between selecting this bar and clearing the current selection.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SplashRoyale
{

    public class ShopCardBar : MonoBehaviour
    {
        [Header("Containers")]
        public GameObject emptyCardBackground;
        public GameObject cardContent;

        [Space(20)]
        public Text cardSpawnCostTxt;
        public Text cardNameText;
        public Text cardLevelText;
        public Image icon;

        public CardInfo CardInfo { get; protected set; }
        public int Level { get; protected set; }
        public bool IsUnlocked { get; protected set; }
        public bool IsSelected { get; protected set; }
        public RectTransform rectTransform { get; protected set; }

        public void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
        }

        public virtual void Init(CardInfo cardInfo, int level, bool isUnlocked = true, bool isSelected = false)
        {
            CardInfo = cardInfo;
            Level = level;
            IsUnlocked = isUnlocked;
            IsSelected = isSelected;

            cardSpawnCostTxt.text = CardInfo.Cost.ToString();

            // Layouts with a separate level text show the level or Locked there; layouts without
            // one append " Lv N" to the name for unlocked cards, as in "Name Lv 3".
            if (cardLevelText != null)
            {
                cardLevelText.text = IsUnlocked ? "Level " + level : "Locked";
                cardNameText.text = cardInfo.Name;
            }
            else
            {
                cardNameText.text = cardInfo.Name + (IsUnlocked ? " Lv " + level : string.Empty);
            }

            icon.sprite = cardInfo.Icon;

            // Locked cards render with the shared grayscale UI material; unlocked ones go back to
            // the image's default material.
            icon.material = IsUnlocked ? icon.defaultMaterial : SpriteManager.Instance.grayScaleUIMaterial;

            // Init always switches the bar from an empty slot to showing its card.
            if (emptyCardBackground != null)
            {
                emptyCardBackground.SetActive(false);
            }

            if(cardContent != null)
            {
                cardContent.SetActive(true);
            }
        }

        public void ShowEmptySlot(bool showEmptySlot)
        {
            if (emptyCardBackground != null)
            {
                emptyCardBackground.SetActive(showEmptySlot);
            }

            if (cardContent != null)
            {
                cardContent.SetActive(!showEmptySlot);
            }
        }

        public void Select()
        {
            IsSelected = true;
        }

        public void Unselect()
        {
            IsSelected = false;
        }

        public void OnClick()
        {
            if (!IsSelected)
            {
                CardShopWindow.Instance.SelectCard(this);
            }
            else
            {
                CardShopWindow.Instance.UnselectCurrentSelectedCard();
            }
        }
    }
}
