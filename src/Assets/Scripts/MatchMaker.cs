/*
 * Chooses an AI difficulty profile for each match from an ordered list of rules and builds the AI
 * opponent's deck from the player's own cards. OnStartGame runs three steps in order: pick or
 * advance the rule, configure the AI from that rule's profile, then count the game and clear the
 * first-launch flag. The rule index and games played under it are persisted through Save and Load.
 * On the first game after launch, the time since the last game chooses between two set rules;
 * later, the min and max game counts and a coin flip decide when to move to the next rule.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace SplashRoyale {
    /// <summary>
    /// Serializable so rule lists can be edited in the inspector.
    /// </summary>
    [Serializable]
    public class MatchMakerRule{
        public ProfileAI profileAI;
        public int nbGameMin = 1; // Which AI Profile are we using? How many games ?
        public int nbGameMax = 3;
    }

    class MatchMaker : MonoBehaviour, IGameSaveDataHolder {

        public static MatchMaker Instance { get; private set; }

        [Header("Profile")]
        public MatchMakerRule[] rules;
        [Header("References")]
        public PlayerAi playerAI;

        /// <summary>
        /// Index into rules; kept below rules.Length by SetRule.
        /// </summary>
        private int currentProfileIndex = 0;
        private int gameCountInThisProfile;

        [Header("Player stop and replay")]
        public int minutesWithinRange = 60;
        public int profileToLoadWithoutRange = 0;
        public int profileToLoadWithinRange = 1;
        /// <summary>
        /// Cleared after the first OnStartGame, so the time check runs once per launch.
        /// </summary>
        private bool firstGameSinceLaunch = true;

        private string LogHeader { get { return "[<color=#cc00ff>" + this.GetType().Name + "</color>] "; } }

        void Awake()
        {
            Instance = this;
        }

        #region GameSave

        /// <summary>
        /// The snapshot must be a GameSnapshot or the cast throws.
        /// </summary>
        public void Save(GameSnapshotBase save)
        {
            ((GameSnapshot)save).MatchMakerRuleIndex = currentProfileIndex;
            ((GameSnapshot)save).MatchMakerCurrentRuleGameCount = gameCountInThisProfile;
        }

        public void Load(GameSnapshotBase save)
        {
            currentProfileIndex = ((GameSnapshot)save).MatchMakerRuleIndex;
            gameCountInThisProfile = ((GameSnapshot)save).MatchMakerCurrentRuleGameCount;
        }
        #endregion

        /// <summary>
        /// Order matters: the AI must be built from the rule chosen this game, and the count is
        /// increased only after.
        /// </summary>
        public void OnStartGame()
        {
            ProcessAnteRules();
            InitPlayerAi();
            ProcessPostRules();
        }

        /// <summary>
        /// When there are no previous games the first-launch branch is skipped and the normal count
        /// rules apply.
        /// </summary>
        void ProcessAnteRules()
        {
            // Fisrt game , more than 0 previous games exist, difference between last game and now greater than minutesWithinRange
            if(firstGameSinceLaunch && GameManager.Instance.GamesCount > 0)
            {
                Debug.Log(LogHeader + "First game since launch with previous games found, checking time");

                DateTime now = DateTime.UtcNow;

                // Example: with 60 minutes, a last game 30 minutes ago selects
                // profileToLoadWithinRange, 90 minutes ago selects profileToLoadWithoutRange.
                if(now <= GameManager.Instance.LastGameTime.AddMinutes(minutesWithinRange))
                {
                    Debug.Log(LogHeader + "Last game was within " + minutesWithinRange + " minutes, selecting rule " + profileToLoadWithinRange);
                    SetRule(profileToLoadWithinRange);
                }
                else {
                    Debug.Log(LogHeader + "Last game was without " + minutesWithinRange + " minutes, selecting rule " + profileToLoadWithoutRange);
                    SetRule(profileToLoadWithoutRange);
                }

                return;
            }
            Debug.Log(LogHeader + "Not first game since launch");
            // A loaded index at or beyond rules.Length would throw here.
            MatchMakerRule currentRule = rules[currentProfileIndex];
            // Example: min 1, max 3: after 0 games keep, after 3 advance, after 1 or 2 advance on
            // a 50 percent roll, since Random.Range(0, 2) returns 0 or 1.
            if (gameCountInThisProfile < currentRule.nbGameMin)
            {
                Debug.Log(LogHeader + "Minimum game count in this rule not reached, keeping this profile " + currentProfileIndex);
            }
            else if(gameCountInThisProfile >= currentRule.nbGameMax)
            {
                Debug.Log(LogHeader + "Maximum game count in this rule reached, next profile ");
                NextRule();
            } else {

                // We are within min max count. We chose a random value between 0 and 1 to chose
                if (UnityEngine.Random.Range(0, 2) == 1) // 1 in max value is excluded
                {
                    Debug.Log(LogHeader + "Game count within range min-max, random : next rule");
                    NextRule();
                } else
                    Debug.Log(LogHeader + "Game count within range min-max, random : keep rule");
            }
        }

        void ProcessPostRules()
        {

            gameCountInThisProfile++;
            firstGameSinceLaunch = false;
        }

        void NextRule()
        {
            // At the last rule this keeps the same index but still resets the count.
            SetRule(currentProfileIndex + 1);
        }

        /// <summary>
        /// Indices past the end clamp to the last rule; each call restarts the game count for the
        /// chosen rule.
        /// </summary>
        void SetRule(int index)
        {
            // Are we out of index
            if (index >= rules.Length)
                index = rules.Length - 1;
            currentProfileIndex = index;
            Debug.Log(LogHeader + "Current Profile Index : " + currentProfileIndex);
            gameCountInThisProfile = 0;
        }

        /// <summary>
        /// The AI receives every card the player has unlocked, plus some locked cards, with levels
        /// derived from the player's levels and the profile's deltas.
        /// </summary>
        void InitPlayerAi()
        {
            ProfileAI profile = rules[currentProfileIndex].profileAI;

            List<CardInfo> cardsInDeck                  = new List<CardInfo>();
            List<CardInfo> cardsOutOfDeck                = new List<CardInfo>();

            // Generate List of card for our AI

            // Add unlocked cards to our AI's deck
            foreach (CardInfo card in LocalDatabase.Instance.UnlockedCards.Values)
            {
                cardsInDeck.Add(card);
            }

            List<CardInfo> unusedLockedCards = new List<CardInfo>();
            // Generate a pool of all cards we can add
            foreach(CardInfo card in LocalDatabase.Instance.Cards.Values)
            {
                // The pool holds only cards the player has not unlocked.
                if (!LocalDatabase.Instance.UnlockedCards.ContainsKey(card.Id))
                    unusedLockedCards.Add(card);
            }

            playerAI.SpawnDelayMin                      = profile.minTimePickCardAI;
            playerAI.SpawnDelayMax                      = profile.maxTimePickCardAI;
            playerAI.RandomFlyingAI                     = profile.randomSendFlyingAI;

            // Refill time is set on GameManager rather than on the AI player.
            GameManager.Instance.aiRefillTime           = profile.aiRefillTime;

            ////////////////////////////////////////              Player lvl stuf            //////////////
            // Check if profile as locked cards

            int playerLockedCardCount                   = 0;

            // Draws up to lockedPlayerCardsCount distinct locked cards at random; stops early when
            // the pool runs out.
            for(int i = 0; i < profile.lockedPlayerCardsCount; i++)
            {
                if (unusedLockedCards.Count <= 0)
                    break;

                int index                               = UnityEngine.Random.Range(0, unusedLockedCards.Count);
                CardInfo selectedCard                   = unusedLockedCards[index];
                unusedLockedCards.RemoveAt(index);
                cardsOutOfDeck.Add(selectedCard);
                playerLockedCardCount++;
            }


            float globalPlayerIncreaseDelta             = profile.percentCardsAtFixedDelta / 100f;
            float globalPlayerRandomiseDelta            = profile.percentCardsRandomToDelta / 100f;
            // The random share is capped so both shares together never exceed 100 percent.
            globalPlayerRandomiseDelta                  = Mathf.Clamp(globalPlayerRandomiseDelta, 0, 1 - globalPlayerIncreaseDelta);

            // Counts truncate. Example: 10 cards at 30 percent fixed and 50 percent random give 3
            // and 5.
            int playerInDeckCardIncreaseCount           = (int)(cardsInDeck.Count * globalPlayerIncreaseDelta);
            int playerInDeckCardRandomiseCount          = (int)(cardsInDeck.Count * globalPlayerRandomiseDelta);

            List<CardInfo> fullCardList                 = new List<CardInfo>();

            foreach (CardInfo card in cardsInDeck)
                fullCardList.Add(card);
            foreach (CardInfo card in cardsOutOfDeck)
                fullCardList.Add(card);

            Dictionary<int, int> cardLevels             = new Dictionary<int, int>();

            // Cards are drawn in random order, so which cards receive the fixed or random boost is
            // random.
            while(fullCardList.Count > 0)
            {
                int cardInFullListIndex                 = UnityEngine.Random.Range(0, fullCardList.Count);
                CardInfo card                           = fullCardList[cardInFullListIndex];
                fullCardList.RemoveAt(cardInFullListIndex);

                int cardLevel                           = 1;

                // A card without a player level starts at 1.
                if (LocalDatabase.Instance.CardLevels.ContainsKey(card.Id))
                    cardLevel                           = LocalDatabase.Instance.CardLevels[card.Id];

                // Only unlocked cards get boosts; locked extra cards keep their base level.
                if (playerInDeckCardIncreaseCount       > 0 && cardsInDeck.Contains(card))
                {
                    cardLevel                           += profile.deltaPlayerLevel;
                    playerInDeckCardIncreaseCount--;
                }
                else if (playerInDeckCardRandomiseCount > 0 && cardsInDeck.Contains(card))
                {
                    // Range with an exclusive top gives 0 through deltaPlayerLevel inclusive.
                    cardLevel                           += UnityEngine.Random.Range(0, profile.deltaPlayerLevel + 1);
                    playerInDeckCardRandomiseCount--;
                }
                // Final levels stay between 1 and the card's maxLevel.
                cardLevel                               = Mathf.Clamp(cardLevel, 1, card.maxLevel);
                cardLevels[card.Id]                     = cardLevel;
            }

            Debug.Log("Loading AI with " + cardsInDeck.Count + " Cards with " + playerLockedCardCount + " Locked player cards");
            playerAI.GenerateDeckFromCards(cardsInDeck, cardsOutOfDeck, cardLevels);
        }
    }
}
