using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using test.GameComponents;
using test.GameInformation;
using test.GameScreens;
using Xunit;

namespace test.Tests
{
    /// <summary>
    /// Jobs 9 (random battle) and 10 (event battle), and the rules they rest on: damage and
    /// healing, the revival share, rewards and level-ups, losing, dead monsters and members.
    /// Monsters are made weak (or harmless) through monsterDict before a battle so that the
    /// battles, which run through the game's own code, stay short.
    /// </summary>
    public class BattleTests
    {
        /// <summary>
        /// Monster count and kinds without chance: 3 monsters, all the first of the map's list
        /// (Slime on the road), and every monster attacks the first party member.
        /// </summary>
        class FirstPick : Random
        {
            public override int Next(int maxValue) { return 0; }
            public override int Next(int minValue, int maxValue) { return maxValue - 1; }
        }

        static Player Member(string name) { return GameInfo.party[name]; }

        static void Recruit(string name)
        {
            GameInfo.party.Add(name, GameInfo.inactive[name]);
            GameInfo.inactive.Remove(name);
        }

        /// <summary>
        /// WalkIntoAnEncounter with the distance walked set past any encounter threshold first, so
        /// the town (no battles) must not start one and the road starts one after its fade in.
        /// </summary>
        static IEnumerable<int> WalkToRoadBattle(GameDriver d)
        {
            d.Game1.gamePlayScreen.playerSprite.DistanceTraveled = 5000;
            return WalkIntoAnEncounter(d);
        }

        /// <summary>
        /// From the first map, walks out of the town's left edge, then left and right along the
        /// road until an encounter starts. During its fade the player stands still, and the
        /// battle shows only after the screen is black.
        /// </summary>
        static IEnumerable<int> WalkIntoAnEncounter(GameDriver d)
        {
            GamePlayScreen play = d.Game1.gamePlayScreen;
            ScreenFader fader = GamePlayScreen.screenFader;
            Keys key = Keys.Left;
            d.Send(key, true);
            for (int i = 0; !fader.IsFadeSpecial; i++)
            {
                Assert.True(i < 1500, "no encounter after walking the road");
                float x = play.playerSprite.RealPosition.X;
                if (play.CurrentMapIndex == 1 && (key == Keys.Left ? x < 100 : x > 1100))
                {
                    d.Send(key, false);
                    key = key == Keys.Left ? Keys.Right : Keys.Left;
                    d.Send(key, true);
                }
                yield return 0;
            }
            Assert.Equal(1, play.CurrentMapIndex);

            Vector2 standing = play.playerSprite.RealPosition;
            bool black = false;
            for (int i = 0; !d.Game1.battleScreen.Enabled; i++)
            {
                Assert.True(i < 300, "no battle after the encounter fade");
                Assert.Equal(standing, play.playerSprite.RealPosition);
                black |= fader.TransitionValue == 255;
                yield return 0;
            }
            d.Send(key, false);
            Assert.True(black, "the battle showed before the screen was black");
        }

        /// <summary>
        /// Waits until the action menu takes keys again (after a round or a member's pick).
        /// </summary>
        static IEnumerable<int> Ready(GameDriver d)
        {
            return d.Until(() => BattleScreen.MenuStatus == BattleScreen.MenuType.Action
                && !BattleScreen.actionMenuScreen.StopWatch.IsRunning, 1500);
        }

        static IEnumerable<int> RoundEnd(GameDriver d)
        {
            return d.Until(() => BattleScreen.MenuStatus == BattleScreen.MenuType.Action
                || BattleScreen.MenuStatus == BattleScreen.MenuType.BattleEnd, 1500);
        }

        /// <summary>
        /// Pages through the end-of-battle lines with Enter until the map shows again.
        /// </summary>
        static IEnumerable<int> CloseBattleEnd(GameDriver d, Func<bool> done)
        {
            for (int i = 0; !done(); i++)
            {
                Assert.True(i < 20, "the battle did not end");
                foreach (int w in d.Until(() => !BattleScreen.battleEndMenuScreen.StopWatch.IsRunning)) yield return w;
                foreach (int w in d.Press(Keys.Enter)) yield return w;
            }
        }

