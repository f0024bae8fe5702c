/*
 * Stores a GameSnapshot in Unity PlayerPrefs, one key per scalar field. Card levels and deck
 * entries use an index key holding the entry keys joined by ';', plus one prefixed key per entry.
 * Initialize has to run first, because it reads the last-save timestamp that sets ContainSave, and
 * Load reports failure until a save exists. Each per-field writer stamps the current UTC time and
 * flushes PlayerPrefs, and Save flushes once more at the end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SplashRoyale;
using UnityEngine;



public class UnityPlayerPrefGameSaver : IGameSaver
{
    /// <summary>
    /// Wraps the class name in a colour tag for the Unity console.
    /// </summary>
    private string LogHeader = "[<color=#cc00ff>" + typeof(UnityPlayerPrefGameSaver).Name + "</color>] ";

    private const string PREF_PLAYER_VICTORIES = "player_victories";
    private const string PREF_PLAYER_SOFT_CURRENCY = "player_soft_currency";
    private const string PREF_PLAYER_HARD_CURRENCY = "player_hard_currency";
    /// <summary>
    /// List of card ids joined by semicolons; the level of each id is stored under the level prefix
    /// followed by that id.
    /// </summary>
    private const string PREF_PLAYER_CARD_IDS = "player_card_ids";
    private const string PREF_PLAYER_CARD_LEVEL_PREFIX = "player_card_level_";
    private const string PREF_LAST_CACHE_SAVE_TIME = "last_cache_save_time";


    private const string PREF_MATCHMAKER_RULE_INDEX = "mm_rule_index";
    private const string PREF_MATCHMAKER_RULE_GAME_COUNT = "mm_rule_game_count";

    private const string PREF_LAST_GAME_TIME = "last_game_time";

    private const string PREF_GAMES_COUNT = "games_count";

    private const string PREF_HARD_LEFT_TO_WIN = "hard_left_to_win";
    private const string PREF_HARD_LEFT_TO_WIN_LAST_REFRESH_TIME = "hard_left_to_win_last_refresh_time";

    /// <summary>
    /// Same scheme for the deck: slot indexes joined by semicolons, with each slot's card id stored
    /// under the index prefix followed by the slot.
    /// </summary>
    private const string PREF_PLAYER_CARDS_IN_DECK_IDS = "player_cards_in_deck_ids";
    private const string PREF_PLAYER_CARD_IN_DECK_PREFIX = "player_card_in_deck_index_";

    public bool Initialized { get; private set; }

    public bool Initializing { get; private set; }

    /// <summary>
    /// True once a save timestamp exists, whether it was read at Initialize or written by any save
    /// step.
    /// </summary>
    public bool ContainSave { get; private set; }

    public DateTime LastSaveTime { get; private set; }

    public UnityPlayerPrefGameSaver()
    {

    }

    public void Initialize(string saveName)
    {
        // Repeated or re-entrant calls are ignored; saveName is not used.
        if (Initialized || Initializing)
            return;

        Initializing = true;
        Debug.Log(LogHeader + " Initializating");
        LoadLastCacheSaveTime();
        Initializing = false;
        Initialized = true;
    }

    public void Load(GameSnapshotBase loadTarget, IGameSaverOnLoad callback)
    {
        if (!ContainSave)
        {
            if (callback != null)
                callback(false, null);
            return;
        }

        // Only GameSnapshot targets work; any other type throws here.
        GameSnapshot saveToLoad = (GameSnapshot)loadTarget;

        // Load 
        saveToLoad.PlayerVictories = PlayerPrefs.GetInt(PREF_PLAYER_VICTORIES, 0);
        saveToLoad.SoftCurrency = PlayerPrefs.GetInt(PREF_PLAYER_SOFT_CURRENCY, 0);
        saveToLoad.HardCurrency = PlayerPrefs.GetInt(PREF_PLAYER_HARD_CURRENCY, 0);

        saveToLoad.MatchMakerRuleIndex = PlayerPrefs.GetInt(PREF_MATCHMAKER_RULE_INDEX, 0);
        saveToLoad.MatchMakerCurrentRuleGameCount = PlayerPrefs.GetInt(PREF_MATCHMAKER_RULE_GAME_COUNT, 0);

        saveToLoad.GamesCount = PlayerPrefs.GetInt(PREF_GAMES_COUNT, 0);

        saveToLoad.HardLeftToWin = PlayerPrefs.GetInt(PREF_HARD_LEFT_TO_WIN, 0);
        // Parsed with the invariant culture, matching Save, so the decimal separator round-trips
        // whatever the device locale.
        saveToLoad.HardLeftToWinLastRefreshTime = double.Parse(PlayerPrefs.GetString(PREF_HARD_LEFT_TO_WIN_LAST_REFRESH_TIME, "0"), CultureInfo.InvariantCulture);

        // A non-numeric stored value makes long.Parse throw.
        saveToLoad.LastGameTime = new DateTime(long.Parse(PlayerPrefs.GetString(PREF_LAST_GAME_TIME, "0")));
       
        // Cards levels
        string cardIds = PlayerPrefs.GetString(PREF_PLAYER_CARD_IDS, string.Empty);
        // The dictionaries are not cleared first, so entries already in the target stay unless
        // they are overwritten.
        if (cardIds != null && cardIds.Length > 0)
        {
            string[] ids = cardIds.Split(';');
            foreach( string cardIdString in ids)
            {
                int cardId = 0;
                // Ids that fail to parse are logged and skipped without stopping the load.
                if(!int.TryParse(cardIdString, out cardId))
                {
                    Debug.LogWarning(LogHeader + " Failed to parse card id : " + cardIdString);
                }
                else
                {
                    int level = PlayerPrefs.GetInt(PREF_PLAYER_CARD_LEVEL_PREFIX + cardId, 0);
                    // Levels of 0 or below drop the card, and that includes the default 0 returned
                    // for a missing key.
                    if (level <= 0)
                        continue;                    
                    saveToLoad.CardLevels[cardId] = level;
                }
            }
        }

        // Card deck
        string cardIndexesInDeck = PlayerPrefs.GetString(PREF_PLAYER_CARDS_IN_DECK_IDS, string.Empty);
        if (cardIndexesInDeck != null && cardIndexesInDeck.Length > 0)
        {
            string[] indexes = cardIndexesInDeck.Split(';');
            foreach (string cardIndexString in indexes)
            {
                int cardIndex = 0;
                if (!int.TryParse(cardIndexString, out cardIndex))
                {
                    Debug.LogWarning(LogHeader + " Failed to parse card index : " + cardIndexString);
                }
                else
                {
                    int cardId = PlayerPrefs.GetInt(PREF_PLAYER_CARD_IN_DECK_PREFIX + cardIndex, 0);

                    // A missing or non-positive card id leaves that slot out.
                    if (cardId <= 0)
                        continue;
                    saveToLoad.CardsInDeck[cardIndex] = cardId;
                }               
            }
        }


        if (callback != null)
        {
            callback(true, loadTarget);
        }
    }

    public void Save(GameSnapshotBase save, IGameSaverOnSave callback)
    {
        SavePlayerVictories(((GameSnapshot)save).PlayerVictories);
        SaveSoftCurrency(((GameSnapshot)save).SoftCurrency);
        SaveHardCurrency(((GameSnapshot)save).HardCurrency);

        PlayerPrefs.SetInt(PREF_MATCHMAKER_RULE_INDEX, ((GameSnapshot)save).MatchMakerRuleIndex);
        PlayerPrefs.SetInt(PREF_MATCHMAKER_RULE_GAME_COUNT, ((GameSnapshot)save).MatchMakerCurrentRuleGameCount);

        PlayerPrefs.SetInt(PREF_GAMES_COUNT, ((GameSnapshot)save).GamesCount);

        PlayerPrefs.SetInt(PREF_HARD_LEFT_TO_WIN, ((GameSnapshot)save).HardLeftToWin);
        PlayerPrefs.SetString(PREF_HARD_LEFT_TO_WIN_LAST_REFRESH_TIME, ((GameSnapshot)save).HardLeftToWinLastRefreshTime.ToString(CultureInfo.InvariantCulture));
        
        PlayerPrefs.SetString(PREF_LAST_GAME_TIME, ((GameSnapshot)save).LastGameTime.Ticks.ToString());

        // CardLevels
        string cardIds = string.Empty;
        foreach(KeyValuePair<int, int> cardSave in ((GameSnapshot)save).CardLevels)
        {
            // Builds the list without a leading separator; keys 3, 7 and 12 give "3;7;12".
            cardIds += (cardIds.Length > 0 ? ";" + cardSave.Key : cardSave.Key.ToString());           
            SaveCardLevel(cardSave.Key, cardSave.Value);
        }
        // Entries removed from the snapshot keep their old prefixed keys but drop out of this
        // list, so Load no longer reads them.
        PlayerPrefs.SetString(PREF_PLAYER_CARD_IDS, cardIds);

        // Deck
        string cardIndexesInDeck = string.Empty;
        foreach (KeyValuePair<int, int> cardDeckInSave in ((GameSnapshot)save).CardsInDeck)
        {
            cardIndexesInDeck += (cardIndexesInDeck.Length > 0 ? ";" + cardDeckInSave.Key : cardDeckInSave.Key.ToString());
            SaveCardInDeck(cardDeckInSave.Key, cardDeckInSave.Value);
        }
        PlayerPrefs.SetString(PREF_PLAYER_CARDS_IN_DECK_IDS, cardIndexesInDeck);
        PlayerPrefs.Save();

        if(callback != null)
        {
            callback(true);
        }
    }


    /// <summary>
    /// Text under the timestamp key that is not a number makes long.Parse throw here.
    /// </summary>
    private void LoadLastCacheSaveTime()
    {
        string lastSaveTicksString = PlayerPrefs.GetString(PREF_LAST_CACHE_SAVE_TIME, string.Empty);
        if(!string.IsNullOrEmpty(lastSaveTicksString))
        {
            ContainSave = true;
            LastSaveTime = new DateTime(long.Parse(lastSaveTicksString));
            Debug.Log(LogHeader + " Local save found : " + "Date=[" + LastSaveTime + "]");
        }
        else
        {
            ContainSave = false;
            Debug.Log(LogHeader + " Local save not found");
        }
    }

    private void SaveSoftCurrency(int playerSoftCurrency)
    {
        PlayerPrefs.SetInt(PREF_PLAYER_SOFT_CURRENCY, playerSoftCurrency);
        UpdateSaveCacheTime();
    }

    private void SaveHardCurrency(int playerHardCurrency)
    {
        PlayerPrefs.SetInt(PREF_PLAYER_HARD_CURRENCY, playerHardCurrency);
        UpdateSaveCacheTime();
    }

    private void SavePlayerVictories(int playerVictories)
    {
        PlayerPrefs.SetInt(PREF_PLAYER_VICTORIES, playerVictories);
        UpdateSaveCacheTime();
    }

    private void SaveCardLevel(int cardId, int level)
    {
        PlayerPrefs.SetInt(PREF_PLAYER_CARD_LEVEL_PREFIX+cardId, level);
        UpdateSaveCacheTime();
    }

    private void SaveCardInDeck(int cardIndex, int cardId)
    {
        PlayerPrefs.SetInt(PREF_PLAYER_CARD_IN_DECK_PREFIX+cardIndex, cardId);
        UpdateSaveCacheTime();
    }

    private void UpdateSaveCacheTime()
    {
        // Stored as UTC ticks; ContainSave becomes true as soon as any field is written.
        DateTime currentTime = DateTime.UtcNow;
        string lastSaveTimeString = currentTime.Ticks.ToString();
        PlayerPrefs.SetString(PREF_LAST_CACHE_SAVE_TIME, lastSaveTimeString);
        LastSaveTime = currentTime;
        ContainSave = true;

        PlayerPrefs.Save();
    }
}
