/*
 * Builds the card screen's three lists of ShopCardBar items from LocalDatabase: cards in the deck,
 * unlocked cards not in the deck, and locked cards. Selecting a bar shows an overlay copy,
 * selectedCardAboveAll. When that overlay is in use-in-deck mode, tapping another bar starts
 * MoveCards. MoveCards reparents both bars and animates two overlays, and
 * OnReplaceCardInDeckMovementEnd then writes the swap to LocalDatabase. movementInProgress makes
 * SelectCard ignore taps until that callback runs. Most animations are started on
 * GameManager.Instance, so they belong to that object rather than to this window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SplashRoyale
{
    /// <summary>
    /// Main window from the cards view. Manage deck items and card list
    /// </summary>
    public class CardShopWindow : MonoBehaviour
    {
        /// <summary>
        /// Last window to run Awake; other scripts such as CardsDetailsWindow reach the overlays
        /// and ReloadContent through it.
        /// </summary>
        public static CardShopWindow Instance;
        public ShopCardBar prefabCardBar;

        public ScrollRect scrollRect;

        [Header("Containers")]
        public Transform cardsInDeckContainer;
        public CanvasGroup unlockedCardContainer;
        public CanvasGroup cardLockedContainer;

        [Header("Separators")]
        public CanvasGroup cardUnlockedSeparator;
        public CanvasGroup cardLockedSeparator;

        [Header("Card selection elements")]
        public GameObject raycastCatcherWhenShowingDeck;
        public CanvasGroup chooseACardToReplaceText;
        public Transform useCardInDeckPosition;
        public ShopCardBarSelected selectedCardAboveAll;
        public ShopCardBarSelected movingCardAboveAll;
        public ShopCardBar currentSelectedCard { get; private set; }

        /// <summary>
        /// Set when a swap animation starts and cleared only in OnReplaceCardInDeckMovementEnd.
        /// </summary>
        bool movementInProgress = false;

        /// <summary>
        /// True until the first ReloadContent, so only the first OnEnable rebuilds the lists; later
        /// rebuilds must call ReloadContent directly.
        /// </summary>
        bool hasToReload = true;

        void Awake()
        {
            // Destroys the earlier component, not its GameObject, before this one takes the static
            // slot.
            if (Instance != null)
            {
                Destroy(Instance);
            }
            Instance = this;
        }

        void OnEnable()
        {
            if (hasToReload)
            {
                ReloadContent();
            }
            // Each time the window opens it scrolls to the top and drops any selection left from
            // before.
            scrollRect.verticalNormalizedPosition = 1f;
            UnselectCurrentSelectedCard();
        }

        /// <summary>
        /// Destroy all card items result from previous view display
        /// </summary>
        private void ClearContainers()
        {
            //Destroy previous card bar objects
            for (int i = 0; i < cardsInDeckContainer.childCount; i++)
            {
                // Unity defers Destroy to the end of the frame, so childCount stays the same while
                // this loop runs and indexing by i reaches every child.
                Destroy(cardsInDeckContainer.GetChild(i).gameObject);
            }

            for (int i = 0; i < unlockedCardContainer.transform.childCount; i++)
            {
                Destroy(unlockedCardContainer.transform.GetChild(i).gameObject);
            }

            for (int i = 0; i < cardLockedContainer.transform.childCount; i++)
            {
                Destroy(cardLockedContainer.transform.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Clear all previous display and create the card list manager and the card deck manager
        /// </summary>
        public void ReloadContent()
        {
            // Cleared first, so a later OnEnable does not rebuild the lists a second time.
            hasToReload = false;
            ClearContainers();

            List<CardInfo> cardsLocked = new List<CardInfo>();
            int level = 0;
            foreach (CardInfo currentCardInfo in LocalDatabase.Instance.OrderedCards)
            {
                // Cards with no saved level count as level 1.
                if (!LocalDatabase.Instance.CardLevels.TryGetValue(currentCardInfo.Id, out level))
                {
                    level = 1;
                }

                // Locked cards are only collected here and built after the deck, so they go to
                // their own container. Deck cards are skipped so each card appears in one list
                // only.
                if (!LocalDatabase.Instance.IsCardUnlocked(currentCardInfo.Id))
                {
                    cardsLocked.Add(currentCardInfo);
                    continue;
                }

                if (LocalDatabase.Instance.IsCardInDeck(currentCardInfo.Id))
                {
                    continue;
                }
                // Unlocked bars are created in OrderedCards order; GetCardIndexInUnlockedCardsList
                // relies on this order to predict sibling indices.
                ShopCardBar cardBarUnlocked = Instantiate(prefabCardBar, unlockedCardContainer.transform, false);

                cardBarUnlocked.Init(currentCardInfo, level);
            }

            foreach (KeyValuePair<int, int> card in LocalDatabase.Instance.CardsInDeck)
            {
                // Each deck entry's value is used as the key into Cards. The deck bars follow the
                // dictionary's enumeration order.
                CardInfo currentCardInfo = LocalDatabase.Instance.Cards[card.Value];
                if (!LocalDatabase.Instance.CardLevels.TryGetValue(currentCardInfo.Id, out level))
                {
                    level = 1;
                }

                ShopCardBar cardBarInDeck = Instantiate(prefabCardBar, cardsInDeckContainer, false);
                cardBarInDeck.Init(currentCardInfo, level);
            }

            // The locked container and its separator are hidden when no card is locked; the
            // separator is optional.
            if (cardsLocked.Count > 0)
            {
                cardLockedContainer.gameObject.SetActive(true);

                if (cardLockedSeparator != null)
                    cardLockedSeparator.gameObject.SetActive(true);

                foreach (CardInfo currentCardInfo in cardsLocked)
                {
                    ShopCardBar cardBarLocked = Instantiate(prefabCardBar, cardLockedContainer.transform, false);
                    // Locked bars are built with level 0 and the extra false argument, whatever
                    // the level found in the first loop.
                    cardBarLocked.Init(currentCardInfo, 0, false);
                }
            }
            else
            {
                cardLockedContainer.gameObject.SetActive(false);
                if (cardLockedSeparator != null)
                    cardLockedSeparator.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Lerp to scroll rect position
        /// </summary>
        public IEnumerator ScrollToPosition(float finalPos, float timeToMove)
        {
            float timer = 0;
            float startPos = scrollRect.verticalNormalizedPosition;
            while (timer < timeToMove)
            {
                timer += Time.deltaTime;
                // Clamps t at 1 so the last frame cannot overshoot. For example, with timeToMove
                // 0.2 and frames of 0.05, t goes 0.25, 0.5, 0.75, 1.
                scrollRect.verticalNormalizedPosition = Mathf.Lerp(startPos, finalPos, Mathf.Min(timer / timeToMove, 1f));
                yield return null;
            }
            // Puts the exact target in place, also when timeToMove is zero or less and the loop
            // never runs.
            scrollRect.verticalNormalizedPosition = finalPos;
        }

        /// <summary>
        /// Call when selecting a card to see details and replacing one in the deck
        /// </summary>
        /// <param name="cardToSelect"></param>
        public void SelectCard(ShopCardBar cardToSelect)
        {
            // Taps during a swap animation are ignored, so a second swap cannot start before the
            // database update.
            if (!movementInProgress)
            {
                // In use-in-deck mode a tap chooses the card to swap with rather than opening
                // details.
                if (selectedCardAboveAll.IsSelectedToUseInDeck)
                {
                    if (currentSelectedCard != cardToSelect)
                    {
                        movementInProgress = true;
                        // Tapping a different card starts the swap. Tapping the selected card
                        // again only sends the overlay back to its bar.
                        GameManager.Instance.StartCoroutine(MoveCards(cardToSelect));
                    }
                    else
                    {
                        GameManager.Instance.StartCoroutine(selectedCardAboveAll.MoveTo(currentSelectedCard.transform.position, .2f));
                    }
                    // Either way the normal view is restored, which fades the unlocked and locked
                    // lists back in.
                    ShowCardsInDeckOnly(false);
                }
                else
                {
                    // Outside use-in-deck mode a tap simply selects the card and shows its
                    // overlay.
                    selectedCardAboveAll.Init(cardToSelect);
                    currentSelectedCard = cardToSelect;

                    //Check if he's inside the authorized field
                    Vector2 top = scrollRect.viewport.TransformPoint(scrollRect.viewport.InverseTransformPoint(currentSelectedCard.transform.position) - new Vector3(0, currentSelectedCard.rectTransform.sizeDelta.y * 1.5f, 0));
                    // Two test points are built in viewport space, one 1.5 card heights below the
                    // card and one 1/1.75 height above it. If either falls outside the viewport,
                    // the view scrolls so the overlay fits.
                    Vector2 bottom = scrollRect.viewport.TransformPoint(scrollRect.viewport.InverseTransformPoint(currentSelectedCard.transform.position) + new Vector3(0, currentSelectedCard.rectTransform.sizeDelta.y / 1.75f, 0));
                    if (!RectTransformUtility.RectangleContainsScreenPoint(scrollRect.viewport, top) || !RectTransformUtility.RectangleContainsScreenPoint(scrollRect.viewport, bottom))
                    {
                        // Adds two card heights of offset only when the lower test point is the
                        // one outside the viewport.
                        float upOrDown = !RectTransformUtility.RectangleContainsScreenPoint(scrollRect.viewport, top) ? currentSelectedCard.rectTransform.sizeDelta.y * 2 : 0;
                        // Converts the card's local height into a normalized scroll position
                        // counted from 1, the top. For example, with parent y -300, card y -100,
                        // no offset and a viewport height of 800, the result is 1 + (-400 / 800) =
                        // 0.5.
                        float newPos = 1f + (currentSelectedCard.transform.parent.localPosition.y + currentSelectedCard.transform.localPosition.y + upOrDown) / scrollRect.viewport.rect.height;
                        StartCoroutine(ScrollToPosition(newPos, .2f));
                    }
                }
            }
        }

        private IEnumerator MoveCards(ShopCardBar cardReplaced)
        {
            // The parent and sibling index are stored before the selected bar moves, so the
            // replaced bar can take its old slot.
            Transform currentSelectedCardParent = currentSelectedCard.transform.parent;
            int cardReplacedNewIndex = currentSelectedCard.transform.GetSiblingIndex();
            // Both bars show an empty slot while the overlays stand in for them during the
            // animation.
            currentSelectedCard.ShowEmptySlot(true);
            currentSelectedCard.transform.SetParent(cardReplaced.transform.parent);
            currentSelectedCard.transform.SetSiblingIndex(cardReplaced.transform.GetSiblingIndex());

            // When the selected card comes from the unlocked list, the replaced deck card goes
            // back into that list at its position in OrderedCards order, not at the selected bar's
            // old index.
            if (!LocalDatabase.Instance.IsCardInDeck(currentSelectedCard.CardInfo.Id))
            {
                cardReplacedNewIndex = GetCardIndexInUnlockedCardsList(cardReplaced.CardInfo.Id, currentSelectedCard.CardInfo.Id);
            }
            cardReplaced.ShowEmptySlot(true);

            cardReplaced.transform.SetParent(currentSelectedCardParent);
            cardReplaced.transform.SetSiblingIndex(cardReplacedNewIndex);
            movingCardAboveAll.Init(cardReplaced, false, false);
            selectedCardAboveAll.selectedPanel.SetActive(false);
            // Waits one frame before reading the reparented bars' positions as animation targets.
            yield return null;
            // The database is updated only when the selected overlay arrives, through the
            // callback, and the moving overlay is animated at the same time.
            GameManager.Instance.StartCoroutine(selectedCardAboveAll.MoveTo(currentSelectedCard.transform.position, .2f, true, () =>
            {
                OnReplaceCardInDeckMovementEnd(cardReplaced);
            }));
            GameManager.Instance.StartCoroutine(movingCardAboveAll.MoveTo(cardReplaced.transform.position, .2f));
        }

        private void OnReplaceCardInDeckMovementEnd(ShopCardBar cardReplaced)
        {
            currentSelectedCard.ShowEmptySlot(false);
            // The replaced card's deck index is read before any change, because the first
            // ReplaceCardInDeckAtIndex below can put that card id at another index.
            int indexOfCardReplaced = LocalDatabase.Instance.GetCardIndexInDeck(cardReplaced.CardInfo.Id);
            // For a swap inside the deck, the replaced card first takes the selected card's old
            // deck slot, then the selected card takes the replaced card's slot.
            if (LocalDatabase.Instance.IsCardInDeck(currentSelectedCard.CardInfo.Id))
            {
                int indexInDeckOfPreviouslyInDeckCard = LocalDatabase.Instance.GetCardIndexInDeck(currentSelectedCard.CardInfo.Id);
                LocalDatabase.Instance.ReplaceCardInDeckAtIndex(indexInDeckOfPreviouslyInDeckCard, cardReplaced.CardInfo.Id, false);
            }

            LocalDatabase.Instance.ReplaceCardInDeckAtIndex(indexOfCardReplaced, currentSelectedCard.CardInfo.Id, true);
            cardReplaced.ShowEmptySlot(false);
            // Clearing this lets SelectCard accept taps again.
            movementInProgress = false;
        }

        /// <summary>
        /// Use ordered cards list to retrieve the number of card present before the card to place in deck in the unlocked cards list
        /// </summary>
        private int GetCardIndexInUnlockedCardsList(int cardReplacedId, int cardToPlaceInDeck)
        {
            int cardReplacedIndex = LocalDatabase.Instance.GetCardIndexInOrderedList(cardReplacedId);
            int counter = 0;
            // Counts the cards ahead of the replaced card in OrderedCards that have a bar in the
            // unlocked list. That count is the sibling index the replaced bar should take.
            for (int i = 0; i < LocalDatabase.Instance.OrderedCards.Count && i < cardReplacedIndex; i++)
            {
                if (!LocalDatabase.Instance.IsCardUnlocked(LocalDatabase.Instance.OrderedCards[i].Id))
                {
                    continue;
                }
                // The card going into the deck is skipped because its bar has already left the
                // unlocked container. For example, with order A, B, C, D where B is locked, C is
                // in the deck, D is replaced and A is placed, every earlier card is skipped and
                // the index is 0.
                if (LocalDatabase.Instance.OrderedCards[i].Id == cardToPlaceInDeck || LocalDatabase.Instance.IsCardInDeck(LocalDatabase.Instance.OrderedCards[i].Id))
                {
                    continue;
                }
                counter++;
            }
            return Mathf.Max(0, counter);
        }

        /// <summary>
        /// Call to close card details window
        /// </summary>
        public void UnselectCurrentSelectedCard()
        {
            if (currentSelectedCard != null)
            {
                // Does nothing when no card is selected.
                currentSelectedCard.Unselect();
                if (selectedCardAboveAll.IsSelectedToUseInDeck)
                {
                    selectedCardAboveAll.selectedPanel.SetActive(false);
                    // In use-in-deck mode the overlay first flies back to its bar.
                    // currentSelectedCard stays set until OnUnselectEndMove runs.
                    GameManager.Instance.StartCoroutine(selectedCardAboveAll.MoveTo(currentSelectedCard.transform.position, .2f, true, OnUnselectEndMove));
                    ShowCardsInDeckOnly(false);
                }
                else
                {
                    selectedCardAboveAll.gameObject.SetActive(false);
                    currentSelectedCard = null;
                }
            }
        }

        /// <summary>
        /// Move animation from the replaced card to the position of the card put in the deck finished
        /// </summary>
        private void OnUnselectEndMove()
        {
            currentSelectedCard.ShowEmptySlot(false);
            currentSelectedCard = null;
        }

        /// <summary>
        /// Let the player choose a card to replace in the deck with the selected one, or show normal view
        /// </summary>
        public void ShowCardsInDeckOnly(bool _showOnlyDeck)
        {
            // The raycast catcher is active only while the deck-only view is shown.
            raycastCatcherWhenShowingDeck.SetActive(_showOnlyDeck);
            GameManager.Instance.StartCoroutine(FadeLists(!_showOnlyDeck));
        }

        /// <summary>
        /// Fade unlocked cards list and locked cards list
        /// </summary>
        private IEnumerator FadeLists(bool fadeIn)
        {
            float timer = 0;
            float time = .2F;
            // With fadeIn true the lists go from 0 to 1 while the hint text runs the other way,
            // from 1 to 0. The hint object is active only while the lists fade out.
            float startAlpha = fadeIn ? 0 : 1f;
            float finalAlpha = fadeIn ? 1 : 0f;
            chooseACardToReplaceText.alpha = startAlpha;
            chooseACardToReplaceText.gameObject.SetActive(!fadeIn);
            while (timer < time)
            {
                timer += Time.deltaTime;
                unlockedCardContainer.alpha = Mathf.Lerp(startAlpha, finalAlpha, Mathf.Min(timer / time, 1f));
                cardUnlockedSeparator.alpha = Mathf.Lerp(startAlpha, finalAlpha, Mathf.Min(timer / time, 1f));
                chooseACardToReplaceText.alpha = Mathf.Lerp(finalAlpha, startAlpha, Mathf.Min(timer / time, 1f));

                //If we show card in locked container
                if (cardLockedContainer.transform.childCount > 0)
                {
                    // Locked list alpha is changed only when the container has bars; an empty
                    // locked list was hidden by ReloadContent.
                    cardLockedContainer.alpha = Mathf.Lerp(startAlpha, finalAlpha, Mathf.Min(timer / time, 1f));
                    cardLockedSeparator.alpha = Mathf.Lerp(startAlpha, finalAlpha, Mathf.Min(timer / time, 1f));
                }
                yield return null;
            }
            // After the fade the lists take input only when visible, and the hint takes input only
            // in deck-only mode.
            unlockedCardContainer.blocksRaycasts = fadeIn;
            cardUnlockedSeparator.blocksRaycasts = fadeIn;
            chooseACardToReplaceText.blocksRaycasts = !fadeIn;

            if (!fadeIn)
            {
                scrollRect.verticalNormalizedPosition = 1f; //ScrollToTop
            }
            // Scrolling is turned off while only the deck is shown, after the view has been put
            // back at the top.
            scrollRect.enabled = fadeIn;
        }
    }
}
