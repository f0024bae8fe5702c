/*
 * Asset holding AI tuning numbers; the two percentages are limited to 0–100 in the Inspector, and
 * the timing and random fields have defaults.
 */
using UnityEngine;

namespace SplashRoyale
{
    public class ProfileAI : ScriptableObject
    {
        public int deltaPlayerLevel;
        public int lockedPlayerCardsCount;

        [Range(0,100)]
        public int percentCardsAtFixedDelta = 50;
        [Range(0, 100)]
        public int percentCardsRandomToDelta = 50;

        public float minTimePickCardAI = 2f;
        public float maxTimePickCardAI = 5f;

        public int randomSendFlyingAI = 5;
        public float aiRefillTime = 1f;
    }
}