        [Fact]
        public void RandomBattleOnTheRoadIsWonWithRewardsAndLevelUps()
        {
            GameDriver.Run(d => RandomBattle(d));
        }

        static IEnumerable<int> RandomBattle(GameDriver d)
        {
            foreach (int w in d.StartNewGame()) yield return w;
            foreach (Monster m in GamePlayScreen.monsterDict.Values) m.HP = 1;
            Player alan = Member("Alan");
            alan.Experience = 140;
            int maxHP = alan.MaxHP, gold = d.Game1.gameInfo.Gold;
            var amounts = GamePlayScreen.itemDict.ToDictionary(p => p.Key, p => p.Value.ItemAmount);

            foreach (int w in WalkIntoAnEncounter(d)) yield return w;
            Assert.Equal("regular", MediaPlayer.Queue.ActiveSong.Name);
            List<Sprite> monsters = BattleScreen.monsterSprites.ToList();
            Assert.InRange(monsters.Count, 1, 3);
            Assert.All(monsters, m => Assert.Contains(m.SpriteName, GamePlayScreen.battleMapDict["RoadBG"]));
            int exp = monsters.Sum(m => GamePlayScreen.monsterDict[m.SpriteName].RewardedExp);
            int goldWon = monsters.Sum(m => GamePlayScreen.monsterDict[m.SpriteName].RewardedGold);

            foreach (int w in Ready(d)) yield return w;
            TitleTests.AssertShowsTheName(d, d.Game1.battleScreen, "the battle's status box");

            // One Attack a round on the last monster; it falls and vanishes from the field.
            Sprite hero = BattleScreen.teamSprites[0];
            while (BattleScreen.monsterSprites.Count > 0)
            {
                foreach (int w in Ready(d)) yield return w;
                Sprite target = BattleScreen.monsterSprites.Last();
                int count = BattleScreen.monsterSprites.Count;
                foreach (int w in d.Press(Keys.Enter, Keys.Enter)) yield return w;
                Assert.Equal(BattleScreen.MenuType.BeginSequence, BattleScreen.MenuStatus);
                bool walkedUp = false;
                for (int i = 0; BattleScreen.MenuStatus == BattleScreen.MenuType.BeginSequence; i++)
                {
                    Assert.True(i < 1500, "the round did not end");
                    walkedUp |= hero.Position != hero.OriginalPosition;
                    yield return 0;
                }
                Assert.True(walkedUp);
                Assert.Equal(-(hero.Str - target.Def), target.NextDamage);
                // The fall is timed by a stopwatch: wait for it rather than for frames.
                foreach (int w in d.Until(() => !target.Alive && !BattleScreen.monsterSprites.Contains(target))) yield return w;
                Assert.Equal(count - 1, BattleScreen.monsterSprites.Count);
            }

            // The battle's end is checked at the start of a frame, so it shows on the frame
            // after the last monster left.
            yield return 0;
            // The lines: drops first, then experience, gold, the level-up and both skills
            // learned on the way from level 1 to 3 (one level at a time).
            Assert.Equal(BattleScreen.MenuType.BattleEnd, BattleScreen.MenuStatus);
            List<string> lines = BattleScreen.battleEndMenuScreen.endMessages.ToList();
            List<string> drops = lines.TakeWhile(l => !l.StartsWith("Gained")).ToList();
            Assert.InRange(drops.Count, 0, monsters.Count);
            Assert.Equal(new[] { "Gained " + exp + " experience.", "Found " + goldWon + " gold.",
                "A has leveled up!", "A learned Strength Up!", "A learned Cross Slash!" }, lines.Skip(drops.Count));
            foreach (var item in GamePlayScreen.itemDict)
                Assert.Equal(amounts[item.Key] + drops.Count(l => l == "Found " + item.Key + "!"), item.Value.ItemAmount);
            Assert.Equal(140 + exp, alan.Experience);
            Assert.Equal(3, alan.Level);
            Assert.Equal(maxHP + 2 * 14, alan.MaxHP);
            Assert.Equal(alan.MaxHP, alan.HP);
            Assert.Equal(gold + goldWon, d.Game1.gameInfo.Gold);

            foreach (int w in CloseBattleEnd(d, () => d.Game1.gamePlayScreen.Enabled)) yield return w;
            Assert.Equal(1, d.Game1.gamePlayScreen.CurrentMapIndex);
            Assert.False(GamePlayScreen.BattleInProgress);
            Assert.Equal("road", MediaPlayer.Queue.ActiveSong.Name);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            foreach (int w in d.Until(() => !GamePlayScreen.screenFader.IsFadeIn)) yield return w;
            Assert.True(GamePlayScreen.screenFader.TransitionValue == 0, "the map stayed dark after the battle");
        }

