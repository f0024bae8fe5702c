/*
 * Holds one side's team, splash colour, score and a fractional resource pool kept between 0 and
 * GameConstants.RESOURCE_MAX, and spends it to spawn cards. Spending checks whole resources only:
 * the pool is floored before comparing with a card's cost.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

namespace SplashRoyale {
class Player : MonoBehaviour
    {
        public GameConstants.ENTITY_TEAM    Team;
        public GameConstants.SplashColor    SplashColor;

        [SerializeField] protected float    Resources;
        public float Score;

        public Deck Deck;

        protected virtual void Start()
        {
            this.Score                      = 0;
            this.Resources                  = 0;
        }

        protected virtual void FixedUpdate() { }

        // Hidden stuff

        public int GetResourceInt()
        {
            // Example: 4.7 resources floors to 4.
            return Mathf.FloorToInt(Resources);
        }

        public virtual void AddResources(float value)
        {
            // Negative values can lower resources but never below 0.
            Resources                       = Mathf.Clamp(Resources + value, 0, GameConstants.RESOURCE_MAX);
        }

        public virtual bool RemoveResources(float value)
        {
            // Rejects without change rather than clamping; no upper clamp is needed when removing.
            if(Resources - value            < 0)
                return false;

            Resources                       -= value;
            return true;
        }

        public virtual void SetResources(float value)
        {
            Resources                       = Mathf.Clamp(value, 0, GameConstants.RESOURCE_MAX);
        }

        public Entity SpawnCard(CardInfo card, Vector3 pos)
        {
            Entity entity                   = null;            

            // Example: 4.7 resources and cost 5 fails here and spawns nothing.
            if(!HasEnoughResources(card))
                return null;

            entity                          = GameManager.Instance.AddUnit(Team, card, pos);

            // The cost is deducted only after GameManager has been asked to add the unit.
            RemoveResources(card.Cost);
            return entity;
        }

        public bool HasEnoughResources(CardInfo card)
        {
            return GetResourceInt()         >= card.Cost;
        }
    }
}
