/*
 * These tests cover the player's saved progress: the hard-currency-to-win refill and its timer,
 * save and reload on the same folder, the GameSnapshot JSON round trip, currency caps, deck
 * validation, and the collection, card details and menu tabs used through clicks. Most tests boot
 * to the main menu, act on Scene's components, then check both the database values and the texts
 * on screen. Bars, Deck and Saved read the shop's card bars in child order, the deck in slot
 * order, and a fresh snapshot of the refill state.
 */
using System;
using System.Linq;
using SimpleJSON;
using SplashRoyale;
using UnityEngine;
using Xunit;

public class ProgressTests : SceneTest
{
    [Fact]
    public void G9_Hard_currency_left_to_win_refills_over_time()
    {
        // A remote refill time of 10 s instead of an hour, so that refills come within the test
        JSONNode refillTime = RemoteSettingsManager.GetJSON("HARD_LEFT_TO_WIN_REFILL_TIME");
        // The shipped value is put back in finally even if Boot throws, because the remote
        // settings are static and later tests share them.
        string shipped = refillTime.Value;
        refillTime.Value = "10";
        try { Boot(); } finally { refillTime.Value = shipped; }
        HardLeftToWin hard = Scene.HardLeftToWin;
        // Right after boot the counter is full and no refill is pending, so the "more in" hint is
        // hidden.
        Assert.Equal("10/10 to win", hard.hardLeftToWinText.text);
        Assert.False(hard.moreInText.gameObject.activeSelf);

        hard.ConsumeHardLeftToWinAmount(8);     // as the end of a match does
        Host.Step();
        // Consuming 8 of 10 leaves 2, shows that each refill adds 5, and starts the 10 s
        // countdown.
        Assert.Equal("2/10 to win", hard.hardLeftToWinText.text);
        Assert.True(hard.moreInText.gameObject.activeSelf);
        Assert.Equal("+5 in", hard.moreInText.text);
        Assert.Equal("10s", hard.timer.globalText.text);
        Host.Run(5);
        Assert.Equal("5s", hard.timer.globalText.text);

        Host.Run(5.1f);
        // Past the 10 s period: 2 + 5 = 7, and the countdown starts again at 10s.
        Assert.Equal("7/10 to win", hard.hardLeftToWinText.text);
        Assert.Equal("10s", hard.timer.globalText.text);
        Host.Run(10.1f);
        // The next period would give 7 + 5 = 12, but the count stops at 10, and with nothing left
        // to refill the hint hides.
        Assert.Equal("10/10 to win", hard.hardLeftToWinText.text);
        Assert.False(hard.moreInText.gameObject.activeSelf);

        hard.ConsumeHardLeftToWinAmount(20);    // consumed down to zero, no further
        // Consuming 20 when 10 are left stops at 0 and does not go negative.
        Assert.Equal("0/10 to win", hard.hardLeftToWinText.text);
        Assert.Equal(0, hard.GetHardLeftToWin_RandomAmount());
        double now = TimeUtils.GetTimeStamp();  // a save a whole period and 6 s old: one refill, the 6 s kept
        hard.Load(new GameSnapshot { HardLeftToWin = 2, HardLeftToWinLastRefreshTime = now - 16 });
        hard.ComputeRefilledHard();
        Assert.Equal("7/10 to win", hard.hardLeftToWinText.text);
        // Only the elapsed whole period is used: the refresh time moves forward 10 s from now - 16
        // to now - 6. The precision of 3 decimals allows for rounding in the double timestamp.
        Assert.Equal(now - 6, Saved(hard).HardLeftToWinLastRefreshTime, 3);
        // 36 s is three whole periods, and 2 + 15 stops at 10.
        hard.Load(new GameSnapshot { HardLeftToWin = 2, HardLeftToWinLastRefreshTime = now - 36 });
        hard.ComputeRefilledHard();
        Assert.Equal("10/10 to win", hard.hardLeftToWinText.text);
    }

