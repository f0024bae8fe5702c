/*
 * Holds the player's saved progress and converts it to and from a SimpleJSON object. Scalar values
 * map to fixed keys. The two int-to-int dictionaries become nested objects keyed by the integer as
 * text. DeserializeFromJson reverses SerializeToJson key for key. The dictionaries are exposed by
 * reference, so callers such as the saver fill them in place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using SplashRoyale;

namespace SplashRoyale
{
    public class GameSnapshot : GameSnapshotBase
    {
        private const string PROPERTY_PLAYER_SOFT_CURRENCY = "soft_currency";
        private const string PROPERTY_PLAYER_HARD_CURRENCY = "hard_currency";
        private const string PROPERTY_PLAYER_VICTORIES = "player_victories";
        private const string PROPERTY_PLAYER_CARD_LEVELS = "player_card_levels";

        private const string PROPERTY_MATCHMAKER_RULE_INDEX = "mm_rule_index";
        private const string PROPERTY_MATCHMAKER_RULE_GAME_COUNT = "mm_rule_game_count";

        private const string PROPERTY_LAST_GAME_TIME = "last_game_time";

        private const string PROPERTY_GAMES_COUNT = "games_count";

        private const string PROPERTY_HARD_LEFT_TO_WIN = "hard_left_to_win";
        private const string PROPERTY_HARD_LEFT_TO_WIN_LAST_REFRESH_TIME = "hard_left_to_win_last_refresh_time";

        private const string PROPERTY_PLAYER_CARDS_IN_DECK = "player_cards_in_deck";

        public int SoftCurrency { get; set; }
        public int HardCurrency { get; set; }
        public int PlayerVictories { get; set; }
        public DateTime LastGameTime { get; set; }

        public int GamesCount { get; set; }

        public int HardLeftToWin { get; set; }
        public double HardLeftToWinLastRefreshTime { get; set; }

        private Dictionary<int, int> cardLevels = new Dictionary<int, int>();
        /// <summary>
        /// The getter returns the live dictionary and there is no setter, so it can only be edited
        /// in place.
        /// </summary>
        public Dictionary<int, int> CardLevels { get { return cardLevels; } }

        private Dictionary<int, int> cardsInDeck = new Dictionary<int, int>();
        public Dictionary<int, int> CardsInDeck { get { return cardsInDeck; } }

        public int MatchMakerRuleIndex { get; set; }
        public int MatchMakerCurrentRuleGameCount { get; set; }
      

        public override JSONClass SerializeToJson()
        {
            JSONClass json = new JSONClass();

            json[PROPERTY_PLAYER_VICTORIES] = new JSONData(PlayerVictories);
            json[PROPERTY_PLAYER_SOFT_CURRENCY] = new JSONData(SoftCurrency);
            json[PROPERTY_PLAYER_HARD_CURRENCY] = new JSONData(HardCurrency);

            json[PROPERTY_MATCHMAKER_RULE_INDEX] = new JSONData(MatchMakerRuleIndex);
            json[PROPERTY_MATCHMAKER_RULE_GAME_COUNT] = new JSONData(MatchMakerCurrentRuleGameCount);
          
            // Ticks exceed the int range, so the 64-bit value is written as a decimal string.
            json[PROPERTY_LAST_GAME_TIME] = new JSONData(LastGameTime.Ticks.ToString());

            json[PROPERTY_GAMES_COUNT] = new JSONData(GamesCount);
     
            json[PROPERTY_HARD_LEFT_TO_WIN] = new JSONData(HardLeftToWin);
            // The cast to int drops the fractional part, and values beyond the int range cannot be
            // stored; the reader uses AsInt to match.
            json[PROPERTY_HARD_LEFT_TO_WIN_LAST_REFRESH_TIME] = new JSONData((int)HardLeftToWinLastRefreshTime);

            JSONClass jsonPlayerCardLevels = new JSONClass();
            foreach (KeyValuePair<int, int> entry in cardLevels)
            {
                // JSON keys must be strings, so the int key is written as text; card 12 at level 3
                // becomes "12": 3.
                jsonPlayerCardLevels[entry.Key.ToString()] = new JSONData(entry.Value);
            }
            json[PROPERTY_PLAYER_CARD_LEVELS] = jsonPlayerCardLevels;

            JSONClass jsonCardsInDeck = new JSONClass();
            foreach (KeyValuePair<int, int> entry in cardsInDeck)
            {
                jsonCardsInDeck[entry.Key.ToString()] = new JSONData(entry.Value);
            }
            json[PROPERTY_PLAYER_CARDS_IN_DECK] = jsonCardsInDeck;


            return json;
        }

        public override void ClearSnapshot()
        {
            PlayerVictories = 0;
            SoftCurrency = 0;
            HardCurrency = 0;
            MatchMakerRuleIndex = 0;
            MatchMakerCurrentRuleGameCount = 0;
        
            // Resets to the current local time rather than to zero.
            LastGameTime = DateTime.Now;
            GamesCount = 0;

            HardLeftToWin = 0;
            HardLeftToWinLastRefreshTime = 0;
            

            cardLevels.Clear();
            cardsInDeck.Clear();
        }

        public override void DeserializeFromJson(JSONClass serialized)
        {
            // A null input leaves every field unchanged.
            if (serialized == null)
            {
                return;
            }

            PlayerVictories = serialized[PROPERTY_PLAYER_VICTORIES].AsInt;
            SoftCurrency = serialized[PROPERTY_PLAYER_SOFT_CURRENCY].AsInt;
            HardCurrency = serialized[PROPERTY_PLAYER_HARD_CURRENCY].AsInt;

            MatchMakerRuleIndex = serialized[PROPERTY_MATCHMAKER_RULE_INDEX].AsInt;
            MatchMakerCurrentRuleGameCount = serialized[PROPERTY_MATCHMAKER_RULE_GAME_COUNT].AsInt;
           
            long lastGameTicks;
            // A failed parse leaves 0; together with the range check this falls back to tick 0
            // instead of letting the DateTime constructor throw.
            long.TryParse(serialized[PROPERTY_LAST_GAME_TIME].Value, out lastGameTicks);
            if (lastGameTicks < 0 || lastGameTicks > DateTime.MaxValue.Ticks)
                lastGameTicks = 0;
            LastGameTime = new DateTime(lastGameTicks);

            GamesCount = serialized[PROPERTY_GAMES_COUNT].AsInt;

            HardLeftToWin = serialized[PROPERTY_HARD_LEFT_TO_WIN].AsInt;
            HardLeftToWinLastRefreshTime = serialized[PROPERTY_HARD_LEFT_TO_WIN_LAST_REFRESH_TIME].AsInt;


            JSONClass playerCardLevels = serialized[PROPERTY_PLAYER_CARD_LEVELS].AsObject;
            // Clearing before filling replaces the previous entries instead of merging with them.
            cardLevels.Clear();
            foreach (KeyValuePair<string, SimpleJSON.JSONNode> entry in playerCardLevels.getDico())
            {
                // int.Parse throws on a key that is not an integer.
                cardLevels[int.Parse(entry.Key)] = entry.Value.AsInt;
            }

            cardsInDeck.Clear();
            JSONClass jsonCardsInDeck = serialized[PROPERTY_PLAYER_CARDS_IN_DECK].AsObject;
            foreach (KeyValuePair<string, SimpleJSON.JSONNode> entry in jsonCardsInDeck.getDico())
            {
                cardsInDeck[int.Parse(entry.Key)] = entry.Value.AsInt;
            }
        }
    }
}
