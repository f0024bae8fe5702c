using System;

namespace SplashRoyale
{
    /// <summary>
    /// Stats multipliers of a card level, and the soft currency cost to reach it
    /// </summary>
    [Serializable]
    public class CardLevelInfo
    {
        public float DamageMultiplier = 1f;
        public float HealthMultiplier = 1f;
        public int Cost;
    }
}
