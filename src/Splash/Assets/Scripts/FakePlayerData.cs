using System;

namespace SplashRoyale
{
    /// <summary>
    /// Name and country of an opponent shown to the player
    /// </summary>
    [Serializable]
    public class FakePlayerData
    {
        public string pseudo;
        public string countryCode;

        public FakePlayerData(string pseudo, string countryCode)
        {
            this.pseudo = pseudo;
            this.countryCode = countryCode;
        }
    }
}
