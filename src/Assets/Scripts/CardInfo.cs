using System.Collections.Generic;
using UnityEngine;

namespace SplashRoyale
{
    /// <summary>
    /// A card of the game: what it costs and which entities it spawns
    /// </summary>
    public class CardInfo : ScriptableObject
    {
        public int Id;
        public string Name;
        public int Cost;
        public GameConstants.CARD_TYPE Type;
        public Sprite Icon;

        [Tooltip("Entities spawned by the card, at their position relative to the drop point")]
        public List<EntityInfo> EntitiesPattern = new List<EntityInfo>();

        [Header("Progression")]
        public int maxLevel = 1;
        public int victoryRequired;
        public int hardPriceToUnlock;
    }
}