    [Fact]
    public void G10_Save_and_load()
    {
        Boot();
        LocalDatabase db = Scene.Database;
        // The totals asserted after the reboot, 70 soft and 25 hard, imply a start of 100 soft and
        // 5 hard: 100 - 30 and 5 + 20.
        db.DepositHardCurrency(20);
        db.WithdrawSoftCurrency(30);
        db.IncrementPlayerVictory();             // unlocks Squid Swarm (9)
        db.UpgradeCard(2);
        db.ReplaceCardInDeckAtIndex(0, 9, true);
        // Consuming 3 leaves 7 of 10, which reads back the same after the reboot.
        Scene.HardLeftToWin.ConsumeHardLeftToWinAmount(3);
        Host.Click(Scene.FightButton.gameObject);   // a match starts: games count, match maker, last game time
        Host.Step();

        // Reboot resets Host but keeps the save folder, so everything asserted from here on was
        // read back from the save.
        Reboot();
        db = Scene.Database;
        Assert.Equal(new[] { 70, 25, 1 }, new[] { db.PlayerSoftCurrency, db.PlayerHardCurrency, db.PlayerVictories });
        Assert.Equal(new[] { "70", "25", "1" }, new[] { Scene.SoftText.text, Scene.HardText.text, Scene.VictoriesText.text });
        // One upgrade takes card 2 from level 1 to level 2.
        Assert.Equal(2, db.CardLevels[2]);
        Assert.True(db.IsCardUnlocked(9));
        Assert.Equal(9, db.CardsInDeck[0]);
        Assert.Equal(GameConstants.DECK_SIZE, db.CardsInDeck.Count);
        Assert.Equal(1, Scene.Game.GamesCount);
        Assert.InRange((DateTime.UtcNow - Scene.Game.LastGameTime).TotalSeconds, 0, 60);
        GameSnapshot matchMaker = new GameSnapshot();
        Scene.MatchMaker.Save(matchMaker);
        Assert.Equal(1, matchMaker.MatchMakerCurrentRuleGameCount);
        Assert.Equal("7/10 to win", Scene.HardLeftToWin.hardLeftToWinText.text);
        Assert.Empty(Errors);
    }

    [Fact]
    public void The_snapshot_goes_to_json_and_back_and_reads_missing_keys_and_bad_ticks_as_zero()
    {
        // Nothing is booted here: GameSnapshot is tested on its own.
        GameSnapshot snapshot = new GameSnapshot
        {
            SoftCurrency = 70, HardCurrency = 25, PlayerVictories = 3, MatchMakerRuleIndex = 1, MatchMakerCurrentRuleGameCount = 2,
            GamesCount = 9, HardLeftToWin = 4, HardLeftToWinLastRefreshTime = 1700000000, LastGameTime = new DateTime(2024, 5, 1, 12, 0, 0),
        };
        snapshot.CardLevels[1] = 3;
        snapshot.CardLevels[11] = 1;
        snapshot.CardsInDeck[0] = 11;
        string json = snapshot.SerializeToJson().ToString();
        GameSnapshot back = new GameSnapshot();
        back.DeserializeFromJson(JSON.Parse(json).AsObject);
        // The JSON written again equals the first JSON, so every field survives the round trip.
        Assert.Equal(json, back.SerializeToJson().ToString());
        Assert.Equal(snapshot.LastGameTime, back.LastGameTime);
        Assert.Equal(3, back.CardLevels[1]);

        // Loading into the same object with only soft_currency resets every other field to zero
        // and empties both card dictionaries; nothing is kept from the earlier load.
        back.DeserializeFromJson(JSON.Parse("{\"soft_currency\":5}").AsObject);
        Assert.Equal(5, back.SoftCurrency);
        Assert.Equal(0, back.HardCurrency + back.GamesCount + back.HardLeftToWin + back.CardLevels.Count + back.CardsInDeck.Count);
        Assert.Equal(new DateTime(0), back.LastGameTime);
        // Negative ticks, text, one tick past DateTime.MaxValue and a number too big for a long
        // all read as DateTime(0) and do not throw.
        foreach (string ticks in new[] { "-3", "abc", "3155378976000000000", "99999999999999999999" })
        {
            back.DeserializeFromJson(JSON.Parse("{\"last_game_time\":\"" + ticks + "\"}").AsObject);
            Assert.Equal(new DateTime(0), back.LastGameTime);
        }
    }

