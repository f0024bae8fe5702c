/*
 * An overlay copy of a shop card bar that sits over the selected card, tracks it through a
 * TransformFollower and offers the Use and Upgrade or Unlock actions. Init copies the followed
 * bar's card data and picks the button state from lock status and level. Pressing Use detaches the
 * overlay, leaves an empty slot on the grid card, slides the overlay to the deck position, and has
 * CardShopWindow scroll and show only deck cards. IsSelectedToUseInDeck marks that state until a
 * MoveTo with disableOnDone clears it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace SplashRoyale
{
    [RequireComponent(typeof(TransformFollower))]
    public class ShopCardBarSelected : ShopCardBar
    {
        [Space(20)]
        public TransformFollower transformFollower;

        [Header("Buttons")]
        public GameObject buttonUse;
        public Text buttonUseText;
        public Image buttonUpgradeOrUnlock;
        public Text buttonUpgradeOrUnlockText;

        [Header("Currency block")]
        public GameObject currencyBlock;
        public Text currencyCostText;
        public Image currencyImage;

        [Header("On card selected Elements")]
        public GameObject selectedPanel;
        public Animator selectedPanelAnimator;

        public bool IsSelectedToUseInDeck { get; private set; }

        public void Init(ShopCardBar cardBarToFollow, bool isSelected = true, bool followCard = true)
        {
            base.Init(cardBarToFollow.CardInfo, cardBarToFollow.Level, cardBarToFollow.IsUnlocked, isSelected);

            // Three states. Unlocked below max level offers an upgrade priced in soft currency
            // from the level table, unlocked at or above max disables the button, and locked
            // offers an unlock at the card's hard price. For example, maxLevel 5 with Level 3
            // gives Upgrade at the level-3 cost.
            if(IsUnlocked && (CardInfo.maxLevel > Level))
            {
                buttonUpgradeOrUnlock.enabled = true;
                buttonUpgradeOrUnlockText.text = "Upgrade";
                currencyImage.sprite = SpriteManager.Instance.softCurrency;
                currencyCostText.color = GameLogicManager.Instance.palette.Yellow;
                currencyCostText.text = EntityManager.Instance.GetLevelInfo(Level).Cost.ToString();

            }
            else if (IsUnlocked && (CardInfo.maxLevel <= Level))
            {
                buttonUpgradeOrUnlock.enabled = false;
                buttonUpgradeOrUnlockText.text = "Max level";
            }
            else
            {
                buttonUpgradeOrUnlock.enabled = true;
                buttonUpgradeOrUnlockText.text = "Unlock";
                currencyImage.sprite = SpriteManager.Instance.hardCurrency;
                currencyCostText.color = GameLogicManager.Instance.palette.Blue;
                currencyCostText.text = CardInfo.hardPriceToUnlock.ToString();
            }

            // The cost block shows for the upgrade and unlock states and hides at max level.
            currencyBlock.SetActive(!IsUnlocked || CardInfo.maxLevel > Level);
            buttonUpgradeOrUnlock.gameObject.SetActive(true);
            buttonUse.gameObject.SetActive(IsUnlocked);
            // Reads Move when the card is already in the deck, and Use otherwise.
            buttonUseText.text = LocalDatabase.Instance.IsCardInDeck(CardInfo.Id) ? "Move" : "Use";

            selectedPanel.SetActive(isSelected);

            transformFollower.transformToFollow = cardBarToFollow.transform;
            transformFollower.SetFollow(followCard);
            // Teleport puts the overlay on the card at once instead of letting it trail in from
            // its old position.
            transformFollower.Teleport();

            IsSelectedToUseInDeck = false;

            gameObject.SetActive(true);

            if (selectedPanelAnimator != null)
            {
                selectedPanelAnimator.SetTrigger("TriggerAnimationAgain");
            }
        }

        public void OnDetailsOrUpgradeButtonClick()
        {
            // Shows details for the window's current selected card, not this overlay's own
            // CardInfo.
            CardsDetailsWindow.Instance.ShowCardDetails(CardShopWindow.Instance.currentSelectedCard);
        }

        public void OnUseButtonClick()
        {
            buttonUpgradeOrUnlock.gameObject.SetActive(false);
            buttonUse.gameObject.SetActive(false);
            transformFollower.SetFollow(false);
            CardShopWindow.Instance.currentSelectedCard.ShowEmptySlot(true);

            GameManager.Instance.StartCoroutine(MoveTo(CardShopWindow.Instance.useCardInDeckPosition.position, 0.2f));
            CardShopWindow.Instance.StartCoroutine(CardShopWindow.Instance.ScrollToPosition(1, 0.2f));
            CardShopWindow.Instance.ShowCardsInDeckOnly(true);

            IsSelectedToUseInDeck = true;
        }

        public IEnumerator MoveTo(Vector3 finalPos, float time, bool disableOnDone = false, System.Action onEndMoveCallback = null)
        {
            float timer = 0;

            transformFollower.SetFollow(false);
            Vector3 initialPos = transform.position;

            while (timer < time)
            {
                timer += Time.deltaTime;
                // Position is interpolated from where the overlay stood when the move began; with
                // time 0 the loop is skipped and it snaps to finalPos.
                transform.position = Vector3.Lerp(initialPos, finalPos, Mathf.Min(timer / time, 1));
                yield return null;
            }

            transform.position = finalPos;
            if(disableOnDone)
            {
                gameObject.SetActive(false);
                IsSelectedToUseInDeck = false;
            }

            if(onEndMoveCallback != null)
            {
                onEndMoveCallback();
            }
        }
    }
}
