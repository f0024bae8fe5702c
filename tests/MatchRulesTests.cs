using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using SplashRoyale;
using Xunit;
using CARD = SplashRoyale.GameConstants.CARD_TYPE;

/// <summary>The rules the match jobs rest on.</summary>
public class MatchRulesTests : MatchScene
{
    List<CardInfo> AiHand()
    {
        return (List<CardInfo>)typeof(PlayerAi).GetField("cardsInHand", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Scene.Ai);
    }

    [Fact]
    public void The_match_maker_keeps_a_rule_its_minimum_games_leaves_it_by_its_maximum_at_random_between_and_stays_on_the_last()
    {
        Boot();
        var switches = new HashSet<int>();
        for (int run = 0; run < 12; run++)
        {
            Scene.MatchMaker.Load(new GameSnapshot());   // back to the first rule, no game played in it
            var delays = new List<float>();
            for (int game = 0; game < 10; game++)
            {
                Scene.MatchMaker.OnStartGame();
                delays.Add(Scene.Ai.SpawnDelayMin);
            }
            int first = delays.IndexOf(Scene.Profiles[1].minTimePickCardAI);
            Assert.All(delays.Skip(first), d => Assert.Equal(Scene.Profiles[1].minTimePickCardAI, d));
            switches.Add(first);

            // The second rule's AI: a locked card teased in its hand beside a flying killer, half its cards a level up
            List<CardInfo> hand = AiHand();
            Assert.Equal(GameConstants.HAND_SIZE, hand.Count);
            Assert.Contains(hand, c => !Scene.Database.IsCardUnlocked(c.Id));
            Assert.Contains(hand, c => c.Type == CARD.UNIT && ((Unit)c.EntitiesPattern[0].entityPrefab).Attackable == GameConstants.UNIT_ATTACKABLE.ALL);
            Assert.Equal(new[] { 1, 1, 1, 1, 1, 2, 2, 2, 2 }, Scene.Ai.CardLevels.Values.OrderBy(level => level));
        }
        Assert.Equal(new[] { 1, 2, 3 }, switches.OrderBy(i => i));   // rule 0: at least 1 game, at most 3, at random between
    }

    [Fact]
    public void The_first_game_since_launch_meets_the_second_rule_only_within_the_hour_of_the_last_game()
    {
        StartMatch();
        Assert.Equal(Scene.Profiles[0].minTimePickCardAI, Scene.Ai.SpawnDelayMin);
        Reboot();
        Host.Click(Scene.FightButton.gameObject);
        Assert.Equal(Scene.Profiles[1].minTimePickCardAI, Scene.Ai.SpawnDelayMin);
        Reboot();
        Scene.Game.LastGameTime = DateTime.UtcNow.AddMinutes(-61);
        Host.Click(Scene.FightButton.gameObject);
        Assert.Equal(Scene.Profiles[0].minTimePickCardAI, Scene.Ai.SpawnDelayMin);
        Scene.Game.LastGameTime = DateTime.UtcNow.AddMinutes(-61);
        for (int game = 0; game < 3; game++)
        {
            Scene.MatchMaker.OnStartGame();   // the later games of a launch go by the game counts, not the time
        }
        Assert.Equal(Scene.Profiles[1].minTimePickCardAI, Scene.Ai.SpawnDelayMin);
    }

    [Fact]
    public void The_spawn_position_is_clamped_to_the_arena_and_to_each_card_type_zone()
    {
        Boot();
        Vector3 far = new Vector3(9, 0, 9), near = new Vector3(-9, 0, -9);
        foreach (var (card, zMax) in new[] { ("Squid Trio", -7.2f), ("Ink Tower", 0f), ("Catapult", 8f) })
        {
            Vector3 top = Scene.Grid.GetSpawnPosition(CardNamed(card), far), bottom = Scene.Grid.GetSpawnPosition(CardNamed(card), near);
            Assert.True((new Vector3(5, 0, zMax) - top).magnitude < 1e-4f, card + " " + top);
            Assert.True((new Vector3(-5, 0, -8) - bottom).magnitude < 1e-4f, card + " " + bottom);
        }
        Vector3 inside = new Vector3(1, 0, -7.5f);
        Assert.Equal(inside, Scene.Grid.GetSpawnPosition(CardNamed("Squid Trio"), inside));
    }

