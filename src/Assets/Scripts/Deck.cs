using System.Collections.Generic;
using UnityEngine;

namespace SplashRoyale
{
    /// <summary>
    /// The player's deck during a game: the cards in hand and the queue of the next ones
    /// </summary>
    public class Deck : MonoBehaviour
    {
        List<CardInfo> cardsInDeck = new List<CardInfo>();

        public void DrawCardsInHandAndDeck()
        {
            PlayerHuman player = GameManager.Instance.Player;
            foreach (Card oldCard in player.HandParent.GetComponentsInChildren<Card>(true))
            {
                Destroy(oldCard.gameObject);
            }

            cardsInDeck = LocalDatabase.Instance.GetRandomizeCardsInDeckInfo();
            for (int i = 0; i < GameConstants.HAND_SIZE && cardsInDeck.Count > 0; i++)
            {
                Card card = Instantiate(GameManager.Instance.CardPrefab, player.HandParent);
                card.Init(cardsInDeck[0]);
                cardsInDeck.RemoveAt(0);
            }
            ShowNextCard();
        }

        // The played card goes to the back of the deck, the next one takes its place in the hand
        public void UseCard(Card card)
        {
            cardsInDeck.Add(card.CardInfo);
            card.Init(cardsInDeck[0]);
            cardsInDeck.RemoveAt(0);
            ShowNextCard();
        }

        void ShowNextCard()
        {
            PlayerHuman player = GameManager.Instance.Player;
            if (cardsInDeck.Count == 0)
                return;

            player.NextCardImage.sprite = cardsInDeck[0].Icon;
            player.NextCardCost.text = cardsInDeck[0].Cost.ToString();
        }
    }
}