        [Fact]
        public void TheOgreOnTheRoadFightsItsOwnMonsters()
        {
            GameDriver.Run(d => OgreBattle(d));
        }

        static IEnumerable<int> OgreBattle(GameDriver d)
        {
            foreach (int w in d.StartNewGame()) yield return w;
            foreach (Monster m in GamePlayScreen.monsterDict.Values) m.HP = 1;
            d.Send(Keys.Left, true);
            foreach (int w in d.Until(() => d.Game1.gamePlayScreen.CurrentMapIndex == 1)) yield return w;
            d.Send(Keys.Left, false);
            yield return 60;
            Assert.False(GamePlayScreen.BattleInProgress);

            // Beside the Ogre (640,640); B talks, B again closes its line and starts the battle.
            d.Game1.gamePlayScreen.playerSprite.RealPosition = new Vector2(680, 640);
            yield return 2;
            foreach (int w in d.Press(Keys.B, 20)) yield return w;
            Assert.Equal("Grr. This road belongs to me!", GamePlayScreen.gameDialogue.DialogueList.Single());
            foreach (int w in d.Press(Keys.B)) yield return w;
            foreach (int w in d.Until(() => d.Game1.battleScreen.Enabled, 900)) yield return w;
            Assert.Equal("boss", MediaPlayer.Queue.ActiveSong.Name);
            Assert.Equal(new[] { "Ogre", "Slime", "Slime" }, BattleScreen.monsterSprites.Select(s => s.SpriteName));

            while (BattleScreen.monsterSprites.Count > 0)
            {
                foreach (int w in Ready(d)) yield return w;
                foreach (int w in d.Press(Keys.Enter, Keys.Enter)) yield return w;
                foreach (int w in RoundEnd(d)) yield return w;
            }
            // The Ogre always drops its Swift Ring.
            Assert.Contains("Found Swift Ring!", BattleScreen.battleEndMenuScreen.endMessages);
            Assert.Equal(1, GamePlayScreen.itemDict["Swift Ring"].ItemAmount);
            Assert.Equal(110 + 2 * 12, Member("Alan").Experience);

            // Back on the road the event goes on: the Ogre leaves the map and the wind tile's
            // event (12) is removed; the Ogre's own event runs once.
            foreach (int w in CloseBattleEnd(d, () => d.Game1.gamePlayScreen.Enabled)) yield return w;
            foreach (int w in d.Until(() => GamePlayScreen.gameDialogue.DrawDialogue)) yield return w;
            Assert.Equal("The Ogre is gone and the wind has calmed down.", GamePlayScreen.gameDialogue.DialogueList.Single());
            Assert.DoesNotContain(GamePlayScreen.spriteList, s => s.RealPosition == new Vector2(640, 640));
            Assert.Null(GamePlayScreen.eventList[12]);
            Assert.Equal("road", MediaPlayer.Queue.ActiveSong.Name);
            foreach (int w in EventTests.FinishEvent(d)) yield return w;
            Assert.Null(GamePlayScreen.eventList[15]);

            // The wind tile (28,26) blows no more: walking up over it goes on.
            EventTests.PutPlayer(d, new Vector2(887, 880));
            foreach (int w in d.Hold(Keys.Up, 20)) yield return w;
            Assert.Equal(0, d.Game1.gamePlayScreen.EventStatus);
            Assert.True(d.Game1.gamePlayScreen.playerSprite.RealPosition.Y < 820);
        }