    [Fact]
    public void Currencies_are_capped_at_their_max_with_the_excess_returned_and_never_withdrawn_when_short()
    {
        Boot();
        LocalDatabase db = Scene.Database;
        // From 100, adding 9990 gives 10090; the balance stops at 9999 and the 91 over is
        // returned. For hard currency, 5 + 9995 = 10000 returns 1.
        Assert.Equal(91, db.DepositSoftCurrency(9990));
        Assert.Equal(9999, db.PlayerSoftCurrency);
        Assert.Equal(1, db.DepositHardCurrency(9995));
        Assert.Equal(9999, db.PlayerHardCurrency);
        // A withdrawal larger than the balance returns false and changes nothing; withdrawing the
        // exact balance leaves 0, and the next withdrawal fails.
        Assert.False(db.WithdrawSoftCurrency(10000));
        Assert.False(db.WithdrawHardCurrency(10000));
        Assert.True(db.WithdrawHardCurrency(9999));
        Assert.False(db.WithdrawHardCurrency(1));
        Assert.Equal(new[] { 9999, 0 }, new[] { db.PlayerSoftCurrency, db.PlayerHardCurrency });
    }

    [Fact]
    public void A_deck_with_a_locked_card_or_the_wrong_size_is_rebuilt_from_unlocked_cards()
    {
        Boot();
        LocalDatabase db = Scene.Database;
        int[] rebuilt = { 1, 2, 3, 4, 5, 6, 7, 8 };
        GameSnapshot save = new GameSnapshot();
        // The save starts from the booted deck 1..8, and its slots are then edited.
        db.Save(save);
        for (int i = 0; i < GameConstants.DECK_SIZE; i++)
        {
            // 8 - i puts the same unlocked cards in reverse order; the deck is valid, so it is
            // kept as it is.
            save.CardsInDeck[i] = 8 - i;
        }
        db.Load(save);
        db.CheckDeckValidity();
        Assert.Equal(rebuilt.Reverse(), Deck(db));

        // Card 11 is still locked after boot, so the whole deck is rebuilt as 1..8 in order, not
        // just slot 3.
        save.CardsInDeck[3] = 11;
        db.Load(save);
        db.CheckDeckValidity();
        Assert.Equal(rebuilt, Deck(db));

        // Card 12 is locked, so the replacement is refused, the deck stays as it was and one error
        // is logged.
        db.ReplaceCardInDeckAtIndex(0, 12, true);
        Assert.Equal(rebuilt, Deck(db));
        Assert.Single(Errors);

        // Clearing the deck and filling one slot gives the wrong size, so the deck is rebuilt.
        save.CardsInDeck.Clear();
        save.CardsInDeck[0] = 8;
        db.Load(save);
        db.CheckDeckValidity();
        Assert.Equal(rebuilt, Deck(db));
    }

