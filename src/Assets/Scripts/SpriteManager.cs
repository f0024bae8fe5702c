/*
 * Keeps the sprite and material references for the UI in one scene object, reached through
 * Instance. The product getters return a pack sprite by index.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class is used in order to reference all the sprites we use
/// </summary>
namespace SplashRoyale
{
    public class SpriteManager : MonoBehaviour
    {
        public static SpriteManager Instance;

        [Header("Health Bar")]
        public Sprite HealthBar;
        public Sprite HealthBarOpponent;

        [Header("Background sprites")]
        public Sprite greenBackground;
        public Sprite redBackground;

        [Header("Card Background sprites")]
        public Sprite cardRedBackground;
        public Sprite cardGrayBackground;

        [Header("Currency sprites")]
        public Sprite softCurrency;
        public Sprite hardCurrency;
        [Header("Currency pack sprites")]
        public List<Sprite> softCurrencyPacks;
        public List<Sprite> hardCurrencyPacks;

        [Header("Material")]
        public Material grayScaleUIMaterial;


        void Awake()
        {
            //Singleton
            if (Instance == null)
            {
                // The first instance to run Awake is kept, and any later one destroys its whole
                // GameObject at once.
                Instance = this;
            }
            else
            {
                DestroyImmediate(this.gameObject);
            }
        }

        /// <summary>
        /// Retrieve Sprite with sprite index
        /// </summary>
        public Sprite GetSoftProductSpriteWithIndex(int spriteIndex)
        {
            // Returns null when the index is at or beyond the list count, for example index 3 in a
            // list of 3. A negative index makes the List indexer throw.
            if (softCurrencyPacks.Count > spriteIndex)
            {
                return softCurrencyPacks[spriteIndex];
            }
            return null;
        }

        /// <summary>
        /// Retrieve Sprite with sprite index
        /// </summary>
        public Sprite GetHardProductSpriteWithIndex(int spriteIndex)
        {
            // Applies the same bounds rule as the soft-currency getter, for the hard-currency pack
            // list.
            if (hardCurrencyPacks.Count > spriteIndex)
            {
                return hardCurrencyPacks[spriteIndex];
            }
            return null;
        }
    }
}