        [Fact]
        public void PicksCanBeBackedOutAndUndoneAndHealAndReviveTheParty()
        {
            GameDriver.Run(d => Picks(d));
        }

        static IEnumerable<int> Picks(GameDriver d)
        {
            foreach (int w in d.StartNewGame()) yield return w;
            BattleScreen.rand = new FirstPick();
            foreach (Monster m in GamePlayScreen.monsterDict.Values) m.Str = 0;   // harmless
            Recruit("Jas");
            Recruit("Rondeau");
            Member("Alan").HP = 50;
            Member("Rondeau").HP = 0;
            foreach (int w in WalkToRoadBattle(d)) yield return w;
            Assert.Equal(3, BattleScreen.monsterSprites.Count);

            // Alan: Attack, G backs out of the target choice; Attack on a target, then Back on
            // Jas's action menu undoes Alan's pick.
            foreach (int w in Ready(d)) yield return w;
            foreach (int w in d.Press(Keys.Enter, Keys.G)) yield return w;
            Assert.Equal(BattleScreen.MenuType.Action, BattleScreen.MenuStatus);
            Assert.Empty(BattleScreen.MoveList);
            foreach (int w in d.Press(Keys.Enter, Keys.Enter)) yield return w;
            Assert.Single(BattleScreen.MoveList);
            foreach (int w in Ready(d)) yield return w;
            Assert.Equal(1, BattleScreen.CurrentTeamTurn);
            foreach (int w in d.Press(Keys.Back)) yield return w;
            Assert.Empty(BattleScreen.MoveList);
            Assert.Equal(0, BattleScreen.CurrentTeamTurn);

            // Alan: Magic, Cure on himself.
            foreach (int w in Ready(d)) yield return w;
            foreach (int w in d.Press(Keys.Down, Keys.Enter, Keys.Enter, Keys.Enter)) yield return w;
            Assert.Equal("Magic|Cure", BattleScreen.MoveList.Peek().Item1);

            // Jas: Item, Life Seed; refused on a living member (Alan), taken on downed Rondeau.
            foreach (int w in Ready(d)) yield return w;
            foreach (int w in d.Press(Keys.Down, Keys.Down, Keys.Down, Keys.Enter, Keys.Right, Keys.Enter)) yield return w;
            Assert.Equal(2, GamePlayScreen.itemDict["Life Seed"].ItemAmount);
            foreach (int w in d.Press(Keys.Enter)) yield return w;
            Assert.Equal(BattleScreen.MenuType.Character, BattleScreen.MenuStatus);
            Assert.Single(BattleScreen.MoveList);
            Assert.Equal(2, GamePlayScreen.itemDict["Life Seed"].ItemAmount);
            foreach (int w in d.Press(Keys.Down, Keys.Down, Keys.Enter)) yield return w;
            Assert.Equal(1, GamePlayScreen.itemDict["Life Seed"].ItemAmount);

            // Downed Rondeau gets no turn: the round starts.
            Assert.Equal(BattleScreen.MenuType.BeginSequence, BattleScreen.MenuStatus);
            foreach (int w in RoundEnd(d)) yield return w;
            Player alan = Member("Alan"), rondeau = Member("Rondeau");
            Assert.Equal(50 + alan.MATK * 4 / 3, alan.HP);
            Assert.Equal(alan.MaxMP - 4, alan.MP);
            Assert.Equal((int)(rondeau.MaxHP * 0.1), rondeau.HP);
            Assert.True(BattleScreen.teamSprites[2].Alive);
        }

