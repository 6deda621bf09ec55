/*
 * Plays the game's talking and map events from a new game, each test as a script of key presses
 * and frame waits that the game loop runs frame by frame. A test places the player beside a
 * speaker with PutPlayer, presses B to talk or page on, and then checks the dialogue pages,
 * sprites, party lists, items and the event state. EventStatus is read as 1 while an event runs
 * and 0 once it is over, and a null entry in eventList marks an event that will not run again.
 * Each test's [Fact] passes its script to GameDriver.Run.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using test.GameComponents;
using test.GameInformation;
using test.GameScreens;
using test.SpriteClasses;
using Xunit;

namespace test.Tests
{
    /// <summary>
    /// Talking (job 6) and the map events of Events.xml as GameEventManager runs them (job 7).
    /// The player is put beside the speaker directly; B talks and pages on.
    /// </summary>
    public class EventTests
    {
        static GamePlayScreen Play(GameDriver d) => d.Game1.gamePlayScreen;
        static AnimatedSprite Player(GameDriver d) => d.Game1.gamePlayScreen.playerSprite;
        static GameInfo Info(GameDriver d) => d.Game1.gameInfo;
        /// <summary>
        /// The pages the dialogue box still has to show; the list shrinks as B pages on, so
        /// Pages.Single() checks that the current page is the last one.
        /// </summary>
        static List<string> Pages => GamePlayScreen.gameDialogue.DialogueList;
        /// <summary>
        /// Gives null when no sprite on the current map carries that event number, which is how a
        /// sprite that left for good is checked after a reload.
        /// </summary>
        static AnimatedSprite Npc(int eventNumber) => GamePlayScreen.spriteList.FirstOrDefault(s => s.SpriteEvent == eventNumber);
        /// <summary>
        /// Reads the private addedSprites map by reflection and takes the current map's list; the
        /// Dictionary indexer throws if the current map has no entry.
        /// </summary>
        static List<AnimatedSprite> Added(GameDriver d) =>
            GameDriver.Field<Dictionary<int, List<AnimatedSprite>>>(Play(d), "addedSprites")[Play(d).CurrentMapIndex];

        internal static void PutPlayer(GameDriver d, Vector2 position)
        {
            // Moving the sprite alone would leave the camera where it was, so the camera follows:
            // for (1130,480) it goes to (490,120).
            Player(d).RealPosition = position;
            Session.Camera.Position = position - new Vector2(640, 360);
            Session.Camera.LockCamera();
        }

        /// <summary>
        /// The int 2 cannot convert to Keys, so this calls Press(Keys, int framesAfter): key down,
        /// 3 frames, key up, then 2 frames; B is a letter, so Send builds its codes in its A–Z
        /// branch.
        /// </summary>
        static IEnumerable<int> Talk(GameDriver d) => d.Press(Keys.B, 2);

        /// <summary>
        /// Pages through every dialogue the event shows until the event is over.
        /// </summary>
        internal static IEnumerable<int> FinishEvent(GameDriver d, int maxFrames = 1500)
        {
            // i counts turns of this loop, not frames: a turn that pages spends the waits of a
            // whole key press, and a turn with no box waits one frame.
            for (int i = 0; Play(d).EventStatus != 0; i++)
            {
                Assert.True(i < maxFrames, "the event did not end");
                if (GamePlayScreen.gameDialogue.DrawDialogue)
                    foreach (int w in Talk(d)) yield return w;
                else
                    yield return 1;
            }
        }

        [Fact]
        public void BesideAnNpcBShowsItsLineFacingThePlayerAndBAgainClosesIt()
        {
            // Run finds the test from its caller's stack frame and runs that method again by name
            // in a child process, so it is called directly from the [Fact] method.
            GameDriver.Run(d => Talking(d));
        }

        static IEnumerable<int> Talking(GameDriver d)
        {
            foreach (int w in d.StartNewGame()) yield return w;
            AnimatedSprite villager = GamePlayScreen.spriteList.First(s => s.SpriteEvent == 0);
            Assert.False(GamePlayScreen.gameDialogue.DrawDialogue);

            // From its right (at its area's corner, away from the Bard): the villager turns right,
            // shows its line and stops wandering.
            villager.RealPosition = new Vector2(1100, 480);
            // 30 px to the right is within the 50 px talking range tested at the end of this
            // script.
            PutPlayer(d, villager.RealPosition + new Vector2(30, 0));
            foreach (int w in Talk(d)) yield return w;
            Assert.Equal(new[] { "Welcome to our town." }, Pages);
            Assert.Equal(AnimationKey.Right, villager.CurrentAnimation);
            Assert.False(villager.AllowRandomWalk);

            // While the box shows, neither the player nor the villager moves.
            Vector2 player = Player(d).RealPosition, npc = villager.RealPosition;
            // Holds Left for 10 frames and then waits 60 more, so any step the player or the
            // villager takes would show in the positions.
            foreach (int w in d.Hold(Keys.Left, 10)) yield return w;
            yield return 60;
            Assert.Equal(player, Player(d).RealPosition);
            Assert.Equal(npc, villager.RealPosition);

            foreach (int w in Talk(d)) yield return w;
            Assert.False(GamePlayScreen.gameDialogue.DrawDialogue);
            // Closing the box gives the villager back its wandering, which talking switched off.
            Assert.True(villager.AllowRandomWalk);
            // Stops the wandering again so that the villager stays where the next PutPlayer
            // measures from.
            villager.RandomWalk = 0;

            // Kept from wandering: from above it turns up.
            PutPlayer(d, villager.RealPosition + new Vector2(0, -40));
            foreach (int w in Talk(d)) yield return w;
            Assert.Equal(AnimationKey.Up, villager.CurrentAnimation);
            Assert.True(GamePlayScreen.gameDialogue.DrawDialogue);
            foreach (int w in Talk(d)) yield return w;
            Assert.False(GamePlayScreen.gameDialogue.DrawDialogue);

            // Too far away (more than 50 px) B does nothing.
            PutPlayer(d, villager.RealPosition + new Vector2(0, -60));
            // 60 px above is beyond the 50 px range, so B opens nothing.
            foreach (int w in Talk(d)) yield return w;
            Assert.False(GamePlayScreen.gameDialogue.DrawDialogue);
        }

        [Fact]
        public void AWanderingNpcWalksWithinItsArea()
        {
            GameDriver.Run(d => Wandering(d));
        }

        static IEnumerable<int> Wandering(GameDriver d)
        {
            foreach (int w in d.StartNewGame()) yield return w;
            // The villager at (1100,480) wanders over 128x128; it walks whenever the clock's
            // second is a multiple of RandomWalk, so 1 keeps it walking.
            AnimatedSprite villager = GamePlayScreen.spriteList.First(s => s.SpriteEvent == 0);
            // The wander area starts at the original position: X runs from 1100 to 1100+128=1228
            // and Y from 480 to 608, the ranges checked below.
            Assert.Equal(new Vector2(1100, 480), villager.OriginalPosition);
            villager.RandomWalk = 1;
            var seen = new HashSet<Vector2>();
            // Each of the 400 turns waits one frame and then checks that the villager is still
            // inside its area.
            for (int i = 0; i < 400; i++)
            {
                yield return 1;
                Assert.InRange(villager.RealPosition.X, 1100, 1228);
                Assert.InRange(villager.RealPosition.Y, 480, 608);
                seen.Add(villager.RealPosition);
            }
            // More than 40 distinct positions in 400 frames shows that it kept walking and did not
            // just shuffle in place.
            Assert.True(seen.Count > 40, "the villager hardly moved");

            // A one-row walk area on the player's row when the map loads: the villager is placed
            // on that row, clear of the player.
            var town = GameDriver.Field<List<XMLContentShared.MapData>>(Play(d), "mapList")[0];
            // The arrays hold a pair per sprite, x at 2v and y at 2v+1; if no sprite had event 0,
            // IndexOf would give -1, index -1 would throw, and the test would fail.
            int v = System.Array.IndexOf(town.SpriteEvent, 0);
            // A wander height of 0 leaves the area a single row.
            town.SpriteRandWalk[2 * v + 1] = 0;
            town.SpritePosition[2 * v + 1] = (int)Player(d).RealPosition.Y;
            // Reloads the town from the edited map data, so the villager is placed anew.
            Play(d).SwitchMapIndex(0, true);
            Assert.Equal(Player(d).RealPosition.Y, Npc(0).RealPosition.Y);
        }

        [Fact]
        public void TheGirlsEventGivesTheLetterTakesItBackAndRunsOnce()
        {
            GameDriver.Run(d => Letter(d));
        }

        static IEnumerable<int> Letter(GameDriver d)
        {
            foreach (int w in d.StartNewGame()) yield return w;
            Item letter = GamePlayScreen.itemDict["Letter"];
            // 40 px straight below the girl, inside the talking range.
            PutPlayer(d, Npc(7).RealPosition + new Vector2(0, 40));

            foreach (int w in Talk(d)) yield return w;
            // Status 1 after the first B shows that her event started and did not just show a
            // line.
            Assert.Equal(1, Play(d).EventStatus);
            Assert.Equal("Could you hold this letter for me?", Pages.Single());
            foreach (int w in Talk(d)) yield return w;
            Assert.Equal("Acquired Letter.", Pages.Single());
            Assert.Contains(letter, GamePlayScreen.itemList);
            Assert.Equal(1, letter.ItemAmount);
            foreach (int w in Talk(d)) yield return w;
            Assert.Equal("Thank you. I will take it back now.", Pages.Single());
            foreach (int w in Talk(d)) yield return w;
            Assert.Equal("Letter was removed from inventory.", Pages.Single());
            Assert.DoesNotContain(letter, GamePlayScreen.itemList);
            Assert.Equal(0, letter.ItemAmount);
            foreach (int w in Talk(d)) yield return w;
            Assert.Equal(0, Play(d).EventStatus);
            Assert.False(GamePlayScreen.gameDialogue.DrawDialogue);

            // Run once: now she only says her line.
            Assert.Null(GamePlayScreen.eventList[7]);
            // With her event removed, B gives only her plain line and the status stays 0.
            foreach (int w in Talk(d)) yield return w;
            Assert.Equal(0, Play(d).EventStatus);
            Assert.Equal("Thank you for your help.", Pages.Single());
            Assert.Equal(0, letter.ItemAmount);
        }

        [Fact]
        public void MembersJoinWalkOutAndBackAndLeaveForTheReserve()
        {
            GameDriver.Run(d => PartyChanges(d));
        }

        static IEnumerable<int> PartyChanges(GameDriver d)
        {
            foreach (int w in d.StartNewGame()) yield return w;
            // After a new game the party holds only Alan, and the reserve is empty.
            Assert.Equal(new[] { "Alan" }, Info(d).Party.Keys);
            Assert.Empty(Info(d).Reserve);
            // Remembers the sprite count so that the members the event adds can be taken as the
            // sprites after it.
            int sprites = GamePlayScreen.spriteList.Count;

            // The Elder (event 5): Jas and Rondeau from inactive to the party, Kyri to the
            // reserve; the player steps back below the Elder and the three walk out around it.
            PutPlayer(d, new Vector2(704, 330));
            foreach (int w in Talk(d)) yield return w;
            Assert.Equal("A! Your friends have been waiting for you.", Pages.Single());
            foreach (int w in Talk(d)) yield return w;
            // The event moves the player and the members with no page showing, so the script waits
            // for the next box before it checks.
            foreach (int w in d.Until(() => GamePlayScreen.gameDialogue.DrawDialogue)) yield return w;
            Assert.Equal(new[] { "Alan", "Jas", "Rondeau" }, Info(d).Party.Keys);
            Assert.Equal(new[] { "Kyri" }, Info(d).Reserve.Keys);
            Assert.Equal(new[] { "Lin" }, Info(d).Inactive.Keys);
            // The player ends 12 px above where it was put, at (704,318) from (704,330).
            Assert.Equal(new Vector2(704, 318), Player(d).RealPosition);
            Assert.Equal(AnimationKey.Up, Player(d).CurrentAnimation);
            var members = GamePlayScreen.spriteList.Skip(sprites).ToList();
            Assert.Equal(new[] { "Jas", "Rondeau", "Kyri" }, members.Select(s => s.SpriteName));
            // Relative to the player at (704,318): Jas at (-30,+30), Rondeau at (+30,+30) and Kyri
            // at (-30,+60).
            Assert.Equal(new[] { new Vector2(674, 348), new Vector2(734, 348), new Vector2(674, 378) },
                members.Select(s => s.RealPosition));

            // Two pages, then they walk back into the player and are gone; the player faces down.
            Assert.Equal(new[] { "Jas and Rondeau joined the party.", "Kyri joined the reserve." }, Pages);
            // The first B takes the first of the two pages away.
            foreach (int w in Talk(d)) yield return w;
            Assert.Equal("Kyri joined the reserve.", Pages.Single());
            foreach (int w in Talk(d)) yield return w;
            // After the second page the members walk back, which takes frames, so the script waits
            // for the event to end.
            foreach (int w in d.Until(() => Play(d).EventStatus == 0)) yield return w;
            // The count is back to what it was before the event, so all three added members are
            // gone.
            Assert.Equal(sprites, GamePlayScreen.spriteList.Count);
            Assert.Equal(AnimationKey.Down, Player(d).CurrentAnimation);
            Assert.Null(GamePlayScreen.eventList[5]);
            // Talking to the Elder again gives its plain line, because event 5 is gone.
            foreach (int w in Talk(d)) yield return w;
            Assert.Equal("Your friends are waiting for you.", Pages.Single());
            foreach (int w in Talk(d)) yield return w;

            // Lin (event 6): Kyri leaves for the inactive list, Lin joins the reserve and her
            // sprite leaves the map.
            AnimatedSprite lin = Npc(6);
            // 36 px to Lin's left, within the talking range.
            PutPlayer(d, lin.RealPosition + new Vector2(-36, 0));
            foreach (int w in FinishEventAfterTalking(d)) yield return w;
            Assert.Equal(new[] { "Alan", "Jas", "Rondeau" }, Info(d).Party.Keys);
            Assert.Equal(new[] { "Lin" }, Info(d).Reserve.Keys);
            Assert.Equal(new[] { "Kyri" }, Info(d).Inactive.Keys);
            Assert.DoesNotContain(lin, GamePlayScreen.spriteList);
            Assert.Null(GamePlayScreen.eventList[6]);
        }

        /// <summary>
        /// Presses B to start the event, checks that it started, and then pages through to its end.
        /// </summary>
        static IEnumerable<int> FinishEventAfterTalking(GameDriver d)
        {
            foreach (int w in Talk(d)) yield return w;
            Assert.Equal(1, Play(d).EventStatus);
            foreach (int w in FinishEvent(d)) yield return w;
        }

        [Fact]
        public void TheInnkeeperHealsAndTheChestGivesItsItemOnceForGood()
        {
            GameDriver.Run(d => Inn(d));
        }

        static IEnumerable<int> Inn(GameDriver d)
        {
            foreach (int w in d.StartNewGame()) yield return w;
            // Map 2 is the inn.
            Play(d).SwitchMapIndex(2, true);
            Player alan = Info(d).Party["Alan"], kyri = Info(d).Inactive["Kyri"], jas = Info(d).Inactive["Jas"];
            // Moving Kyri into the reserve lets the heal be checked for the reserve, while Jas
            // stays inactive as the case that is not healed.
            Info(d).Inactive.Remove("Kyri");
            Info(d).Reserve.Add("Kyri", kyri);
            alan.HP = 1;
            alan.MP = 0;
            kyri.HP = 1;
            jas.HP = 1;

            // The innkeeper (event 1) heals the party and the reserve, not the inactive.
            PutPlayer(d, new Vector2(160, 170));
            foreach (int w in Talk(d)) yield return w;
            Assert.Equal("Welcome to the inn. Rest as long as you like.", Pages.Single());
            foreach (int w in Talk(d)) yield return w;
            // The heal comes after the innkeeper's first page, so the script waits for the next
            // box.
            foreach (int w in d.Until(() => GamePlayScreen.gameDialogue.DrawDialogue)) yield return w;
            Assert.Equal("Your party is fully healed.", Pages.Single());
            Assert.Equal(alan.MaxHP, alan.HP);
            Assert.Equal(alan.MaxMP, alan.MP);
            Assert.Equal(kyri.MaxHP, kyri.HP);
            Assert.Equal(1, jas.HP);
            foreach (int w in FinishEvent(d)) yield return w;
            // The innkeeper's event stays in eventList, so it can heal again.
            Assert.NotNull(GamePlayScreen.eventList[1]);

            // The chest (event 4, sprite treasureFull_Revive): opens, gives a Full Revive, and is
            // gone, also when the inn is entered again.
            Item revive = GamePlayScreen.itemDict["Full Revive"];
            Assert.Equal(0, revive.ItemAmount);
            AnimatedSprite chest = Npc(4);
            // The chest is reached from below, from (576,130).
            PutPlayer(d, new Vector2(576, 130));
            foreach (int w in Talk(d)) yield return w;
            Assert.Equal("Found Full Revive.", Pages.Single());
            Assert.Equal(1, revive.ItemAmount);
            Assert.Contains(revive, GamePlayScreen.itemList);
            // ContentManager gives back the same cached Texture2D for the same asset name, so
            // Assert.Same shows that the chest now draws the open texture.
            Assert.Same(d.Game1.Content.Load<Texture2D>(@"Sprites\treasureOpen"), chest.Texture);
            foreach (int w in Talk(d)) yield return w;
            Assert.Equal(0, Play(d).EventStatus);
            Assert.DoesNotContain(chest, GamePlayScreen.spriteList);
            // With the chest removed, B beside its place opens nothing.
            foreach (int w in Talk(d)) yield return w;
            Assert.False(GamePlayScreen.gameDialogue.DrawDialogue);

            // Leaving for map 0 and coming back reloads the inn from its map data; the chest stays
            // gone and the item count stays at 1.
            Play(d).SwitchMapIndex(0, true);
            Play(d).SwitchMapIndex(2, true);
            Assert.Equal(new[] { "Innkeeper", "Merchant" }, GamePlayScreen.spriteList.Select(s => s.SpriteName));
            Assert.Equal(1, revive.ItemAmount);
        }

        [Fact]
        public void EventsAddMoveTurnAndRemoveSprites()
        {
            GameDriver.Run(d => Sprites(d));
        }

        static IEnumerable<int> Sprites(GameDriver d)
        {
            foreach (int w in d.StartNewGame()) yield return w;

            // The guard (event 8): a messenger walks in from the left edge to (224,544) and stays
            // there with its own line.
            PutPlayer(d, new Vector2(200, 320));
            foreach (int w in FinishEventAfterTalking(d)) yield return w;
            // The guard's event added exactly one sprite to this map's list.
            AnimatedSprite messenger = Added(d).Single();
            Assert.Equal("Villager", messenger.SpriteName);
            Assert.Equal(new Vector2(224, 544), messenger.RealPosition);
            // 36 px to the right of the messenger's stop at (224,544).
            PutPlayer(d, new Vector2(260, 544));
            foreach (int w in Talk(d)) yield return w;
            Assert.Equal("The road to the west is full of monsters.", Pages.Single());
            foreach (int w in Talk(d)) yield return w;

            // The villager (event 9): two dancers walk in from the right edge; the first turns
            // left and dances, the second walks off to (1400,800) and is removed.
            PutPlayer(d, new Vector2(480, 680));
            foreach (int w in FinishEventAfterTalking(d)) yield return w;
            // Two added sprites remain, the messenger and the dancer who stayed, because the
            // second dancer was removed; Last() is therefore the dancer.
            AnimatedSprite dancer = Added(d).Last();
            Assert.Equal(2, Added(d).Count);
            Assert.Equal("Girl", dancer.SpriteName);
            Assert.Equal(new Vector2(640, 608), dancer.RealPosition);
            Assert.Equal(AnimationKey.Left, dancer.CurrentAnimation);
            Assert.Equal("What a nice day.", dancer.Dialogue);
            // The dancer carries five animations.
            Assert.Equal(5, dancer.Animation.Count);
            Assert.Same(d.Game1.Content.Load<Texture2D>(@"Sprites\Girl"), dancer.Texture);

            // The worker (event 10) turns up, walks down to (320,1400) and leaves the map for good.
            AnimatedSprite worker = Npc(10);
            PutPlayer(d, new Vector2(360, 896));
            foreach (int w in Talk(d)) yield return w;
            Assert.Equal(AnimationKey.Up, worker.CurrentAnimation);
            Assert.Equal("My work is done for today.", Pages.Single());
            foreach (int w in Talk(d)) yield return w;
            // The worker walks down over many frames; the script waits until it is below y=1000
            // and checks that its x has not changed.
            foreach (int w in d.Until(() => worker.RealPosition.Y > 1000)) yield return w;
            Assert.Equal(320, worker.RealPosition.X);
            foreach (int w in FinishEvent(d)) yield return w;
            Assert.DoesNotContain(worker, GamePlayScreen.spriteList);
            // Reloading the town shows that the worker leaves the map for good, while the sprites
            // the events added stay.
            Play(d).SwitchMapIndex(0, true);
            Assert.Null(Npc(10));
            Assert.Equal(2, Added(d).Count);
        }

        [Fact]
        public void EventsMoveAndPushThePlayerAndSwitchTheMap()
        {
            GameDriver.Run(d => PlayerMoves(d));
        }

        static IEnumerable<int> PlayerMoves(GameDriver d)
        {
            foreach (int w in d.StartNewGame()) yield return w;
            // The private portalStack is read by reflection so that entering and leaving the door
            // can be checked.
            var stack = GameDriver.Field<Stack<PortalInfo>>(Play(d), "portalStack");

            // The guard (event 13) walks the player to the inn's door, facing it.
            PutPlayer(d, new Vector2(1000, 352));
            foreach (int w in Talk(d)) yield return w;
            foreach (int w in Talk(d)) yield return w;
            // The walk to the door shows no page, so the script waits for the guard's next box.
            foreach (int w in d.Until(() => GamePlayScreen.gameDialogue.DrawDialogue)) yield return w;
            Assert.Equal("Just walk through the door.", Pages.Single());
            Assert.Equal(new Vector2(896, 290), Player(d).RealPosition);
            Assert.Equal(AnimationKey.Up, Player(d).CurrentAnimation);
            // Camera x may trail the centred value 896-640=256 by up to 5 px.
            Assert.InRange(Session.Camera.Position.X, 896 - 640 - 5, 896 - 640);
            // The centred camera y would be 290-360=-70, but the camera stays at 0.
            Assert.Equal(0, Session.Camera.Position.Y);
            foreach (int w in FinishEvent(d)) yield return w;
            // Walking up through the inn's door switches to map 2 and pushes a single entry on the
            // door stack.
            foreach (int w in WorldTests.Walk(d, Keys.Up, () => Play(d).CurrentMapIndex == 2)) yield return w;
            Assert.Single(stack);

            // On the road, the wind tile (28,26; event 12) pushes the player up, right, down and
            // left twice, and can blow again.
            Play(d).SwitchMapIndex(1, true);
            PutPlayer(d, new Vector2(887, 880));
            // Walking up from (887,880) triggers the wind tile at (887,830), 50 px further up.
            foreach (int w in WorldTests.Walk(d, Keys.Up, () => Play(d).EventStatus == 1)) yield return w;
            Vector2 start = Player(d).RealPosition;
            Assert.Equal(new Vector2(887, 830), start);
            Assert.Equal("A gust of wind blows you around.", Pages.Single());
            foreach (int w in Talk(d)) yield return w;
            float top = start.Y, right = start.X;
            // Follows the highest and the rightmost position the player reaches while the wind
            // blows, failing after 300 frames.
            for (int i = 0; Play(d).EventStatus != 0; i++)
            {
                Assert.True(i < 300);
                top = System.Math.Min(top, Player(d).RealPosition.Y);
                right = System.Math.Max(right, Player(d).RealPosition.X);
                yield return 1;
            }
            // Up 45 and back down 45 leaves y where it started; right 40, then left 40 twice, ends
            // 40 px left of the start: (847,830).
            Assert.Equal(start.Y - 45, top);
            Assert.Equal(start.X + 40, right);
            Assert.Equal(start + new Vector2(-40, 0), Player(d).RealPosition);
            Assert.NotNull(GamePlayScreen.eventList[12]);

            // The road's guard (event 14) takes the player back to town at (700,390) and clears
            // the door stack.
            PutPlayer(d, new Vector2(1160, 320));
            foreach (int w in FinishEventAfterTalking(d)) yield return w;
            Assert.Equal(0, Play(d).CurrentMapIndex);
            Assert.Equal(new Vector2(700, 390), Player(d).RealPosition);
            // The camera is put at the player's position minus (640,360): (700-640, 390-360) =
            // (60,30).
            Assert.Equal(new Vector2(60, 30), Session.Camera.Position);
            Assert.Empty(stack);
        }

        [Fact]
        public void TheBardsSongPausesTheMapMusicForItsLengthAndPlaysAgain()
        {
            GameDriver.Run(d => Song(d));
        }

        static IEnumerable<int> Song(GameDriver d)
        {
            foreach (int w in d.StartNewGame()) yield return w;
            // Reads the audio manager's private eventSounds map to see whether the bard's sound is
            // playing.
            var sounds = GameDriver.Field<Dictionary<string, SoundEffectInstance>>(Game1.audioManager, "eventSounds");
            Assert.Equal(MediaState.Playing, MediaPlayer.State);

            // Listening twice checks that the bard's event runs again and puts the map music back
            // each time.
            for (int time = 0; time < 2; time++)
            {
                PutPlayer(d, new Vector2(1260, 640));
                foreach (int w in Talk(d)) yield return w;
                foreach (int w in d.Until(() => GamePlayScreen.gameDialogue.DrawDialogue)) yield return w;
                Assert.Equal("La la la. Thank you for listening.", Pages.Single());
                Assert.Equal(MediaState.Paused, MediaPlayer.State);
                Assert.Equal(SoundState.Playing, sounds["bardSong"].State);

                // The one-second pause after the song's line, then the map music again.
                Stopwatch watch = Stopwatch.StartNew();
                // The one-second pause is timed with a stopwatch, because the driver turns off the
                // fixed time step and so a frame has no fixed length.
                foreach (int w in Talk(d)) yield return w;
                Assert.Equal(1, Play(d).EventStatus);
                // Waits at most 300 frames for the event to end.
                foreach (int w in d.Until(() => Play(d).EventStatus == 0, 300)) yield return w;
                Assert.True(watch.ElapsedMilliseconds >= 1000);
                // The finished song's entry has left the map, and the map music plays again.
                Assert.False(sounds.ContainsKey("bardSong"));
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
            }
        }
    }
}
