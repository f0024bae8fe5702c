using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SplashRoyale;
using Xunit;
using CARD = SplashRoyale.GameConstants.CARD_TYPE;

/// <summary>The rules the match jobs rest on.</summary>
public class MatchRulesTests : MatchScene
{
    [Fact]
    public void The_match_maker_keeps_a_rule_its_minimum_games_leaves_it_by_its_maximum_at_random_between_and_stays_on_the_last()
    {
        Boot();
        var switches = new HashSet<int>();
        // The switch game is random, so twelve runs are used to meet each of the three.
        for (int run = 0; run < 12; run++)
        {
            Scene.MatchMaker.Load(new GameSnapshot());   // back to the first rule, no game played in it
            var delays = new List<float>();
            for (int game = 0; game < 10; game++)
            {
                Scene.MatchMaker.OnStartGame();
                // SpawnDelayMin shows which rule's AI profile applies.
                delays.Add(Scene.Ai.SpawnDelayMin);
            }
            // The 0-based game from which the second rule applies. If it never does, -1 ends up in
            // the switches and the last assert fails.
            int first = delays.IndexOf(Scene.Profiles[1].minTimePickCardAI);
            Assert.All(delays.Skip(first), d => Assert.Equal(Scene.Profiles[1].minTimePickCardAI, d));
            switches.Add(first);

            // The second rule's AI: a locked card teased in its hand beside a flying killer, half its deck a level up, the other half up to a level up at random
            List<CardInfo> hand = AiHand();
            Assert.Equal(GameConstants.HAND_SIZE, hand.Count);
            Assert.Contains(hand, c => !Scene.Database.IsCardUnlocked(c.Id));
            Assert.Contains(hand, c => c.Type == CARD.UNIT && ((Unit)c.EntitiesPattern[0].entityPrefab).Attackable == GameConstants.UNIT_ATTACKABLE.ALL);
            Assert.All(Scene.Ai.CardLevels.Values, level => Assert.InRange(level, 1, 2));
            // Eight cards: four are always at level 2 and the other four may be, so 4 to 8.
            Assert.InRange(Scene.Ai.CardLevels.Values.Count(level => level == 2), 4, 8);
        }
        Assert.Equal(new[] { 1, 2, 3 }, switches.OrderBy(i => i));   // rule 0: at least 1 game, at most 3, at random between
    }

    [Fact]
    public void The_first_game_since_launch_meets_the_second_rule_only_within_the_hour_of_the_last_game()
    {
        StartMatch();
        Assert.Equal(Scene.Profiles[0].minTimePickCardAI, Scene.Ai.SpawnDelayMin);
        // A new launch within the hour of the last game.
        Reboot();
        Host.Click(Scene.FightButton.gameObject);
        Assert.Equal(Scene.Profiles[1].minTimePickCardAI, Scene.Ai.SpawnDelayMin);
        Reboot();
        // 61 minutes ago is past the hour, so the next game is under the first rule again.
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
            // Points far outside the arena, top and bottom. x clamps to ±5, the bottom to z -8,
            // and the top to a z that depends on the card.
            Vector3 top = Scene.Grid.GetSpawnPosition(CardNamed(card), far), bottom = Scene.Grid.GetSpawnPosition(CardNamed(card), near);
            Assert.True((new Vector3(5, 0, zMax) - top).magnitude < 1e-4f, card + " " + top);
            Assert.True((new Vector3(-5, 0, -8) - bottom).magnitude < 1e-4f, card + " " + bottom);
        }
        Vector3 inside = new Vector3(1, 0, -7.5f);
        // A point already inside the zone comes back unchanged.
        Assert.Equal(inside, Scene.Grid.GetSpawnPosition(CardNamed("Squid Trio"), inside));
    }
}