        [Fact]
        public void AttacksAndSkillsHitAndFallenMonstersCannotBeTargeted()
        {
            GameDriver.Run(d => Damage(d));
        }

        static IEnumerable<int> Damage(GameDriver d)
        {
            foreach (int w in d.StartNewGame()) yield return w;
            BattleScreen.rand = new FirstPick();
            GamePlayScreen.monsterDict["Slime"].HP = 1;
            Recruit("Jas");
            foreach (int w in WalkToRoadBattle(d)) yield return w;
            List<Sprite> slimes = BattleScreen.monsterSprites.ToList();
            Sprite alan = BattleScreen.teamSprites[0], jas = BattleScreen.teamSprites[1];
            int hp = Member("Alan").HP;

            // Alan: Skill, Power Strike on the last slime; Jas: Attack on the same slime, which
            // has fallen by Jas's turn, so the blow goes to the first slime left.
            foreach (int w in Ready(d)) yield return w;
            foreach (int w in d.Press(Keys.Down, Keys.Down, Keys.Enter, Keys.Enter, Keys.Enter)) yield return w;
            foreach (int w in Ready(d)) yield return w;
            foreach (int w in d.Press(Keys.Enter, Keys.Enter)) yield return w;
            Assert.Same(slimes[2], BattleScreen.MoveList.Peek().Item3);
            foreach (int w in RoundEnd(d)) yield return w;

            Assert.Equal(-((alan.Str + alan.Stam) * 6 / 10 - slimes[2].Def), slimes[2].NextDamage);
            Assert.Equal(-(jas.Str - slimes[0].Def), slimes[0].NextDamage);
            Assert.Equal(new[] { slimes[1] }, BattleScreen.monsterSprites);
            // Power Strike costs 6 HP; only the slime left standing attacks (Tackle or Splash:
            // Str x 2 or x 1 less Def, at least a tenth of Str).
            int def = Member("Alan").Def;
            int[] hits = { Math.Max(12 * 2 - def, 1), Math.Max(12 - def, 1) };
            Assert.Contains(hp - 6 - Member("Alan").HP, hits);

            // The pointer only reaches the slime left.
            foreach (int w in Ready(d)) yield return w;
            foreach (int w in d.Press(Keys.Enter, Keys.Right)) yield return w;
            Assert.Same(slimes[1], BattleScreen.monsterSprites[BattleScreen.TargetedEnemy]);
        }

        [Fact]
        public void LosingEveryoneShowsTheDefeatLineAndReturnsToTheTitle()
        {
            GameDriver.Run(d => Defeat(d));
        }

        static IEnumerable<int> Defeat(GameDriver d)
        {
            foreach (int w in d.StartNewGame()) yield return w;
            BattleScreen.rand = new FirstPick();
            Member("Alan").HP = 1;
            int gold = d.Game1.gameInfo.Gold;
            foreach (int w in WalkToRoadBattle(d)) yield return w;

            foreach (int w in Ready(d)) yield return w;
            foreach (int w in d.Press(Keys.Enter, Keys.Enter)) yield return w;
            foreach (int w in RoundEnd(d)) yield return w;
            Assert.Equal(BattleScreen.MenuType.BattleEnd, BattleScreen.MenuStatus);
            Assert.Equal(new[] { "Party has been defeated..." }, BattleScreen.battleEndMenuScreen.endMessages);
            Assert.Equal(0, Member("Alan").HP);
            Assert.Equal(0, Member("Alan").Experience);
            Assert.Equal(gold, d.Game1.gameInfo.Gold);

            foreach (int w in CloseBattleEnd(d, () => BattleScreen.battleEndMenuScreen.endMessages.Count == 0)) yield return w;
            foreach (int w in d.Until(() => d.Game1.startScreen.Enabled, 900)) yield return w;
            Assert.False(d.Game1.battleScreen.Enabled);
            Assert.False(GamePlayScreen.BattleInProgress);
        }
    }
}
