/*
 * Keeps the player's data in memory: the card catalogue keyed by id, unlocked cards with their
 * levels, the deck as slot-to-card-id pairs, soft and hard currency, and victory count. Initialize
 * builds the catalogue from the inspector list and must finish before Load or any lookup by id,
 * since those index the catalogue directly. Most methods that change state call
 * GameSaveManager.Save right away, while Save and Load copy the same fields to and from a
 * GameSnapshot. A card counts as unlocked once it has an entry in both the unlocked map and the
 * level map, and every writer here updates the two together.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SplashRoyale {
    /// <summary>
    /// Acts as a save-data holder, so GameSaveManager can ask it to fill or read a snapshot.
    /// </summary>
    class LocalDatabase : MonoBehaviour, IGameSaveDataHolder
    {
        public static LocalDatabase Instance  { get; private set; }                               // Singleton accessor

        

        [Header("Soft Currency")]
        [SerializeField] private int startSoftCurrency                                      = 100;
        [SerializeField] private int maxSoftCurrency                                        = 9999;
        [Header("Hard Currency")]
        [SerializeField] private int startHardCurrency                                      = 5;
        [SerializeField] private int maxHardCurrency                                        = 9999;

        [Header("Others")]
        [SerializeField] private List<CardInfo> orderedCards                                = new List<CardInfo>();   // For inspector purpose
        
        /// <summary>
        /// Filled only by RoutineInitialize; empty until then.
        /// </summary>
        private Dictionary<int, CardInfo> mapedCards                                        = new Dictionary<int, CardInfo>();                      // All card
        private Dictionary<int, CardInfo> mapedUnlockedCard                                 = new Dictionary<int, CardInfo>();                      // Card the player unlocked

        /// <summary>
        /// Presence of a key with a level of 1 or more means the card is unlocked.
        /// </summary>
        private Dictionary<int, int> mapedCardLevels                                        = new Dictionary<int, int>();                           // Level of each unlocked card
        /// <summary>
        /// Keys are deck slot indices starting at 0, values are card ids.
        /// </summary>
        private Dictionary<int, int> mapedCardsInDeck                                       = new Dictionary<int, int>();                           // Deck the player has

        private string LogHeader { get { return "[<color=#cc00ff>" + this.GetType() + "</color>] "; } }
        private IEnumerator routineInit;
        private bool initialized;                                                       // Is the database initialized
        private int playerSoftCurrency;
        private int playerHardCurrency;
        private int playerVictories;
        private bool saveInCloud;
        private System.DateTime lastSaveCloudTime;
        private bool saveInCache;
        private System.DateTime lastSaveCacheTime;

        void Awake()
        {
            // Every instance overwrites the static; starting currencies here are replaced by Load
            // when a save exists.
            Instance            = this;

            playerSoftCurrency  = startSoftCurrency;
            playerHardCurrency  = startHardCurrency;
        }

        void OnDestroy()
        {
           
        }

        public void Initialize()
        {
            // A non-null routine means initialization is under way, so a repeated call is ignored.
            if (routineInit != null)
                return;

            GameManager.Instance.StartCoroutine(routineInit = RoutineInitialize());
        }

        /// <summary>
        /// The body has no yield before its end, so mapping finishes during the StartCoroutine call
        /// and routineInit is null again when Initialize returns.
        /// </summary>
        IEnumerator RoutineInitialize()
        {
            initialized     = false;

            Debug.Log(LogHeader + " Mapping cards");

            for(int ic = 0; ic < orderedCards.Count; ic++)                              // Map all cards into cardid->cardInfo
            {
                CardInfo card = orderedCards[ic];

                // Negative ids are skipped with a warning and never enter the catalogue.
                if(card.Id < 0)
                {
                    Debug.LogWarning("Card ID invalid : " + card.Id + " (name=" + card.name + ")");
                    continue;
                }

                // For a duplicated id the first card in list order wins; later ones are skipped.
                if(mapedCards.ContainsKey(card.Id))
                {
                    Debug.LogWarning("Card ID already exist : " + card.Id);
                    continue;
                }

                mapedCards[card.Id] = card;
            }

            initialized     = true;
            routineInit     = null;
            yield break;
        }

        /// <summary>
        /// True only while RoutineInitialize is running.
        /// </summary>
        public bool Initializing                { get { return routineInit != null; } }
        public bool Initialized                 { get { return initialized; } }

        public List<CardInfo> OrderedCards      { get { return orderedCards; } }
        public Dictionary<int, CardInfo> Cards  { get { return mapedCards; } }                          // Card id into card info
        public Dictionary<int, CardInfo> UnlockedCards
        {
            get { return mapedUnlockedCard; }
        } // Card id into card info. As long as the user has a card unlocked its in the deck         
        public Dictionary<int, int> CardLevels  { get { return mapedCardLevels; } }                     // Card id -> level
        public Dictionary<int, int> CardsInDeck { get { return mapedCardsInDeck; } }                    // Card index in deck (gameobject) -> Card id


        /// <summary>
        /// Searches the slot values one by one, so cost grows with deck size.
        /// </summary>
        public bool IsCardInDeck(int cardID)
        {
            if (!mapedCardsInDeck.ContainsValue(cardID))
                return false;

            return true;
        }

        public bool IsCardUnlocked(int cardID)
        {
            if (!mapedUnlockedCard.ContainsKey(cardID))
                return false;

            return true;
        }

        // Unlock a card at level 1 if not already unlocked
        public void UnlockCard(int cardId)
        {
            // Unknown ids are rejected before any state changes.
            if(!mapedCards.TryGetValue(cardId, out CardInfo card))
            {
                Debug.LogWarning("Card not found");
                return;
            }
            
            if(mapedCardLevels.TryGetValue(cardId, out int level) && level >= 1)            // Card already unlocked, cannot unlock card
                return;

            // Both maps are written together so IsCardUnlocked and the level lookups agree.
            level                   = 1;

            mapedUnlockedCard[cardId]  = card;
            mapedCardLevels[cardId] = level;

            GameSaveManager.Instance.Save();
        }

        // Upgrade a unlocked card
        public int UpgradeCard(int cardId)
        {
            // Returns 0 when the card is unknown or not yet unlocked, otherwise the resulting
            // level.
            if (!mapedCards.TryGetValue(cardId, out CardInfo card))
            {
                Debug.LogWarning("Card not found");
                return 0;
            }

            if (!mapedCardLevels.TryGetValue(cardId, out int level))                        // Cannot upgrade without unlocking card first
            {
                Debug.LogWarning("Card not unlocked, cannot level up");
                return 0;
            }

            // Example: level 3 with maxLevel 3 warns and returns 3 without saving.
            if(level >= card.maxLevel)
            {
                Debug.LogWarning("Card already max level");
                return level;
            }

            level++;
            mapedCardLevels[cardId]     = level;
            mapedUnlockedCard[cardId]   = card;

            GameSaveManager.Instance.Save();
            return level;
        }

        public int PlayerSoftCurrency           { get { return playerSoftCurrency; } }
        public int PlayerHardCurrency           { get { return playerHardCurrency; } }
        public int PlayerVictories              { get { return playerVictories; } }

        /// <summary>
        /// Victory is saved before unlocks are checked, and the list returned holds only cards
        /// unlocked by this call.
        /// </summary>
        public List<CardInfo> IncrementPlayerVictory()
        {
            playerVictories++;
            GameSaveManager.Instance.Save();
            return CheckUnlockedCards();
        }

        public List<CardInfo> CheckUnlockedCards()
        {
            List<CardInfo> newCards = new List<CardInfo>();
            foreach (CardInfo cardInfo in mapedCards.Values)
            {
                int level = 0;
                // A card with no level entry keeps level 0 here.
                mapedCardLevels.TryGetValue(cardInfo.Id, out level);
                // Only cards with no hard price unlock for free from victories. Example: 3
                // victories, victoryRequired 3, hard price 0 unlocks at level 1.
                if (level <= 0 && PlayerVictories >= cardInfo.victoryRequired && cardInfo.hardPriceToUnlock <= 0)
                {
                    level = 1;

                    mapedCardLevels[cardInfo.Id] = level;
                    mapedUnlockedCard[cardInfo.Id] = cardInfo;

                    newCards.Add(cardInfo);

                    Debug.Log(LogHeader + " unlocking Card, Name=[" + cardInfo.Name + "] Level=[" + level + "]");
                    // Saves once per card unlocked, inside the loop.
                    GameSaveManager.Instance.Save();
                }
            }

            return newCards;
        }

        public int GetCardIndexInOrderedList(int cardToFindId)
        {
            int index = 0;
            foreach (CardInfo cardInfo in orderedCards)
            {
                if (cardInfo.Id == cardToFindId)
                    return index;
                index++;
            }

            // When the id is absent the result equals orderedCards.Count, one past the last index.
            return index;
        }
        
        public int GetCardIndexInDeck(int cardId)
        {
            foreach (KeyValuePair<int, int> entry in mapedCardsInDeck)
            {
                if (entry.Value == cardId)
                {
                    return entry.Key;
                }
            }

            // A card not in the deck also yields 0, the same as slot 0.
            return 0;
        }

        public List<CardInfo> GetRandomizeCardsInDeckInfo()
        {
            List<CardInfo> result = new List<CardInfo>();

            foreach (int cardId in mapedCardsInDeck.Values)
            {
                // Each deck id must exist in the catalogue or the indexer throws; a repeated id
                // appears twice.
                result.Add(mapedCards[cardId]);
            }

            // Sorting by a fresh random key per card shuffles the list.
            return result.OrderBy(x => Random.value).ToList();
        }

        public void ReplaceCardInDeckAtIndex(int index, int newCardId, bool save)
        {
            if(!IsCardUnlocked(newCardId))
            {
                Debug.LogError("Trying to add an not unlocked card in deck");
                return;
            }
            // The slot index is not checked against the deck size, so any key may be added.
            mapedCardsInDeck[index] = newCardId;
            // Passing false lets a caller change several slots and save once.
            if (save) GameSaveManager.Instance.Save();
        }

        public void CheckDeckValidity()
        {
            bool reset = false;
            // A deck is valid only with exactly DECK_SIZE slots, all holding unlocked cards.
            if(mapedCardsInDeck.Count != GameConstants.DECK_SIZE)
            {
                reset = true;
            } else
            {
                foreach(KeyValuePair<int, int> kvp in mapedCardsInDeck)
                {
                    if(!IsCardUnlocked(kvp.Value))
                    {
                        reset = true;
                        break;
                    }
                }
            }
            // if deck invalid, reset
            if (reset)
            {
                // invalid deck
                Debug.Log(LogHeader + "CheckDeckValidity:: resetDefaultDeck");
                mapedCardsInDeck.Clear();
                int[] cardIds = Cards.Keys.ToArray();
                // Refills slots 0, 1, 2 and so on with unlocked cards in catalogue key order; with
                // fewer unlocked cards than DECK_SIZE the deck stays short.
                for(int i = 0;mapedCardsInDeck.Count < GameConstants.DECK_SIZE && i < cardIds.Length; i++)
                {
                    if(IsCardUnlocked(cardIds[i]))
                        mapedCardsInDeck.Add(mapedCardsInDeck.Count, cardIds[i]);
                }

                // Saves only when the deck was rebuilt.
                GameSaveManager.Instance.Save();
            }
        }

        /// <summary>
        /// Example: holding 9990 with max 9999 and depositing 20 gives 10010, stores 9999 and
        /// returns 11.
        /// </summary>
        public int DepositSoftCurrency(int amount)                                  // Return ex-cedant currency
        {
            int newPlayerCurrency     = playerSoftCurrency + amount;
            int diff                = newPlayerCurrency - this.maxSoftCurrency;

            diff                    = Mathf.Max(0, diff);

            // A negative amount below the current balance stores 0 and returns 0.
            playerSoftCurrency            = Mathf.Clamp(newPlayerCurrency, 0, this.maxSoftCurrency);
            GameSaveManager.Instance.Save();
            return diff;
        }

        public int DepositHardCurrency(int amount)                                  // Return ex-cedant currency
        {
            int newPlayerCurrency = playerHardCurrency + amount;
            int diff = newPlayerCurrency - this.maxHardCurrency;

            diff = Mathf.Max(0, diff);

            playerHardCurrency = Mathf.Clamp(newPlayerCurrency, 0, this.maxHardCurrency);
            GameSaveManager.Instance.Save();
            return diff;
        }

        /// <summary>
        /// An insufficient balance returns false and leaves the currency unchanged.
        /// </summary>
        public bool WithdrawSoftCurrency(int amount)
        {
            if (playerSoftCurrency < amount)
                return false;

            playerSoftCurrency -= amount;
            GameSaveManager.Instance.Save();
            return true;
        }

        /// <summary>
        /// Same test as WithdrawSoftCurrency without taking anything.
        /// </summary>
        public bool CheckSoftCurrency(int amount)
        {
            if (playerSoftCurrency < amount)
                return false;

            return true;
        }

        public bool WithdrawHardCurrency(int amount)
        {
            if (playerHardCurrency < amount)
                return false;

            playerHardCurrency -= amount;
            GameSaveManager.Instance.Save();
            return true;
        }
        public bool CheckHardCurrency(int amount)
        {
            if (playerHardCurrency < amount)
                return false;

            return true;
        }

        /// <summary>
        /// The snapshot must be a GameSnapshot or the cast throws.
        /// </summary>
        public void Save(GameSnapshotBase snapshot)
        {
            ((GameSnapshot)snapshot).PlayerVictories    = PlayerVictories;
            ((GameSnapshot)snapshot).SoftCurrency       = PlayerSoftCurrency;
            ((GameSnapshot)snapshot).HardCurrency       = PlayerHardCurrency;
            

            // Keys are only written, so entries already in the snapshot but absent here remain in
            // it.
            foreach (KeyValuePair<int, int> entry in CardLevels)
            {
                ((GameSnapshot)snapshot).CardLevels[entry.Key]  = entry.Value;
            }

            foreach (KeyValuePair<int, int> entry in CardsInDeck)
            {
                ((GameSnapshot)snapshot).CardsInDeck[entry.Key] = entry.Value;
            }
        }

        /// <summary>
        /// Requires Initialize to have run: each saved level indexes the catalogue and throws for
        /// an id it lacks.
        /// </summary>
        public void Load(GameSnapshotBase save)
        {
            Debug.Log(LogHeader + " Loading data from the game save");
            playerVictories = ((GameSnapshot)save).PlayerVictories;
            playerSoftCurrency = ((GameSnapshot)save).SoftCurrency;
            playerHardCurrency = ((GameSnapshot)save).HardCurrency;
            // Clearing first makes the loaded save replace, not merge with, the current cards and
            // deck.
            mapedUnlockedCard.Clear();
            mapedCardLevels.Clear();
            mapedCardsInDeck.Clear();


            foreach (KeyValuePair<int, int> entry in ((GameSnapshot)save).CardLevels)
            {
                // Unlocked cards are rebuilt from the saved levels, not saved separately.
                mapedUnlockedCard[entry.Key]  = mapedCards[entry.Key];
                mapedCardLevels[entry.Key] = entry.Value;
            }

            foreach (KeyValuePair<int, int> entry in ((GameSnapshot)save).CardsInDeck)
            {
                mapedCardsInDeck[entry.Key] = entry.Value;
            }
        }
    }
}
