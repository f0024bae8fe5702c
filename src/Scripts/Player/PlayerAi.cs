/*
 * Drives a computer opponent that builds its own deck and hand, then plays cards on a randomized
 * timer. GenerateDeckFromCards has to run before the first spawning tick, because FixedUpdate
 * reads cardsInHand. Each time the delay runs out, the AI first tries to answer bottom-team flying
 * units with an anti-air unit card. Otherwise it plays a random hand card at a chosen position.
 * Every successful spawn goes through UseCardFromHand, which sends the card to the back of the
 * deck and draws the front one, and then through RemoveResources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SplashRoyale
{
    class PlayerAi : Player
    {
        /// <summary>
        /// Checked at the top of FixedUpdate; while it is false the AI neither spawns cards nor
        /// runs the base FixedUpdate.
        /// </summary>
        public bool isPlaying;

        public GameObject AlertArea;

        [Header("Prototype variables")]
        public float SpawnDelayMin;
        public float SpawnDelayMax;
        /// <summary>
        /// Divisor for answering a flying unit: each eligible unit is answered with a chance of 1
        /// in this value, so 5 gives 20%.
        /// </summary>
        public int RandomFlyingAI;
        private float SpawnDelay;

        /// <summary>
        /// Draw pile used as a queue: played cards join the back and draws come from index 0.
        /// </summary>
        private List<CardInfo> cardsInDeck;
        private List<CardInfo> cardsInHand;
        /// <summary>
        /// Set by GenerateDeckFromCards to the dictionary it is given, not a copy of it.
        /// </summary>
        public Dictionary<int, int> CardLevels { get; private set; }

        protected override void Start()
        {
            base.Start();

            // Init spawn delay
            SpawnDelay = UnityEngine.Random.Range(SpawnDelayMin, SpawnDelayMax);
        }

        /// <summary>
        /// Builds the deck in priority order: teasing cards first, then one anti-air unit if one is
        /// owned, then shuffled owned cards until DECK_SIZE is reached or the owned cards run out.
        /// The caller's ownedCards list is not changed, because OrderBy and ToList create a new
        /// list before any removal.
        /// </summary>
        public void GenerateDeckFromCards(List<CardInfo> ownedCards, List<CardInfo> teasingCards, Dictionary<int, int> cardLevels)
        {
            CardLevels = cardLevels;

            cardsInDeck = new List<CardInfo>();
            cardsInHand = new List<CardInfo>();

            // Randomize list
            ownedCards = ownedCards.OrderBy(x => UnityEngine.Random.value).ToList();
            
            // Teasing cards go first in the deck
            foreach (CardInfo card in teasingCards)
            {
                cardsInDeck.Add(card);
            }

            // Searched in the shuffled list, so when several cards qualify a random one is picked;
            // removing it afterwards stops the fill loop from adding it a second time.
            CardInfo flyingUnitKiller = GetFlyingUnitKiller(ownedCards);
            if (flyingUnitKiller != null)
            {
                cardsInDeck.Add(flyingUnitKiller);
                ownedCards.Remove(flyingUnitKiller);
            }

            // Fill the remaining cards of the deck
            while (cardsInDeck.Count < GameConstants.DECK_SIZE)
            {
                // Running out of owned cards ends filling early and leaves a deck shorter than
                // DECK_SIZE.
                if (ownedCards.Count == 0)
                    break;
                CardInfo cardInfo = ownedCards[0];
                cardsInDeck.Add(cardInfo);
                ownedCards.RemoveAt(0);
            }

            // Randomize the list
            cardsInHand = cardsInHand.OrderBy(x => UnityEngine.Random.value).ToList();

            // Give cards to hand from deck
            for (int i = GameConstants.HAND_SIZE-1; i >= 0; i--)
            {
                // Moves the first HAND_SIZE deck cards into the hand, walking from the highest
                // index down so each RemoveAt leaves the lower indices in place. With HAND_SIZE 4
                // the hand receives deck[3], deck[2], deck[1] and deck[0] in that order. The deck
                // must hold at least HAND_SIZE cards here.
                cardsInHand.Add(cardsInDeck[i]);
                cardsInDeck.RemoveAt(i);
            }
        }

        /// <summary>
        /// Returns the first unit card whose prefab can attack flying or all targets, or null; only
        /// the first entity of each card's pattern is checked.
        /// </summary>
        private CardInfo GetFlyingUnitKiller(List<CardInfo> ownedCards)
        {
            foreach(CardInfo card in ownedCards)
            {
                if(card.Type == GameConstants.CARD_TYPE.UNIT)
                {
                    Unit unitCard = (Unit) card.EntitiesPattern[0].entityPrefab;
                    if(unitCard.Attackable == GameConstants.UNIT_ATTACKABLE.FLYING || unitCard.Attackable == GameConstants.UNIT_ATTACKABLE.ALL)
                    {
                        return card;
                    }
                }
            }
            return null;
        }

        private void UseCardFromHand(CardInfo usedCard)
        {
            // The played card goes to the back before the draw, so if the deck is otherwise empty
            // the same card comes straight back into the hand.
            cardsInDeck.Add(usedCard);
            cardsInHand.Remove(usedCard);

            CardInfo drawnCard = cardsInDeck[0];
            cardsInDeck.RemoveAt(0);
            cardsInHand.Add(drawnCard);
        }


        protected override void  FixedUpdate()
        {
            // Returning before base.FixedUpdate also pauses the base player logic while the AI is
            // not playing or the game is stopped.
            if (!isPlaying || !GameManager.Instance.IsGameRunning)
                return;
            
            base.FixedUpdate();

            // Decrease spawn delay and spawn card if needed
            SpawnDelay = Mathf.Clamp(SpawnDelay - Time.deltaTime, 0f, 99f);
            // The delay counts down by the physics step and is clamped to 0..99; a delay of 2 with
            // a 0.02 step expires after 100 ticks.
            if (SpawnDelay <= 0)
            {
                SpawnDelay = UnityEngine.Random.Range(SpawnDelayMin, SpawnDelayMax);

                List<Unit> units = GameManager.Instance.GetUnits();

                CardInfo spawnCard = null;
                Unit friendNearUnit = null;
                Vector3 spawnPos = new Vector3(0, 0, 0);

                // Iterates a copy, so the loop is unaffected if the unit list changes while cards
                // are spawned.
                foreach (Unit unit in new List<Unit>(units))
                {
                    // Play against air units
                    if (unit.Team == GameConstants.ENTITY_TEAM.BOTTOM_TEAM && unit.Type == GameConstants.UNIT_TYPE.FLYING)
                    {
                        if (unit.assignedAI != null || String.Equals(unit.assignedAI, "null"))
                            continue;

                        if (UnityEngine.Random.Range(0, RandomFlyingAI) == 0)
                        {
                            foreach(CardInfo cardInfo in cardsInHand)
                            {
                                if(cardInfo.Type == GameConstants.CARD_TYPE.UNIT)
                                {
                                    if(HasEnoughResources(cardInfo))
                                    {
                                        Unit unitMinion = (Unit)cardInfo.EntitiesPattern[0].entityPrefab;
                                        if (unitMinion.Attackable == GameConstants.UNIT_ATTACKABLE.FLYING || unitMinion.Attackable == GameConstants.UNIT_ATTACKABLE.ALL)
                                        {
                                            spawnPos.x = unit.transform.position.x;
                                            // The answer spawns in line with the flying unit on x,
                                            // at a random depth between the top area and the top
                                            // border.
                                            spawnPos.z = UnityEngine.Random.Range(GameManager.Instance.TopArea.transform.position.z, Grid.Instance.ZTopBorder);
                                            unit.assignedAI = (Unit)SpawnCard(cardInfo, spawnPos);

                                            // The card is cycled and paid for only when SpawnCard
                                            // returned an entity, and the break stops after the
                                            // first suitable card either way. The outer loop goes
                                            // on, so one tick can answer several flying units.
                                            if (unit.assignedAI != null)
                                            {
                                                spawnCard = cardInfo;
                                                UseCardFromHand(cardInfo);
                                                RemoveResources(spawnCard.Cost);
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                    }  
                }

                // Fallback when no flying answer was spawned. The random card is picked without a
                // resource check, and nothing is used or paid unless SpawnCard returns an entity.
                if (spawnCard == null)
                {
                    // Select card to spawn
                    spawnCard = cardsInHand[UnityEngine.Random.Range(0, cardsInHand.Count)];

                    // 20% change to play the card near a bottom field
                    if(UnityEngine.Random.Range(0, 5) == 0)
                    {
                        // Keeps the last bottom-team unit at or below the board's z midpoint;
                        // borders of -10 and 10 give a midpoint of 0, so units with z above 0 are
                        // skipped.
                        foreach (Unit unit in units)
                        {
                            // Play near friend unit
                            if (unit.Team != GameConstants.ENTITY_TEAM.BOTTOM_TEAM)
                                continue;
                            if (unit.transform.position.z > (Grid.Instance.ZBottomBorder + Grid.Instance.ZTopBorder) / 2)
                                continue;                          

                            friendNearUnit = unit;
                        }
                    }

                    if (friendNearUnit != null)
                    {
                        // Play on near friend unit
                        float xPos = friendNearUnit.transform.position.x;
                        // Unit cards keep the top area's z; building and spell cards replace z
                        // below.
                        spawnPos = new Vector3(xPos, 0, GameManager.Instance.TopArea.transform.position.z);
                    }
                    else
                    {
                        // Play on random pos
                        spawnPos = new Vector3(UnityEngine.Random.Range(Grid.Instance.XLeftBorder, Grid.Instance.XRightBorder), 0, GameManager.Instance.TopArea.transform.position.z);
                    }

                    // Edit spawn pos if needed
                    if (spawnCard.Type == GameConstants.CARD_TYPE.BUILDING)
                    {
                        // Buildings go in a band below the top border whose depth is a fraction of
                        // the grid height; a height of 20 and a zone size of 0.25 give the top 5
                        // units of depth.
                        float buildingZoneMinZ = Grid.Instance.ZTopBorder - Grid.Instance.Height * GameConstants.BUILDING_SPAWN_ZONE_SIZE;
                        spawnPos.z = UnityEngine.Random.Range(buildingZoneMinZ, Grid.Instance.ZTopBorder);
                    }
                    else if (spawnCard.Type == GameConstants.CARD_TYPE.SPELL)
                    {
                        // Spells may land anywhere between the bottom and top borders.
                        spawnPos.z = UnityEngine.Random.Range(Grid.Instance.ZBottomBorder, Grid.Instance.ZTopBorder);
                    }


                    Entity spawnedInstance = SpawnCard(spawnCard, spawnPos);
                    if (spawnedInstance != null)
                    {
                        UseCardFromHand(spawnCard);
                        RemoveResources(spawnCard.Cost);
                    }
                }

            }
        }
    }
}