    [Fact]
    public void Resources_refill_at_the_game_speed_twice_as_fast_under_30_seconds_capped_and_a_card_costing_more_is_not_spawned()
    {
        StartMatch(aiPlays: false);
        Host.Run(1);
        Assert.Equal(0.5f, Scene.Player.ResourceImages[3].fillAmount, 1);
        Host.Run(9.2f);
        Assert.Equal(8, Scene.Player.GetResourceInt());
        Assert.Equal(7, Scene.Ai.GetResourceInt());   // the AI profile's refill: 0.8 of the player's
        Assert.False(Scene.Game.refillSpeedAcceleratedFeedback.activeSelf);

        Scene.Timer.Seconds = 20;
        Host.Run(1);
        Assert.True(Scene.Game.refillSpeedAcceleratedFeedback.activeSelf);
        Assert.Equal(9, Scene.Player.GetResourceInt());
        Host.Run(2);
        Assert.Equal("10", Scene.Player.ResourceText.text);
        Assert.Equal(GameConstants.RESOURCE_MAX, Scene.Player.GetResourceInt());

        Scene.Ai.SetResources(4);
        Assert.Null(Scene.Ai.SpawnCard(CardNamed("Archer Pair"), new Vector3(0, 0, 7)));
        Assert.Empty(Scene.Game.GetUnits());
        Assert.Equal(4, Scene.Ai.GetResourceInt());
        Assert.Empty(Errors);
    }

    [Fact]
    public void At_the_timer_end_the_larger_painted_share_wins_a_tie_goes_to_the_player_and_only_the_ink_winner_gets_the_splat_bonus()
    {
        StartMatch(aiPlays: false);
        Scene.Ai.SpawnCard(CardNamed("Squid Trio"), new Vector3(0, 0, 7.5f));
        Host.Run(3);
        EndByTimer();
        EndGameUI end = Scene.EndGame;
        Assert.Equal("0", Scene.VictoriesText.text);
        Assert.Equal(10, Amount(end.softAmountTxt));
        Assert.Equal("+0", end.softBonusAmountTxt.text);
        Assert.False(end.hardContainer.activeSelf);
        Assert.True(end.winnerByInkTxt.gameObject.activeSelf);
        Host.Run(3.5f);
        Assert.True(end.opponentWinnerBlock.activeSelf);
        Assert.False(end.softBonusAmountContainer.activeSelf);

        Host.Click(Scene.RestartButton.gameObject);
        Host.Click(Scene.FightButton.gameObject);
        EndByTimer();   // nothing painted
        Assert.Equal("1", Scene.VictoriesText.text);
        Assert.Equal(30, Amount(end.softAmountTxt));
        Assert.Equal("+13", end.softBonusAmountTxt.text);   // 5 + 50% of (20 - 5)
        Host.Run(3.5f);
        Assert.True(end.myPlayerWinnerBlock.activeSelf);
        Assert.Equal("50.0%", end.myPlayerInkPercentage.text);
        Assert.Empty(Errors);
    }

    [Fact]
    public void Cards_unlock_once_by_victories_and_never_those_bought_with_hard_currency()
    {
        Boot();
        LocalDatabase db = Scene.Database;
        Assert.Equal(new[] { "Squid Swarm" }, db.IncrementPlayerVictory().Select(c => c.Name));
        Assert.Empty(db.IncrementPlayerVictory());
        Assert.Equal(new[] { "Bat Swarm" }, db.IncrementPlayerVictory().Select(c => c.Name));
        Assert.False(db.IsCardUnlocked(11) || db.IsCardUnlocked(12));
        Assert.Equal(1, db.CardLevels[9]);
    }
}
