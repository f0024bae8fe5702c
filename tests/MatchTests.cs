/*
 * MatchScene gives the match tests a started match and helpers to read it. StartMatch boots,
 * subscribes to the splat counter's callback so each team's painted cells land in bottomPaint and
 * topPaint, clicks Fight and sets whether the AI plays. MatchTests then checks boot, match start,
 * card play, the AI's answers, combat, paint, end-of-match rewards and the return to the menu.
 * Game time is advanced with Host.Step, Host.Run or RunUntil. Paint figures change only when
 * CountPaint drains the score enumerator, so each check counts first and reads after.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using SplashRoyale;
using Xunit;
using TEAM = SplashRoyale.GameConstants.ENTITY_TEAM;

/// <summary>A match in the example's scene, and what the match tests look at.</summary>
public abstract class MatchScene : SceneTest
{
    /// <summary>
    /// Both stay at -1 until the first score callback.
    /// </summary>
    protected int bottomPaint = -1, topPaint = -1;

    protected void StartMatch(bool aiPlays = true)
    {
        Boot();
        Scene.Splat.Subscribe((total, bottom, top) => { bottomPaint = bottom; topPaint = top; });
        Host.Click(Scene.FightButton.gameObject);
        Host.Step();
        // The AI flag is set after one frame, once the match has started.
        Scene.Ai.isPlaying = aiPlays;
    }

    protected CardInfo CardNamed(string name)
    {
        // First throws if no card has that name, so a misspelt card fails the test at once.
        return Scene.Cards.First(c => c.Name == name);
    }

    protected List<CardInfo> AiHand()
    {
        // Reads the AI's private hand by reflection; the returned list is the AI's own list
        // object, not a snapshot.
        return (List<CardInfo>)typeof(PlayerAi).GetField("cardsInHand", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Scene.Ai);
    }

    protected Unit[] Units(TEAM team)
    {
        return Scene.Game.GetUnits().Where(u => u.Team == team).ToArray();
    }

    /// <summary>
    /// The limit is in game seconds, since Time.time advances with each step. done() is returned so
    /// the caller can assert with a scene description.
    /// </summary>
    protected static bool RunUntil(Func<bool> done, float seconds)
    {
        for (float end = Time.time + seconds; !done() && Time.time < end;)
        {
            Host.Step();
        }
        return done();
    }

    // Counts the painted cells as the game does at the end of a match
    protected void CountPaint()
    {
        var scores = Scene.Splat.UpdateScores();
        // Draining the enumerator in one go runs the whole count at once, instead of spread over
        // frames.
        while (scores.MoveNext()) { }
    }

    protected void EndByTimer()
    {
        // Almost no time left, then up to 5 game seconds for the end screen to appear.
        Scene.Timer.Seconds = 0.02f;
        Assert.True(RunUntil(() => Scene.EndGame.gameObject.activeSelf, 5), Scene.Describe());
    }

    protected static int Amount(Text text)
    {
        // Strips the size tags before parsing, so "<size=80>30</size>" gives 30.
        return int.Parse(text.text.Replace("<size=80>", "").Replace("</size>", ""));
    }
}

/// <summary>The match jobs (G1-G8), driven through the example's scene.</summary>
public class MatchTests : MatchScene
{
    [Fact]
    public void G1_Boot()
    {
        // Boot(false) leaves the loading screen up, so its progress can be watched.
        Boot(false);
        Assert.True(Scene.LoadingScreen.IsActive());
        float fill = 0;
        // Up to 30 game seconds, with a real millisecond per frame for background loading, keeping
        // the highest fill seen.
        for (float end = Time.time + 30; Scene.LoadingScreen.IsActive() && Time.time < end; Thread.Sleep(1))
        {
            Host.Step();
            fill = Math.Max(fill, Scene.LoadingScreen.loadingBarFiller.fillAmount);
        }
        Assert.False(Scene.LoadingScreen.IsActive());
        Assert.True(Scene.FightPanel.activeInHierarchy, Scene.Describe());
        Assert.True(fill > 0.9f);
        Assert.True(Scene.Database.Initialized);
        Assert.Equal(12, Scene.Database.Cards.Count);
        Assert.Equal(Enumerable.Range(1, 8), Scene.Database.UnlockedCards.Keys.OrderBy(id => id));
        Assert.Equal(GameConstants.DECK_SIZE, Scene.Database.CardsInDeck.Count);
        // A fresh player starts with 100 soft, 5 hard and no victories.
        Assert.Equal(new[] { "100", "5", "0" }, new[] { Scene.SoftText.text, Scene.HardText.text, Scene.VictoriesText.text });
        Assert.Empty(Errors);
    }

    [Fact]
    public void G2_Start_a_match()
    {
        // The AI does not play, so only the player's resources and the timer change.
        StartMatch(aiPlays: false);
        Assert.True(Scene.GameUi.activeSelf);
        Assert.False(Scene.MainMenu.gameObject.activeSelf);
        int[] hand = Scene.HandCards.Select(c => c.CardInfo.Id).ToArray();
        Assert.Equal(GameConstants.HAND_SIZE, hand.Distinct().Count());
        Assert.All(hand, id => Assert.True(Scene.Database.IsCardInDeck(id)));
        Assert.NotEqual("", Scene.Player.NextCardCost.text);
        Assert.NotEqual("", Scene.GameUi.transform.Find("OpponentName").GetComponent<Text>().text);
        Assert.Equal(Scene.Profiles[0].minTimePickCardAI, Scene.Ai.SpawnDelayMin);
        Assert.Equal(Scene.Profiles[0].aiRefillTime, Scene.Game.aiRefillTime);
        Assert.Equal(8, Scene.Ai.CardLevels.Count);
        Assert.Equal(1, Scene.Game.GamesCount);

        Host.Run(2.1f);
        // After 2.1 seconds of a two-minute match the timer shows 1:58.
        Assert.Equal("1:58", Scene.Timer.Display.text);
        Assert.Equal("4", Scene.Player.ResourceText.text);
        Host.Run(8.1f);
        Assert.Equal(8, Scene.Player.GetResourceInt());
        Assert.Equal(7, Scene.Ai.GetResourceInt());   // the AI profile's refill: 0.8 of the player's
        Assert.False(Scene.Game.refillSpeedAcceleratedFeedback.activeSelf);

        Scene.Timer.Seconds = 20;                     // under 30 seconds: twice as fast, up to the max
        Host.Run(1);
        Assert.True(Scene.Game.refillSpeedAcceleratedFeedback.activeSelf);
        Assert.Equal(9, Scene.Player.GetResourceInt());
        Host.Run(2);
        Assert.Equal("10", Scene.Player.ResourceText.text);
        Assert.Equal(GameConstants.RESOURCE_MAX, Scene.Player.GetResourceInt());
        Assert.Empty(Errors);
    }

    [Fact]
    public void G3_Play_a_card()
    {
        StartMatch(aiPlays: false);
        Card card = Scene.HandCards.First(c => c.CardInfo.Cost <= 3 && c.CardInfo.Type == GameConstants.CARD_TYPE.UNIT);
        CardInfo info = card.CardInfo;
        string next = Scene.Player.NextCardCost.text;

        Host.Drag(card.gameObject, new Vector2(540, 170));   // onto the hand, not the arena
        Assert.Empty(Scene.Game.GetUnits());
        // A drop onto the hand spawns nothing and spends nothing.
        Assert.Equal(3, Scene.Player.GetResourceInt());

        Host.Drag(card.gameObject, Scene.ScreenPoint(2, 3));
        Host.Step();
        Unit[] units = Units(TEAM.BOTTOM_TEAM);
        Assert.Equal(info.EntitiesPattern.Count, units.Length);
        Assert.All(units, u => Assert.Equal(-7.2f, u.transform.position.z, 2));   // the unit spawn zone's edge
        Assert.Equal(3 - info.Cost, Scene.Player.GetResourceInt());
        // The cost text shown as next before the play is now on the played slot.
        Assert.Equal(next, card.CostText.text);   // the next card took its place

        Card dear = Scene.HandCards.First(c => c.CardInfo.Cost > Scene.Player.GetResourceInt());
        Host.Drag(dear.gameObject, Scene.ScreenPoint(0, -7));
        Assert.Equal(units.Length, Scene.Game.GetUnits().Count);
        Assert.True(Scene.Game.AlertMessage.gameObject.activeSelf);
        // A card costing more than what is left spawns nothing, whether dragged or spawned
        // directly, and the resources stay as they were.
        Assert.Null(Scene.Player.SpawnCard(dear.CardInfo, new Vector3(0, 0, -7.5f)));
        Assert.Equal(units.Length, Scene.Game.GetUnits().Count);
        Assert.Equal(3 - info.Cost, Scene.Player.GetResourceInt());
        Assert.Empty(Errors);
    }

    [Fact]
    public void G4_The_AI_plays_its_cards()
    {
        StartMatch();
        Scene.Ai.RandomFlyingAI = 1;   // the AI answers every flying unit it can afford to, not one in 3 at random
        Host.Run(2.1f);
        // After 2.1 seconds the player can afford the bats.
        Assert.NotNull(Scene.Player.SpawnCard(CardNamed("Bat Pair"), new Vector3(-3, 0, -7.5f)));
        Unit[] bats = Units(TEAM.BOTTOM_TEAM);
        // Waits until one bat has a top-team unit assigned to it, taken here as the card played to
        // kill it.
        Assert.True(RunUntil(() => bats.Any(b => b.assignedAI != null), 8), Scene.Describe());
        Unit killer = bats.First(b => b.assignedAI != null).assignedAI;
        Assert.Equal(TEAM.TOP_TEAM, killer.Team);
        Assert.NotEqual(GameConstants.UNIT_ATTACKABLE.GROUND, killer.Attackable);
        float played = Units(TEAM.TOP_TEAM).Average(u => u.transform.position.x);   // the killer card, played at a bat's x
        Assert.Contains(bats, b => Mathf.Abs(b.transform.position.x - played) < 0.01f);

        // Changes the shared prefabs, so every unit card can only be hit on the ground.
        foreach (CardInfo card in Scene.Cards.Where(c => c.Type == GameConstants.CARD_TYPE.UNIT))
        {
            ((Unit)card.EntitiesPattern[0].entityPrefab).Attackable = GameConstants.UNIT_ATTACKABLE.GROUND;
        }
        Scene.MatchMaker.OnStartGame();   // an AI owning no card that hits flying units: its hand is dealt from its other cards
        Assert.DoesNotContain(null, AiHand());
        // Six more seconds of play with that hand must log no error.
        Host.Run(6);
        Assert.Empty(Errors);
    }

    [Fact]
    public void G5_Combat()
    {
        StartMatch(aiPlays: false);
        Scene.Player.SetResources(GameConstants.RESOURCE_MAX);
        Scene.Ai.SetResources(GameConstants.RESOURCE_MAX);
        // The two towers stand at x = 2 and x = -2; the catapult below is aimed at the first one's
        // position.
        Unit towerHit = (Unit)Scene.Ai.SpawnCard(CardNamed("Ink Tower"), new Vector3(2, 0, 3));
        Unit towerMissed = (Unit)Scene.Ai.SpawnCard(CardNamed("Ink Tower"), new Vector3(-2, 0, 3));
        Scene.Player.SpawnCard(CardNamed("Squid Trio"), new Vector3(0, 0, -7));
        Scene.Ai.SpawnCard(CardNamed("Squid Trio"), new Vector3(0, 0, 0));
        Host.Run(1.1f);
        Scene.Player.SpawnCard(CardNamed("Catapult"), towerHit.transform.position);
        Host.Run(1);
        // By now the player's units have moved forward past z = -6.5, and the AI's moving units
        // have crossed below z = -0.5.
        Assert.All(Units(TEAM.BOTTOM_TEAM), u => Assert.True(u.transform.position.z > -6.5f));
        Assert.All(Units(TEAM.TOP_TEAM).Where(u => u.Type != GameConstants.UNIT_TYPE.BUILDING), u => Assert.True(u.transform.position.z < -0.5f));
        Host.Run(1.5f);
        Assert.Equal(400 - 80, towerHit.Health);   // the catapult struck around its target only
        Assert.Equal(400, towerMissed.Health);

        bool aimed = false;
        Unit[] all = Scene.Game.GetUnits().ToArray();
        // aimed latches once any ink ball has a target. The wait ends when that has happened and
        // any unit has been destroyed, which Unity's == reports as null.
        Assert.True(RunUntil(() => (aimed |= Scene.Game.GetInkBalls().Any(b => b.Target != null)) && all.Any(u => u == null), 12), Scene.Describe());
        Assert.Empty(Errors);
    }

    [Fact]
    public void G6_Paint()
    {
        StartMatch(aiPlays: false);
        Scene.Player.SetResources(GameConstants.RESOURCE_MAX);
        Scene.Ai.SetResources(GameConstants.RESOURCE_MAX);
        Scene.Player.SpawnCard(CardNamed("Catapult"), new Vector3(0, 0, 4));
        Host.Run(3);
        CountPaint();
        // The catapult's hits paint over 100 bottom cells and none of the top team's.
        Assert.True(bottomPaint > 100, "bottom " + bottomPaint);
        Assert.Equal(0, topPaint);

        int spell = bottomPaint;
        Scene.Ai.SpawnCard(CardNamed("Squid Duo"), new Vector3(3, 0, 7.5f));
        Host.Run(3);
        CountPaint();
        Assert.True(topPaint > 0);
        // The AI's squids at z = 7.5 add top paint without removing any bottom paint.
        Assert.Equal(spell, bottomPaint);
        Assert.Empty(Errors);
    }

    [Fact]
    public void G7_End_of_match()
    {
        StartMatch(aiPlays: false);
        Host.Run(2.1f);
        Scene.Player.SpawnCard(CardNamed("Bat Pair"), new Vector3(0, 0, -7.5f));
        // The bats end the match within 12 seconds, with the cup shown and a victory flag on a
        // player unit.
        Assert.True(RunUntil(() => !Scene.Game.IsGameRunning, 12), Scene.Describe());
        Assert.True(Scene.Game.cup.activeSelf);
        Assert.Contains(Units(TEAM.BOTTOM_TEAM), u => u.transform.Find("VictoryFlag(Clone)") != null);
        Assert.Equal("1", Scene.VictoriesText.text);

        Assert.True(RunUntil(() => Scene.EndGame.gameObject.activeSelf, 5));
        EndGameUI end = Scene.EndGame;
        Assert.Equal(30, Amount(end.softAmountTxt));
        Assert.Equal("+20", end.softBonusAmountTxt.text);   // all the paint is the player's
        Assert.True(end.hardContainer.activeSelf);
        Assert.InRange(Amount(end.hardAmountTxt), 1, 3);
        Assert.True(end.unlockedCardsParent.activeSelf);
        // The first victory unlocks Squid Swarm.
        Assert.Equal(new[] { "Squid Swarm" }, end.unlockedCardsContainer.GetComponentsInChildren<ShopCardBar>().Select(b => b.CardInfo.Name));
        // The winner blocks and the ink percentage appear 3.5 seconds later.
        Host.Run(3.5f);
        Assert.True(end.myPlayerWinnerBlock.activeSelf);
        Assert.False(end.opponentWinnerBlock.activeSelf);
        Assert.Equal("100%", end.myPlayerInkPercentage.text);

        Host.Click(Scene.RestartButton.gameObject);
        Host.Click(Scene.FightButton.gameObject);
        Host.Step();
        Scene.Ai.isPlaying = false;
        Scene.Ai.SpawnCard(CardNamed("Squid Trio"), new Vector3(0, 0, 7.5f));
        Host.Run(3);
        EndByTimer();   // the larger painted share, the AI's, wins: no victory, no hard, no splat bonus
        Assert.Equal("1", Scene.VictoriesText.text);
        // A loss pays 10 soft instead of 30.
        Assert.Equal(10, Amount(end.softAmountTxt));
        Assert.Equal("+0", end.softBonusAmountTxt.text);
        Assert.False(end.hardContainer.activeSelf);
        Assert.True(end.winnerByInkTxt.gameObject.activeSelf);
        Host.Run(3.5f);
        Assert.True(end.opponentWinnerBlock.activeSelf);
        Assert.False(end.softBonusAmountContainer.activeSelf);

        LocalDatabase db = Scene.Database;   // cards unlock once, by victories, never those bought with hard currency
        Assert.Empty(db.IncrementPlayerVictory());
        Assert.Equal(new[] { "Bat Swarm" }, db.IncrementPlayerVictory().Select(c => c.Name));
        // Cards 11 and 12 stay locked after these victories, and card 9 stays at level 1.
        Assert.False(db.IsCardUnlocked(11) || db.IsCardUnlocked(12));
        Assert.Equal(1, db.CardLevels[9]);
        Assert.Empty(Errors);
    }

    [Fact]
    public void G8_Back_to_the_menu()
    {
        Boot();
        for (float end = Time.time + 15; !Scene.Ads.IsRewardedAdReady() && Time.time < end; Thread.Sleep(1))
        {
            Host.Step();   // the ads start once the internet check answers
        }
        Assert.True(Scene.Ads.IsRewardedAdReady());
        // Expected totals, starting from the fresh player's 100 soft, 5 hard and 10 hard left to
        // win.
        int soft = 100, hard = 5, left = 10;
        for (int match = 1; match <= 3; match++)
        {
            Host.Click(Scene.FightButton.gameObject);
            Host.Step();
            Scene.Ai.isPlaying = false;
            EndByTimer();   // no paint: a tie, the player wins
            int won = Amount(Scene.EndGame.hardAmountTxt);
            int factor = 1;
            // On the second match the rewarded ad doubles that match's soft and hard.
            if (match == 2)
            {
                Host.Click(Scene.DoubleRewardsButton.gameObject);
                Host.Step();   // the ad is watched, then closed
                factor = 2;
            }
            Host.Click(Scene.RestartButton.gameObject);
            Host.Run(1.2f);
            Assert.True(Scene.FightPanel.activeInHierarchy, Scene.Describe());
            Assert.True(Scene.SoftText.gameObject.activeInHierarchy);   // the currencies shown again after an ad
            // Soft grows by 43 per match, doubled on the second: 143, then 229, then 272.
            soft += (30 + 13) * factor;
            hard += won * factor;
            // What is left to win shrinks by the hard won, capped so it never drops below 0.
            left -= Math.Min(left, won * factor);
            Assert.Equal(soft, Scene.Database.PlayerSoftCurrency);
            Assert.Equal(hard, Scene.Database.PlayerHardCurrency);
            Assert.Equal(soft.ToString(), Scene.SoftText.text);
            Assert.Equal(left + "/10 to win", Scene.HardLeftToWin.hardLeftToWinText.text);
            Assert.Equal(match == 3, Errors.Any(e => e.Contains("CheckShowShortAd")));   // a skippable ad every 2 games without a rewarded one
        }
    }
}
