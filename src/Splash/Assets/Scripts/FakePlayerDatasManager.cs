/*
 * Picks an opponent's name and country at random from a fixed list of eight.
 */
using UnityEngine;

namespace SplashRoyale
{
    /// <summary>
    /// The opponents the AI plays as
    /// </summary>
    public static class FakePlayerDatasManager
    {
        static readonly FakePlayerData[] opponents =
        {
            new FakePlayerData("InkMaster", "FR"),
            new FakePlayerData("SplatKing", "US"),
            new FakePlayerData("Tintenfisch", "DE"),
            new FakePlayerData("Pulpo_Loco", "ES"),
            new FakePlayerData("Calamaro", "IT"),
            new FakePlayerData("Ikasumi", "JP"),
            new FakePlayerData("PaintRush", "GB"),
            new FakePlayerData("Borrao", "BR"),
        };

        public static FakePlayerData GetRandomOpponent()
        {
            // The integer Random.Range excludes its upper bound, so the index runs from 0 to
            // Length - 1 and each entry has the same chance.
            return opponents[Random.Range(0, opponents.Length)];
        }
    }
}