    [Fact]
    public void G11_Card_collection()
    {
        Boot();
        LocalDatabase db = Scene.Database;
        db.IncrementPlayerVictory();               // a won match unlocks Squid Swarm, outside the deck
        Host.PointerDown(Scene.CollectionTab.gameObject);
        Host.Step();
        CardShopWindow shop = Scene.CardShop;
        ShopCardBar[] deck = Bars(shop.cardsInDeckContainer);
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8 }, deck.Select(b => b.CardInfo.Id));
        ShopCardBar swarm = Assert.Single(Bars(shop.unlockedCardContainer.transform));
        Assert.Equal(9, swarm.CardInfo.Id);
        ShopCardBar[] locked = Bars(shop.cardLockedContainer.transform);
        Assert.Equal(new[] { 10, 11, 12 }, locked.Select(b => b.CardInfo.Id));
        Assert.Equal("Locked", locked[0].cardLevelText.text);

        Host.Click(swarm.gameObject);
        Host.Step();
        ShopCardBarSelected selected = shop.selectedCardAboveAll;
        Assert.True(selected.gameObject.activeSelf);
        Assert.Equal("Use", selected.buttonUseText.text);
        // Use puts the shop into deck-pick mode, with a raycast catcher over everything but the
        // deck once the 0.3 s animation has run.
        Host.Click(selected.buttonUse);
        Host.Run(0.3f);
        Assert.True(shop.raycastCatcherWhenShowingDeck.activeSelf);

        ShopCardBar shooter = deck[1];
        Host.Click(shooter.gameObject);
        Host.Run(0.5f);
        // Tapping the bar in slot 1 (card 2) swaps the two cards: card 9 goes into slot 1 and card
        // 2 back to the unlocked cards. Their bars change parents too, and the catcher turns off.
        Assert.Equal(9, db.CardsInDeck[1]);
        Assert.False(db.IsCardInDeck(2));
        Assert.Same(shop.cardsInDeckContainer, swarm.transform.parent);
        Assert.Same(shop.unlockedCardContainer.transform, shooter.transform.parent);
        Assert.False(shop.raycastCatcherWhenShowingDeck.activeSelf);

        Host.Click(deck[0].gameObject);
        Host.Step();
        Host.Click(selected.gameObject);                 // tapping the selected card unselects it
        Host.Step();
        Assert.False(selected.gameObject.activeSelf);
        Assert.False(deck[0].IsSelected);

        Host.Click(deck[0].gameObject);                  // the deck's first card moved onto its last
        Host.Step();
        Host.Click(selected.buttonUse);
        Host.Run(0.3f);
        Host.Click(deck[7].gameObject);
        Host.Run(0.5f);
        // deck still holds the original bars, so deck[7] is card 8, and swapping it with card 1
        // gives 8 in slot 0 and 1 in slot 7.
        Assert.Equal(new[] { 8, 9, 3, 4, 5, 6, 7, 1 }, Enumerable.Range(0, GameConstants.DECK_SIZE).Select(i => db.CardsInDeck[i]));
        Assert.Empty(Errors);
    }

    [Fact]
    public void G12_Card_details()
    {
        Boot();
        LocalDatabase db = Scene.Database;
        Assert.Equal(0, db.UpgradeCard(11));    // upgraded only once unlocked, and up to the max level
        // Five upgrades of card 2 return 2, 3, 4, 5, 5: level 5 is the highest, and the fifth call
        // leaves it there.
        Assert.Equal(new[] { 2, 3, 4, 5, 5 }, Enumerable.Range(0, 5).Select(i => db.UpgradeCard(2)));
        // Unlocking a card that is already unlocked keeps its level of 5.
        db.UnlockCard(2);
        Assert.Equal(5, db.CardLevels[2]);
        Host.PointerDown(Scene.CollectionTab.gameObject);
        Host.Step();
        CardsDetailsWindow details = Scene.CardDetails;
        ShowDetails(Bars(Scene.CardShop.cardsInDeckContainer)[0]);
        Assert.True(details.cardDetailsContent.activeSelf);
        // The attack text shows the current value followed, in green, by what the next level adds.
        Assert.Equal(new[] { "Squid Trio", "Level 1", "x3", "Ground", "25<color=green>+2.5</color>", "Upgrade for", "50" },
            new[] { details.cardNameText, details.cardLevelText, details.unitsCountTxt, details.unitsTargetTxt, details.attackValueTxt, details.upgradeText, details.currencyCost }.Select(t => t.text));

        Host.Click(details.upgradeButton.gameObject);
        Host.Run(1.1f);
        Assert.Equal(2, db.CardLevels[1]);
        // The first upgrade costs 50 soft, 100 - 50 = 50, and the next one costs 120.
        Assert.Equal("50", Scene.SoftText.text);
        Assert.Equal(new[] { "Level 2", "120" }, new[] { details.cardLevelText.text, details.currencyCost.text });

        Host.Click(details.upgradeButton.gameObject);   // 50 soft for 120: the bank opens
        Host.Step();
        // The refused upgrade leaves both the level and the soft currency unchanged.
        Assert.Equal(new[] { 2, 50 }, new[] { db.CardLevels[1], db.PlayerSoftCurrency });
        Assert.True(Scene.BankPanel.activeSelf);
        Assert.False(Scene.CollectionPanel.activeSelf);
        Assert.False(details.cardDetailsContent.activeSelf);

        Host.PointerDown(Scene.CollectionTab.gameObject);
        Host.Step();
        ShowDetails(Bars(Scene.CardShop.cardLockedContainer.transform).Single(b => b.CardInfo.Id == 11));
        Assert.Equal(new[] { "Sniper", "Unlock for", "10" }, new[] { details.cardNameText.text, details.upgradeText.text, details.currencyCost.text });
        Host.Click(details.upgradeButton.gameObject);   // 5 hard for 10: the bank opens
        Host.Step();
        Assert.True(Scene.BankPanel.activeSelf);
        Assert.False(db.IsCardUnlocked(11));

        db.DepositHardCurrency(5);
        Host.PointerDown(Scene.CollectionTab.gameObject);
        Host.Step();
        ShowDetails(Bars(Scene.CardShop.cardLockedContainer.transform).Single(b => b.CardInfo.Id == 11));
        Host.Click(details.upgradeButton.gameObject);
        Host.Step();
        Assert.True(db.IsCardUnlocked(11));
        // After the 5 deposited, the hard currency is 10, and unlocking spends all of it.
        Assert.Equal(0, db.PlayerHardCurrency);
        // Card 9 stays locked in this test, so the new card 11 is the only bar among the unlocked
        // cards.
        Assert.Equal(11, Assert.Single(Bars(Scene.CardShop.unlockedCardContainer.transform)).CardInfo.Id);
        Assert.False(details.cardDetailsContent.activeSelf);
        // Deck bar 1 is card 2, already at level 5: its button reads "Max level", and the details
        // show the max-level marker and no upgrade button.
        ShowDetails(Bars(Scene.CardShop.cardsInDeckContainer)[1]);
        Assert.Equal("Max level", Scene.CardShop.selectedCardAboveAll.buttonUpgradeOrUnlockText.text);
        Assert.True(details.maxLevelGo.activeSelf);
        Assert.False(details.upgradeButton.gameObject.activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void G13_Main_menu_tabs()
    {
        Boot();
        // The order is collection, fight, bank; the boot lands on fight.
        Assert.Equal(new[] { false, true, false }, Panels());
        Host.PointerDown(Scene.CollectionTab.gameObject);
        Host.Step();
        Assert.Equal(new[] { true, false, false }, Panels());
        Assert.False(Scene.Game.map.activeSelf);
        // The tab's animator bool "Highlighted" follows the selected tab and is cleared when
        // another tab is chosen.
        Assert.True(Scene.CollectionTab.GetComponent<Animator>().GetBool("Highlighted"));
        Host.PointerDown(Scene.BankTab.gameObject);
        Host.Step();
        Assert.Equal(new[] { false, false, true }, Panels());
        Assert.False(Scene.CollectionTab.GetComponent<Animator>().GetBool("Highlighted"));
        Host.PointerDown(Scene.FightTab.gameObject);
        Host.Step();
        Assert.Equal(new[] { false, true, false }, Panels());
        Assert.True(Scene.Game.map.activeSelf);
    }

    bool[] Panels()
    {
        // Panels keeps the same order as the asserts: collection, fight, bank.
        return new[] { Scene.CollectionPanel.activeSelf, Scene.FightPanel.activeSelf, Scene.BankPanel.activeSelf };
    }

    // The collection's card selected, then its details opened from the selected card's button
    void ShowDetails(ShopCardBar bar)
    {
        Host.Click(bar.gameObject);
        Host.Step();
        Host.Click(Scene.CardShop.selectedCardAboveAll.buttonUpgradeOrUnlock.gameObject);
        Host.Step();
    }

    static ShopCardBar[] Bars(Transform container)
    {
        // Children with no ShopCardBar are skipped, so a container's other children don't show up
        // as null entries.
        return Enumerable.Range(0, container.childCount).Select(i => container.GetChild(i).GetComponent<ShopCardBar>()).Where(b => b != null).ToArray();
    }

    static GameSnapshot Saved(HardLeftToWin hard)
    {
        // The refill state is read back by saving it into a new snapshot.
        GameSnapshot snapshot = new GameSnapshot();
        hard.Save(snapshot);
        return snapshot;
    }

    static int[] Deck(LocalDatabase db)
    {
        // CardsInDeck is keyed by slot; sorting by key gives slot order whatever order the
        // dictionary enumerates in.
        return db.CardsInDeck.OrderBy(p => p.Key).Select(p => p.Value).ToArray();
    }
}
