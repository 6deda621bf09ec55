/*
 * Runs the overworld part of the game. It loads maps, events, items, skills, monsters and
 * per-tileset passability tables from XML content and builds a two-layer tile map. Each frame it
 * moves the player, scrolls the camera, handles talking to NPCs, portals, map-edge exits, scripted
 * triggers and random battles. Pristine clones of the map and event lists (mapListCopy,
 * eventListCopy) are used to rebuild state for a new game or before a save is applied. Sprites
 * added or removed at run time are tracked per map index so they survive map switches and saves.
 * Map changes are staged in nextMapIndex and the player's NextPosition and carried out by
 * SwitchMap once the screen fader raises SwitchOK; TriggerSave and TriggerLoad share one
 * line-by-line text layout and must change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using EasyStorage;
using test.GameComponents;
using test.TileEngine;
using test.SpriteClasses;
using System.IO;
using System.Globalization;
using XMLContentShared;
using test.GameInformation;
namespace test.GameScreens
{
    /// <summary>
    /// Screen for walking around the current map. Much of its state is static (event list, sprite
    /// list, item and monster dictionaries, dialogue, fader), so other screens and event code reach
    /// it without an instance reference.
    /// </summary>
    public class GamePlayScreen : GameScreen
    {
        /// <summary>
        /// Static flag that blocks player movement, edge fades and portal or trigger handling while
        /// set. BattleTransition sets it; nothing in this class clears it.
        /// </summary>
        public static bool BattleInProgress
        {
            get { return battleInProgress; }
            set { battleInProgress = value; }
        }

        /// <summary>
        /// Index into eventList of the command list started when a random encounter fires.
        /// </summary>
        public static int RANDOM_BATTLE_EVENT = 3;
        /// <summary>
        /// Written as the last line of every save and restored from it by TriggerLoad.
        /// </summary>
        public static string HERO_NAME = "Alan";

        /// <summary>
        /// Width of the random spread added to MINIMUM_ENCOUNTER_RATE. With rand.Next(2000) the
        /// encounter threshold falls anywhere from 1500 to 3499 distance units.
        /// </summary>
        private const int randomBattleInterval = 2000;
        private const int MINIMUM_ENCOUNTER_RATE = 1500;
        /// <summary>
        /// Starting inventory, added one entry at a time through AddItem. Repeats raise the count,
        /// so this gives three Potions, three Ethers, two Life Seeds and one each of the two
        /// boosts.
        /// </summary>
        private string[] initialItems = new string[] { "Potion", "Potion", "Potion", "Life Seed", "Ether", "Ether", "Ether", "Life Seed", "Strength Boost", "Defense Boost" };

        public static SpriteFont spriteFont;

        // Temporary starting position for main chara
        Vector2 initialPosition;
        /// <summary>
        /// Facing restored by NewGame together with initialPosition.
        /// </summary>
        AnimationKey initialDirection = AnimationKey.Up;

        // Extra information to display
        private string info3 = "";
        /// <summary>
        /// 0 means no event is running, so input, NPC talk and triggers are live. 1 means gameEvent
        /// owns the frame: Update then calls gameEvent.Update and ignores talk presses.
        /// </summary>
        private int eventStatus = 0;
        /// <summary>
        /// Set to 1 by BattleTransition on its first call of an encounter and back to 0 by
        /// ResetBattleTransition. It keeps the fade setup from repeating each frame and freezes
        /// walking input meanwhile.
        /// </summary>
        private int randomBattleTriggered = 0;
        /// <summary>
        /// While nonzero, the player's walk animation is not switched off when input is blocked.
        /// Other code sets it.
        /// </summary>
        public int animationLock = 0;

        // Important stuff
        public ScreenManager manager;
        Engine engine;
        GameEventManager gameEvent; 

        public AnimatedSprite playerSprite;

        // Create lists to store sprite stuff

        Dictionary<int, List<AnimatedSprite>> removedSprites;
        /// <summary>
        /// addedSprites and removedSprites are keyed by map index and hold one list per map,
        /// created in LoadContent. Added sprites are drawn and updated alongside spriteList on
        /// their map. Removed ones record map-data sprites taken away, so the removal can be
        /// replayed after a reload.
        /// </summary>
        Dictionary<int, List<AnimatedSprite>> addedSprites;
        Game myGame;
        /// <summary>
        /// Candidate player position for this frame (current position plus direction times camera
        /// speed). It is used for collision, bounds, portal lookups and indoorCaseCheck, and is
        /// zeroed after an edge-triggered map switch.
        /// </summary>
        public Vector2 next;

        // Used for storing game maps, events
        List<XMLContentShared.MapData> mapList;
        /// <summary>
        /// Untouched clones of the loaded map data. Every reset (new game, applying a save)
        /// re-clones from here, because RemoveSprite edits mapList entries in place.
        /// </summary>
        List<XMLContentShared.MapData> mapListCopy;
        /// <summary>
        /// Events are looked up by index. A null entry counts as already used: it cannot start
        /// again, and its index is written into saves.
        /// </summary>
        public static List<XMLContentShared.EventData> eventList;
        public static List<XMLContentShared.EventData> eventListCopy;
        /// <summary>
        /// NPCs and chests built from the current map's data. SwitchMap clears the list and
        /// LoadSprites refills it, so it never holds sprites of other maps.
        /// </summary>
        public static List<AnimatedSprite> spriteList;
        /// <summary>
        /// Items the player holds, in display order; the counts themselves live on the shared Item
        /// objects in itemDict.
        /// </summary>
        public static List<GameComponents.Item> itemList;
        public static List<XMLContentShared.MonsterData> monsterList;

        // Used for monsters, items, tiles, passable tiles
        public static Dictionary<string, GameComponents.Monster> monsterDict;
        /// <summary>
        /// Every known item keyed by display name (underscores already turned into spaces), filled
        /// once from XML and shared by reference with itemList.
        /// </summary>
        public static Dictionary<string, GameComponents.Item> itemDict;
        public static Dictionary<string, GameComponents.Skill> skillDict;
        /// <summary>
        /// Battle map name mapped to the names of monsters that can appear there, built by
        /// LoadMonsters.
        /// </summary>
        public static Dictionary<string, List<string>> battleMapDict;
        /// <summary>
        /// Tileset name mapped to a 1950-entry array where 1 marks a tile index as passable and 0
        /// as blocked.
        /// </summary>
        public static Dictionary<string, int[]> passableTilesDict;

        // Tile Stuff, literally
        TileMap map2;
        /// <summary>
        /// Static so event and menu code can open and query dialogue boxes without a screen
        /// reference.
        /// </summary>
        public static DialogueManager gameDialogue;
        public static ScreenFader screenFader;
        Random rand;
        /// <summary>
        /// Return trail for portals. Each entry holds the map left and the player's position just
        /// before stepping onto the portal, so walking back through a portal to that map puts the
        /// player where they came from.
        /// </summary>
        Stack<PortalInfo> portalStack;

        /// <summary>
        /// Seconds component of total game time (0 to 59), used to pace NPC random walks.
        /// </summary>
        int timer;
        /// <summary>
        /// Distance the player must cover on a battle map before the next random encounter. It is
        /// rerolled after each battle starts.
        /// </summary>
        int randBattleValue;

        /// <summary>
        /// Passability table for the current map's tileset, passed to SetFromArray when layers are
        /// built.
        /// </summary>
        int[] passable;
        public int CurrentMapIndex { get { return curMapIndex; } }
        int nextMapIndex = 0;
        /// <summary>
        /// Index of the map being shown. Only SwitchMap changes it, after the new layers are built.
        /// </summary>
        int curMapIndex = 0;

        /// <summary>
        /// Per-frame verdicts for the tiles ahead of the player, as strings of the tile type.
        /// tileIn is the base layer and tileIn2 the environment layer; tileIn3 and tileIn4 are the
        /// second probe column folded into them.
        /// </summary>
        string tileIn;
        string tileIn2;
        string tileIn3;
        string tileIn4;

        /// <summary>
        /// Backing field for the static BattleInProgress property, shared by every instance.
        /// </summary>
        static bool battleInProgress;

        /// <summary>
        /// Creates the helpers, empty collections and the first encounter threshold. Content itself
        /// is loaded later in LoadContent.
        /// </summary>
        public GamePlayScreen(Game game, ScreenManager screenManager)
            : base(game)
        {
            Content = Game.Content;
            manager = screenManager;
            gameEvent = new GameEventManager(this, GameRef);
            screenFader = new ScreenFader(game);
            // Engine with 32-pixel tiles; Engine.TileWidth and TileHeight are what every
            // pixel-to-tile conversion in Update divides by.
            engine = new Engine(32, 32, game);
            initialPosition = new Vector2(700, 390);
            gameDialogue = new DialogueManager(game);
            myGame = game;
            spriteList = new List<AnimatedSprite>();
            itemList = new List<GameComponents.Item>();
            itemDict = new Dictionary<string, GameComponents.Item>();
            monsterDict = new Dictionary<string, GameComponents.Monster>();
            battleMapDict = new Dictionary<string, List<string>>();
            skillDict = new Dictionary<string, GameComponents.Skill>();
            passableTilesDict = new Dictionary<string, int[]>();
            portalStack = new Stack<PortalInfo>();
            rand = new Random();
            next = new Vector2();
            // For example, rand.Next(2000) returning 700 gives a first threshold of 2200.
            randBattleValue = MINIMUM_ENCOUNTER_RATE + rand.Next(randomBattleInterval);
            removedSprites = new Dictionary<int, List<AnimatedSprite>>();
            addedSprites = new Dictionary<int, List<AnimatedSprite>>();
            mapListCopy = new List<XMLContentShared.MapData>();
            eventListCopy = new List<XMLContentShared.EventData>();
            RanOnce = false;
            BattleInProgress = false;
        }


        /// <summary>
        /// Wrapper over eventStatus, so outside code can start (1) and end (0) the event mode.
        /// </summary>
        public int EventStatus
        {
            get
            {
                return eventStatus;
            }
            set
            {
                eventStatus = value;
            }
        }

        bool ranOnce;
        public bool RanOnce
        {
            get { return ranOnce; }
            set { ranOnce = value; }
        }

        /// <summary>
        /// Builds a walking sprite for event code, loading its sheet from Sprites\ plus spriteName.
        /// It is not added to any list; callers hand it to AddEventSprite, and
        /// LoadAddedSpritesFromSave files it by map index.
        /// </summary>
        public AnimatedSprite AddSprite(string spriteName, Vector2 spritePosition)
        {
            List<Animation> animation = new List<Animation>();

            Animation sprite = new Animation(3, 32, 48, 0, 0);
            animation.Add(sprite);

            sprite = new Animation(3, 32, 48, 0, 144);
            animation.Add(sprite);

            sprite = new Animation(3, 32, 48, 0, 48);
            animation.Add(sprite);

            sprite = new Animation(3, 32, 48, 0, 96);
            animation.Add(sprite);

            // Fifth entry with a larger 64-by-64 frame; sprites from LoadSpritesHelper and
            // LoadMainCharacter have only the first four.
            sprite = new Animation(3, 64, 64, 0, 0);
            animation.Add(sprite);

            Texture2D texture = Content.Load<Texture2D>("Sprites\\" + spriteName);
            // Screen Position starts at (-100, -100), off screen, until Update or
            // UpdateAllSpritePositions derives it from RealPosition and the camera.
            return new AnimatedSprite(myGame, texture, animation)
            {
                SpriteName = spriteName,
                Position = new Vector2(-100, -100),
                RealPosition = spritePosition
            };
        }

        /// <summary>
        /// Creates a placeholder whose only job is to carry SpriteName and OriginalPosition into
        /// RemoveSprite during a load. The texture is always the closed chest, whatever the name.
        /// </summary>
        public AnimatedSprite AddDummySprite(string spriteName, Vector2 spritePosition)
        {
            Texture2D texture = Content.Load<Texture2D>("Sprites\\treasureClosed");
            List<Animation> animation = new List<Animation>();
            Animation sprite = new Animation(1, texture.Width, texture.Height, 0, 0);
            animation.Add(sprite);
            return new AnimatedSprite(myGame, texture, animation)
            {
                SpriteName = spriteName,
                Position = spritePosition,
                RealPosition = spritePosition,
                OriginalPosition = spritePosition
            };
        }
        /// <summary>
        /// Adds to the current map's list, so the sprite is drawn and updated only while that map
        /// is shown and is written into saves under that map index.
        /// </summary>
        public void AddEventSprite(AnimatedSprite sprite)
        {
            addedSprites[curMapIndex].Add(sprite);
        }

        /// <summary>
        /// Removes the last added sprite on the current map whose name and world position match
        /// exactly. The coordinates arrive as text and go through int.Parse, which throws on
        /// non-integer input.
        /// </summary>
        public void RemoveEventSprite(string posX, string stringPosY, string name)
        {
            AnimatedSprite toRemove = null;
            foreach (AnimatedSprite addedSprite in addedSprites[curMapIndex])
            {
                if (addedSprite.SpriteName.Equals(name)
                    && addedSprite.RealPosition.X == int.Parse(posX)
                    && addedSprite.RealPosition.Y == int.Parse(stringPosY))
                    toRemove = addedSprite;
            }

            // Removal happens after the loop so the list is not changed while it is enumerated.
            // When nothing matches, nothing changes.
            if (toRemove != null) addedSprites[curMapIndex].Remove(toRemove);
        }

        /// <summary>
        /// Builds a one-frame chest sprite for entry i of the current map's parallel sprite arrays.
        /// Names get underscores turned into spaces, so ReturnIndexToRemove can match them back
        /// later. Direction and dialogue arrays are passed but not read here.
        /// </summary>
        void LoadTreasure(int i, string[] spriteNames, string[] spriteDirections, string[] spriteDialogue)
        {
            Texture2D texture = Content.Load<Texture2D>("Sprites\\treasureClosed");
            List<Animation> treasureAnimation = new List<Animation>();
            Animation treasureSprite = new Animation(1, texture.Width, texture.Height, 0, 0);
            treasureAnimation.Add(treasureSprite);
            AnimatedSprite treasureChest = new AnimatedSprite(myGame, texture, treasureAnimation);
            treasureChest.SpriteName = spriteNames[i].Trim().Replace("_", " ");
            // SpritePosition stores x and y pairs, so entry i sits at 2i and 2i+1; entry 2 reads
            // elements 4 and 5.
            int spritePosX = mapList[curMapIndex].SpritePosition[i * 2];
            int spritePosY = mapList[curMapIndex].SpritePosition[i * 2 + 1];
            treasureChest.RealPosition = new Vector2(spritePosX, spritePosY);
            treasureChest.OriginalPosition = new Vector2(spritePosX, spritePosY);
            treasureChest.SpriteEvent = mapList[curMapIndex].SpriteEvent[i];
            spriteList.Add(treasureChest);
        }

        /// <summary>
        /// Deletes a sprite's entry from one map's data so it will not reappear when the map is
        /// loaded again. With loadContext false, a live removal, the sprite also leaves spriteList
        /// and is logged in removedSprites for saving. With true, a replay during load, only the
        /// map data is edited.
        /// </summary>
        public void RemoveSprite(AnimatedSprite sprite, bool loadContext, int mapIndex)
        {
                if (!loadContext)
                {
                    spriteList.Remove(sprite);
                    removedSprites[mapIndex].Add(sprite);
                }

                // The index is found by name and original spawn position, so a sprite that has
                // walked away from its spawn point still matches.
                int index = ReturnIndexToRemove(sprite, mapIndex);

                // 999 means no entry matched; the map data is then left as it was.
                if (index != 999)
                {
                    mapList[mapIndex].SpriteName = RemoveFromString(mapList[mapIndex].SpriteName, index);
                    mapList[mapIndex].SpriteDirection = RemoveFromString(mapList[mapIndex].SpriteDirection, index);
                    mapList[mapIndex].SpriteDialogue = RemoveFromString(mapList[mapIndex].SpriteDialogue, index);
                    // Positions and walk areas are stored as pairs, so removing twice at index*2
                    // drops both numbers. For index 1 and positions [10,20,30,40,50,60], the first
                    // removal gives [10,20,40,50,60] and the second gives [10,20,50,60].
                    mapList[mapIndex].SpritePosition = RemoveFromInt(mapList[mapIndex].SpritePosition, index * 2);
                    mapList[mapIndex].SpritePosition = RemoveFromInt(mapList[mapIndex].SpritePosition, index * 2);
                    mapList[mapIndex].SpriteRandWalk = RemoveFromInt(mapList[mapIndex].SpriteRandWalk, index * 2);
                    mapList[mapIndex].SpriteRandWalk = RemoveFromInt(mapList[mapIndex].SpriteRandWalk, index * 2);
                    mapList[mapIndex].SpriteEvent = RemoveFromInt(mapList[mapIndex].SpriteEvent, index);
                }   
               
        }

        /// <summary>
        /// Linear scan of the current spriteList. It returns the last sprite with this name at
        /// exactly this world position, or null when none matches.
        /// </summary>
        public AnimatedSprite SearchSprite(string spriteName, Vector2 spritePos, int mapIndex)
        {
            AnimatedSprite ret = null;

            foreach (AnimatedSprite spr in spriteList)
            {
                if (spr.SpriteName.Equals(spriteName) && spr.RealPosition.X == spritePos.X && spr.RealPosition.Y == spritePos.Y)
                {
                    ret = spr;
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns a new array without the element at index, e.g. [5,6,7] with index 1 gives [5,7].
        /// An index outside the array throws ArgumentOutOfRangeException.
        /// </summary>
        int[] RemoveFromInt(int[] array, int index)
        {
            List<int> ret = array.ToList<int>(); // convert to list
            ret.RemoveAt(index);
            return ret.ToArray(); // convert base to array
        }

        /// <summary>
        /// Removes one entry from a colon-separated list and returns it rejoined. "Bob:Ann:Cat"
        /// with index 1 becomes "Bob:Cat", and removing the only entry gives an empty string.
        /// </summary>
        string RemoveFromString(string myString, int index)
        {
            // trim 
            myString = myString.Replace("\n", "");
            myString = myString.Trim();

            // Doubled separators are collapsed and edge colons stripped first, so the split yields
            // the same entry positions as the plain name list ReturnIndexToRemove splits.
            myString = myString.Replace("::", ":");
            myString = myString.TrimStart(':');
            myString = myString.TrimEnd(':');

            // RemoveAt throws if index is not below the number of entries after the clean-up.
            List<string> ret = new List<string>(myString.Split(':'));
            ret.RemoveAt(index);

            myString = "";
            foreach (string item in ret)
            {
                myString += item + ":";
            }

            myString = myString.TrimEnd(':');

            return myString;
        }

        /// <summary>
        /// Finds which entry of a map's sprite lists belongs to the given sprite, returning 999
        /// when none does. The stored name must contain the sprite's name with spaces turned back
        /// into underscores. The stored position pair must equal the sprite's OriginalPosition. The
        /// first match wins.
        /// </summary>
        public int ReturnIndexToRemove(AnimatedSprite sprite, int mapIndex)
        {
            int ind = mapList[mapIndex].SpriteName.Split(':').Length;
            string[] spriteNames = mapList[mapIndex].SpriteName.Split(':');
            int index = 999;

            for (int i = 0; i < ind; i++)
            {
             
                // For example, the sprite "Old Man" at original position (64, 96) matches the
                // entry "Old_Man" whose position pair is 64, 96.
                if (spriteNames[i].Trim().Contains(sprite.SpriteName.Replace(' ', '_')) 
                    && sprite.OriginalPosition.X == mapList[mapIndex].SpritePosition[i * 2]
                    && sprite.OriginalPosition.Y == mapList[mapIndex].SpritePosition[i * 2 + 1])
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// A map whose sprite name list starts with an empty entry is taken to have no sprites, so
        /// nothing is built.
        /// </summary>
        void LoadSprites()
        {
            if (mapList[curMapIndex].SpriteName.Split(':').Length != 0)
                if(mapList[curMapIndex].SpriteName.Split(':')[0].Trim() != "")
                    LoadSpritesHelper();
        }

        /// <summary>
        /// Walks the current map's parallel lists and creates a chest or an NPC for each entry. The
        /// name, direction and dialogue lists are colon-separated and must have the same number of
        /// entries. The position, walk-area and event arrays must have matching pairs or single
        /// values per entry, or an index will run past the end.
        /// </summary>
        void LoadSpritesHelper()
        {
            string[] spriteNames = mapList[curMapIndex].SpriteName.Split(':');
            string[] spriteDirections = mapList[curMapIndex].SpriteDirection.Split(':');
            string[] spriteDialogue = mapList[curMapIndex].SpriteDialogue.Split(':');
            int count = spriteNames.Length;

            for (int i = 0; i < count; i++)
            {
                // Any name containing "treasure" is built as a static chest rather than an
                // animated NPC.
                if (spriteNames[i].Trim().Contains("treasure"))
                {
                    LoadTreasure(i, spriteNames, spriteDirections, spriteDialogue);
                }
                else
                {
                    // Prep work
                    List<Animation> animation = new List<Animation>();
                    Animation sprite = new Animation(3, 32, 48, 0, 0);
                    animation.Add(sprite);

                    sprite = new Animation(3, 32, 48, 0, 144);
                    animation.Add(sprite);

                    sprite = new Animation(3, 32, 48, 0, 48);
                    animation.Add(sprite);

                    sprite = new Animation(3, 32, 48, 0, 96);
                    animation.Add(sprite);
                
                    Texture2D texture = Content.Load<Texture2D>("Sprites\\" + spriteNames[i].Trim());
                    AnimatedSprite npc = new AnimatedSprite(myGame, texture, animation);
                    npc.SpriteName = spriteNames[i].Trim().Replace("_", " ");
                    // Random walk period of 3 to 15 seconds. Update lets the NPC move only in
                    // seconds that are a multiple of it, so a value of 5 moves it in seconds 0, 5,
                    // 10 and so on.
                    npc.RandomWalk = rand.Next(13) + 3;

                    // Any text other than these four leaves the sprite's default animation.
                    if (spriteDirections[i].Trim().Equals("Left"))
                    {
                        npc.CurrentAnimation = AnimationKey.Left;
                        npc.OriginalAnimation = AnimationKey.Left;
                    }
                    else if (spriteDirections[i].Trim().Equals("Right"))
                    {
                        npc.CurrentAnimation = AnimationKey.Right;
                        npc.OriginalAnimation = AnimationKey.Right;
                    }
                    else if (spriteDirections[i].Trim().Equals("Up"))
                    {
                        npc.CurrentAnimation = AnimationKey.Up;
                        npc.OriginalAnimation = AnimationKey.Up;
                    }
                    else if (spriteDirections[i].Trim().Equals("Down"))
                    {
                        npc.CurrentAnimation = AnimationKey.Down;
                        npc.OriginalAnimation = AnimationKey.Down;        
                    }

                    int spritePosX = mapList[curMapIndex].SpritePosition[i * 2];
                    int spritePosY = mapList[curMapIndex].SpritePosition[i * 2 + 1];
                    int width = mapList[curMapIndex].SpriteRandWalk[i * 2];
                    int height = mapList[curMapIndex].SpriteRandWalk[i * 2 + 1];

                    // A walk area of 0 by 0 means the NPC stands still.
                    if (width == 0 && height == 0)
                        npc.IsAnimating = false;
                    else
                        npc.IsAnimating = true;

                    npc.RandomArea = new Vector2(width, height);
                    // The destination and start point are picked inside the walk area anchored at
                    // the listed position; rand.Next(0) returns 0, so a zero-width axis stays on
                    // the anchor. A 64-by-32 area at (200, 300) yields x from 200 to 263 and y
                    // from 300 to 331.
                    npc.RandomDest = new Vector2(spritePosX + rand.Next(width), spritePosY + rand.Next(height));
                    npc.RealPosition = new Vector2(spritePosX + rand.Next(width), spritePosY + rand.Next(height));

                    if (width != 0 || height != 0)
                    {
                        // This keeps redrawing while the sprite lies within a sprite's width of
                        // the player horizontally and within its height vertically, so it never
                        // spawns overlapping the player; if the whole walk area overlaps the
                        // player, the loop never ends. It needs playerSprite, so
                        // LoadMainCharacter must run before LoadSprites.
                        while (MathHelper.Distance(npc.RealPosition.X, playerSprite.RealPosition.X) <= playerSprite.Width && 
                            MathHelper.Distance(npc.RealPosition.Y, playerSprite.RealPosition.Y) <= playerSprite.Height)
                        {
                            npc.RealPosition = new Vector2(spritePosX + rand.Next(width), spritePosY + rand.Next(height));
                        }
                    }

                    // The listed spot, not the randomised start, is kept as OriginalPosition,
                    // because ReturnIndexToRemove matches against the map data.
                    npc.OriginalPosition = new Vector2(spritePosX, spritePosY);
                    npc.Dialogue = spriteDialogue[i].Trim();
                    // Event index started when the player talks to this NPC; 0 means plain
                    // dialogue.
                    npc.SpriteEvent = mapList[curMapIndex].SpriteEvent[i];
                    spriteList.Add(npc);
                }
            }
        }

        /// <summary>
        /// Fills skillDict from the Skills XML, then lets every party, reserve and inactive player
        /// build its skill list. That order matters if Player.LoadSkills reads skillDict.
        /// </summary>
        void LoadSkills()
        {
            List<SkillData> skillList = Content.Load<List<SkillData>>("XMLContent\\Skills");

            foreach (SkillData tempObject in skillList)
            {
                GameComponents.Skill skill = new GameComponents.Skill(
                    tempObject.Name.Replace('_', ' '),
                    tempObject.Type, tempObject.Desc,
                    tempObject.BattleOnly,
                    tempObject.Offensive,
                    tempObject.Cost,
                    tempObject.LevelReq,
                    tempObject.AffectedStats);

                // Dictionary.Add throws if two skills end up with the same display name.
                skillDict.Add(skill.Name, skill);
                skill = null;
            }

            skillList = null;

            // The same three player groups are walked in SetInitialEquip, NewGame and the save
            // code.
            foreach (KeyValuePair<string, GameInformation.Player> pair in GameRef.gameInfo.Party)
            {
                pair.Value.LoadSkills();
            }

            foreach (KeyValuePair<string, GameInformation.Player> pair in GameRef.gameInfo.Reserve)
            {
                pair.Value.LoadSkills();
            }

            foreach (KeyValuePair<string, GameInformation.Player> pair in GameRef.gameInfo.Inactive)
            {
                pair.Value.LoadSkills();
            }
        }

        /// <summary>
        /// Fills itemDict from the Items XML, grants the starting inventory and then equips default
        /// gear. Item lookups used by the last two steps only work after the dictionary is filled.
        /// </summary>
        void LoadItems()
        {
            List<ItemData> itemList = Content.Load<List<ItemData>>("XMLContent\\Items");

            foreach (ItemData tempObject in itemList)
            {
                GameComponents.Item item = new GameComponents.Item(
                    tempObject.ItemName.Replace('_', ' '), tempObject.ItemDesc, tempObject.ItemType, 
                    tempObject.EquipType, tempObject.ItemStats, tempObject.ItemCost);
                itemDict.Add(item.ItemName, item);
                item = null;
            }

            itemList = null;

            // Each name passes through AddItem, so repeated names stack instead of adding
            // duplicate list entries.
            foreach (string item in initialItems)
                AddItem(item);

            SetInitialEquip();
        }

        /// <summary>
        /// Asks every player in all three groups to put on its default equipment; it is used both
        /// at first load and by NewGame.
        /// </summary>
        void SetInitialEquip()
        {
            foreach (KeyValuePair<string, GameInformation.Player> pair in GameRef.gameInfo.Party)
            {
                pair.Value.SetDefaultEquip();
            }

            foreach (KeyValuePair<string, GameInformation.Player> pair in GameRef.gameInfo.Reserve)
            {
                pair.Value.SetDefaultEquip();
            }

            foreach (KeyValuePair<string, GameInformation.Player> pair in GameRef.gameInfo.Inactive)
            {
                pair.Value.SetDefaultEquip();
            }
        }

        /// <summary>
        /// Builds a Monster per XML entry, keyed by name, and groups monster names by battle map.
        /// Two maps sharing one battle map will draw from the same list.
        /// </summary>
        void LoadMonsters()
        {
            // Load all monsters, including w/e other stats they may have
            monsterList = Content.Load<List<MonsterData>>("XMLContent\\Monsters");
            foreach (MonsterData tempObject in monsterList)
            {
                GameComponents.Monster monster = new GameComponents.Monster(
                    tempObject.MonsterName, tempObject.Animated, tempObject.BattleMap, tempObject.DropData, tempObject.AttackData, tempObject.Level, tempObject.MaxHP, tempObject.MaxMP,tempObject.Str,tempObject.Def,
                                    tempObject.MATK, tempObject.Speed, tempObject.Stam);
                monsterDict.Add(monster.MonsterName, monster);

                // The first monster of a battle map creates its list, later ones append. Monsters
                // A and B on "Forest" give battleMapDict["Forest"] = [A, B].
                if (!battleMapDict.ContainsKey(tempObject.BattleMap))
                {
                    battleMapDict.Add(tempObject.BattleMap, new List<string>());
                    battleMapDict[tempObject.BattleMap].Add(tempObject.MonsterName);
                }
                else
                {
                    battleMapDict[tempObject.BattleMap].Add(tempObject.MonsterName);
                }

                monster = null; // good ol' garbage collection
            }
            monsterList = null;
        }

        /// <summary>
        /// Adds one of an item. Underscores are turned into spaces so XML-style names also work. An
        /// unknown name throws KeyNotFoundException.
        /// </summary>
        public void AddItem(string identifier)
        {
            identifier = identifier.Replace('_', ' ');
            // The item object joins itemList only the first time; later adds only raise its count.
            if (!itemList.Contains(itemDict[identifier]))
            {
                itemList.Add(itemDict[identifier]);
            }
            
            // finally increment the range
            if (itemDict[identifier].ItemAmount < 99)
                itemDict[identifier].ItemAmount += 1;
        }

        /// <summary>
        /// Same as AddItem but places a newly held item at a list position. If index is at or past
        /// the end, the item goes to the front instead.
        /// </summary>
        public void AddItem(string identifier, int index)
        {
            identifier = identifier.Replace('_', ' ');
            if (!itemList.Contains(itemDict[identifier]))
            {
                // The position only matters when the item was not held; an item already in the
                // list keeps its place.
                if (index >= itemList.Count)
                {
                    itemList.Insert(0, itemDict[identifier]);
                }
                else
                {
                    itemList.Insert(index, itemDict[identifier]);
                }
            }

            // finally increment the range
            if (itemDict[identifier].ItemAmount < 99)
                itemDict[identifier].ItemAmount += 1;
        }

        /// <summary>
        /// Returns -1 if the item is not currently held. Unlike AddItem, this lookup does not
        /// translate underscores.
        /// </summary>
        public int GetItemIndex(string identifier)
        {
            return itemList.IndexOf(itemDict[identifier]);
        }

        /// <summary>
        /// Takes one away and drops the item from the list when the count reaches exactly zero. The
        /// count is not guarded, so calling this on an item at zero makes it negative.
        /// </summary>
        public void RemoveItem(string identifier)
        {
            itemDict[identifier].ItemAmount -= 1;
            if (itemDict[identifier].ItemAmount == 0)
            {
                itemList.Remove(itemDict[identifier]);
            }
        }

        public string GetItemDescription(string identifier)
        {
            return itemDict[identifier].ItemDesc;
        }

        /// <summary>
        /// Builds one passability array per tileset name. Each list below is a set of tile indices
        /// that may be walked on; every other index stays 0 and blocks. Any index 1950 or higher
        /// would throw, and a repeated index is harmless.
        /// </summary>
        void LoadTilesInformation()
        {
            int[] RoadPassableTiles = new int[] {788, 555, 196, 198, 0, 7, 8, 9, 10, 11, 12, 26, 27, 28, 29, 30, 37, 38, 39, 40, 41, 42, 56, 57, 58, 59, 60, 67, 68, 69, 70, 71, 72, 79,84,
            88, 89, 90, 97, 98, 99, 100, 101, 102, 109, 114, 128, 131, 139, 142, 144, 151, 152, 153, 169, 172, 174, 179, 120, 150, 181, 182, 183, 188, 197, 199, 200, 201, 202, 203, 204, 211,
            212, 213, 225, 229, 230, 231, 232, 233, 234, 237, 238, 239, 240, 241, 242, 243, 244, 245, 246, 247, 248, 249, 250, 251, 252, 255, 259, 260, 267, 268, 269, 270, 271, 272, 273,
            274, 275, 276, 277, 278, 279, 280, 281, 282, 292, 294, 297, 298, 299, 300, 301, 302, 303, 304, 305, 306, 307, 308, 309, 310, 311, 312, 318, 320, 322, 323, 324, 327, 328, 329,
            330, 331, 332, 333, 334, 335, 336, 337, 338, 339, 340, 341, 342, 349, 350, 351, 352, 353, 354, 361, 362, 363, 364, 365, 366, 367, 368, 369, 370, 371, 372, 387, 388, 389, 390,
            391, 392, 393, 394, 395, 396, 397, 398, 399, 400, 401, 402, 417, 418, 419, 420, 421, 422, 423, 424, 425, 426, 427, 428, 429, 430, 431, 432, 435, 436, 437, 442, 443, 444, 445,
            446, 447, 448, 449, 450, 451, 452, 453, 454, 455, 456, 457, 458, 459, 460, 461, 462, 472, 474, 477, 478, 479, 480, 487, 488, 489, 490, 491, 492, 494, 495, 496, 497, 508, 509,
            510, 517, 518, 519, 520, 521, 522, 524, 525, 526, 527, 538, 539, 540, 547, 548, 549, 550, 551, 552, 553, 554, 557, 568, 569, 570, 577, 578, 579, 580, 581, 582, 597, 600, 608, 611, 
            630, 649, 652, 653, 654, 668, 671, 676, 677, 678, 679, 682, 683, 684, 685, 686, 687, 688, 689, 690, 701, 709, 710, 711, 712, 713, 714, 721, 722, 723, 724, 725, 726, 727, 728,
            729, 730, 731, 732, 739, 740, 745, 746, 748, 751, 752, 753, 754, 755, 756, 757, 758, 759, 760, 761, 762, 768, 781, 782, 783, 784, 785, 786, 787, 789, 790, 791, 792, 793, 794, 795,
            811, 812, 813, 814, 815, 816, 817, 818, 819, 820, 821, 822, 823, 824, 825, 832, 834, 837, 838, 839, 840, 841, 842, 843, 844, 845, 846, 847, 848, 849, 850, 851, 852, 867, 868,
            869, 870, 871, 871, 872, 873, 874, 875, 876, 877, 878, 879, 880, 881, 882, 897, 898, 899, 900, 901, 902, 903, 904, 905, 906, 907, 908, 909, 910, 911, 912, 915, 916, 917,
            922, 923, 924, 925, 926, 927, 928, 929, 930, 931, 932, 933, 934, 935, 936, 937, 938, 939, 940, 941, 942, 952, 954, 960, 967, 968, 969, 970, 971, 972, 974, 997, 998, 999, 1000,
            1001, 1002, 1027, 1028,1029, 1030, 1031, 1032, 1034, 1036, 1045, 1046, 1047, 1048, 1049, 1050, 1057, 1058, 1059, 1060, 1061, 1062, 1080, 1087, 1088, 1089, 1090, 1091,
            1092, 1093, 1094, 1095, 1139, 1097, 1138, 1137, 1136, 1135, 1130, 1122, 1121, 1120, 1118, 1119, 1117, 1109, 1108, 1107, 1106, 1105, 1147, 1148, 1149, 1150, 1152, 1151, 1156,
            1157, 1165, 1166, 1167, 1168, 1177, 1178, 1179, 1180, 1181, 1182, 1186, 1187, 1231, 1275, 1274, 1273, 1271, 1272, 1230, 1229, 1228, 1227, 1226, 1225, 1220, 1219, 1268,
            1269, 1270, 1267, 1266, 1265, 1264, 1263, 1262, 1261, 1217, 1216, 1319, 1318, 1317, 1316, 1218, 1212, 1211, 1210, 1208, 1209, 1207, 1206, 1205, 1204, 1203, 1202, 1201, 1198,
             1197, 1196, 1194, 1192, 1191, 1193, 1188, 1233, 1232, 1234, 1235, 1236, 1237, 1238, 1239, 1240, 1241, 1242, 1243, 1382, 1245, 1246, 1247, 1248, 1256, 1255, 1257, 1258, 1259,
            1276, 1277, 1278, 1287, 1286, 1288, 1289, 1290, 1291, 1292, 1293, 1294, 1295, 1296, 1297, 1298, 1299, 1300,1301, 1302, 1304, 1362, 1360, 1361, 1359, 1358, 1357, 1356, 1355,
            1354, 1353, 1352, 1351, 1350, 1381, 1349, 1320, 1321,1327, 1322, 1323, 1324, 1325, 1332, 1653, 1328, 1383, 1330, 1329, 1331, 1326, 1384, 1385, 1386, 1387, 1388, 1390, 1391, 1389, 1392,
            1397, 1405, 1406, 1407, 1451, 1450, 1449, 1448, 1447, 1410, 1409, 1408,1411,1412,1413,1414,1415,1416,1417,1418,1419,1420,1421,1422, 1429, 1430, 1435, 1436, 1437,
            1482, 1481, 1480, 1479, 1478, 1477, 1455, 1454, 1452, 1453, 1507, 1508, 1509, 1510, 1511, 1512, 1513, 1514, 1515, 1517, 1525, 1526, 1527, 1528, 1530, 1529, 1537, 1538, 1539, 1577, 1575, 1574, 1573, 1571, 1569,
            1568, 1567, 1542, 1540, 1541, 1585, 1586, 1587, 1597, 1598, 1599, 1627, 1668, 1659, 1658,1657,1648, 1647,1646, 1628, 1629, 1672, 1681, 1682, 1683, 1684, 1685, 1686, 1687, 1688, 1689, 1690, 1691, 1692,
            1700, 1698, 1699, 1711, 1710, 1712, 1713, 1714, 1715, 1759, 1758, 1757, 1756, 1755, 1754, 1753, 1752,1751,1749,1748,1746,1745,1744,1743,1742,1740,1738,1737,1735,1734,1803,1802,1801,1798,1797,1796,1844,
            1845, 1890, 1891, 1889, 1887, 1886, 1888, 1885, 1843, 1842, 1841, 1840, 1839, 1838, 1837, 1836, 1835, 1834, 1833, 1832, 1831, 1784, 1830, 1783, 1829, 1877,1916,1910,
            1909, 1902, 1907, 1901, 1900, 1899, 1898, 1897, 1896, 1895, 1894, 1893, 1892, 1856, 1766, 1767, 1768, 1769, 1770, 1771, 1772, 1774, 1773, 1775, 1776, 1777, 1778, 1779, 1780, 1781,
            1782, 1728, 1727, 1726, 1725,1723,1724, 1722, 1721, 1720, 1719,1718, 1717, 1716, 1705, 1706, 1707, 1709, 1708};

            // Tiles read from a tileset are looked up by index in this array, so its 1950 slots
            // must cover every tile index the tilesets use.
            int[] passableTiles = new int[1950];
            foreach (int num in RoadPassableTiles)
            {
                passableTiles[num] = 1;
            }
            passableTilesDict.Add("Road", passableTiles);

            int[] DangPassableTiles = new int[] {0, 7, 174, 204, 144, 169, 229, 649, 709, 8, 9, 10, 11, 12, 13, 14, 15, 37, 38, 39, 40, 41, 42, 84, 83, 82, 74, 72, 71, 70, 69, 68,
            67, 53, 44, 45, 46, 47, 97, 98, 99, 100, 101, 102,112,113,114,119,120,128,129,131,188, 187, 189, 241, 242, 243,244,245,246, 248,260,259,306,305,304,303,301,302,298,299,
            297,295,296,276,275, 274, 271,272, 308, 331,333, 332,334, 335, 336,395,393, 394, 392,391, 387,386,377,376, 375, 374,368,367,366,365,364,363,362,361,404,406, 405, 407,451, 452,
            453, 455,454,456,396,440,401, 441,442, 443,444,450,525,524,526, 527, 510,509, 488,491,494,538,495,533,554,562,563,564,607,608, 609, 611,594,593,592, 667, 669, 668, 671, 672,
            670,728, 726,725,724,723,722,721,713,712,711,710, 709,751,752,753,754,755, 756, 781, 776, 777,778,779,782,783,784,785,786,788,816,814,815,812,813,811, 845,841,842, 843,844,846,
            848,847,849,855,854,856,857,866,860,859,867,871,873, 872,874,870,869,875,876,917,918,915,916,914, 906, 904,905,903,902,901,894,893,898,900,899,887, 886,885,884,881,931,933,
            932, 934,935,936,1011, 1009, 1008,1006,1007,1005,973,1069, 1070,1072,1071, 1073,1074,1076, 1075, 1077,1087,1088,1089, 1132,1091,1131,1130,1129,1147,1149,1148,1100,1101,1102,
            1150, 1151,1152,1153,1154,1155,1156,1157, 1158, 1160,1161, 1159,1162, 1184,1272,1271, 1270,1269,1268,1231,1187, 1267,1266,1264,1265,1263,1262,1261,1260,1258,1259,
            1212, 1211, 1209,1210,1208,1207,1206,1205,1204,1203,1202,1201,1193,1192,1191,1190,1189,1188,1232,1234,1233, 1235,1236,1237,1238,1241,1239, 1242,1240,1244,1245,1243,1317,
            1318, 1319,1302,1301,1299,1298,1297,1296,1295,1293,1300,1294,1292,1291,1321,1320, 1322,1323,1324,1325,1326,1331,1328,1337,1330,1338,1336,1352,1354,1351,1353,1355,
            1356,1388,1385,1382,1380,1379,1378,1377,1376,1375,1410,1413,1412,1416,1414,1409,1408,1411,1455,1453,1456,1457,1458,1415, 1438,1439,1440,1448,1451,1491,1489,1488,1493,1487,
            1485,1486, 1549,1550, 1552,1551,1553,1554,1557,1556,1555,1571,1568,1572,1569,1671,1627,1670, 1669,1715, 1714, 1713,1712, 1710,1711,1800,1802,1803,
            1801,1798,1799,1797,1889,1888,1890,1891,1752,1751,1750,1749,1748,1747,1746,1745,1744,1742,1741,1743,1831,1832,1833,1834,1835,1836,1791,1920,1919,1918,1871,1739,
            1738,1740,1722,1721,1720,1719,1718,1717,1716,1673, 1629,1628,1630,1631,1632,1681,1682, 1683,1684,1686,1674,1685,1688,1687,1689, 1690,1691,1692, 1693, 1694, 1695,
            1700,1706,1782, 1781,1780,1779,1778,1777, 1776, 1775, 1773,1774,1771,1772, 1806,1805,1804,1862,1861,1860,1859, 1858,1857,1893, 1892, 1894, 1895, 1896,
            1868, 1863, 1864,1865};

            // A fresh array per tileset, so the tables do not share entries.
            passableTiles = new int[1950];
            for (int i = 0; i < DangPassableTiles.Length; i++)
            {
                passableTiles[DangPassableTiles[i]] = 1;
            }

            passableTilesDict.Add("Dang", passableTiles);

            int[] Town1PassableTiles = new int[] { 0, 7, 8, 9, 11, 10 , 12, 21,19, 22,23,25,53,52,68,67, 69,70,71,72, 37,38, 39,40,41,42,83, 131, 128,100,101,102,99, 98, 97,
            139,142,143,144,145,148,149,150,167,172,204,202,203,192,191,190, 231, 230, 229, 232,222, 221,220, 241, 242,243,244,245,246,247,248,249,250,251,252,259,260,307, 306,305,
            304, 303, 302, 301,282,281,280,279,278,277, 276, 275,274, 273,272,271,308,309, 312, 311, 310,323, 324,331, 332, 333, 334, 335, 336,337, 338,339,340,341,342,395,394,393,392,
            391,390,389, 388,387, 380,381, 372,371,369,370, 368, 366,367,365,364, 363,362,361,396,398,397, 399,400,402,401,418,419,420,417, 426, 421, 423,422,424, 425,429,427,428,431,
            430,432, 437,439,438 ,474,473, 472, 471,470,469,468,467,462,461, 460,459,458, 457, 456, 455,454,411, 410,412, 453,452, 451, 450, 448, 449,447, 443, 441,488,487,489,496, 491,
            500,499, 495,494,498,501,502,503,517,518,519,523,526,524,527,567,533,532,537,547,548,577,549, 578,579,607,610,608,609, 611,612,701,702,700,698, 699,697, 642, 641,640, 639,
            638,637, 672,671,670,669,668,667,623, 624,619,712,718,719,721,720,722,723,724,725, 727,728,726,729,731, 788,789,787,783,781,782, 784,785,786,759,758,756,757,755, 754,753,752,751,
            811,812,813,814,815,818,817,816,879,819,878, 877,876,874,875,872, 873, 871, 870,869,868,867,863,864,861,852,851,850, 849,848,847,846,845,844,843,842,841,840,839,838,836,837,
            885,886,882,881,880, 890,891,892,893, 894,896,897,898,899, 900,901,902, 903,904, 907,905,906,908, 909,910, 911, 912, 923,921,919,967,960,957,954,956,955,953,952,949,951,950,
            942,941,940, 939,938,937,935,936,934, 933,932,931,930,929,928,927,926,924,925,968,969, 970,971,972,982,983,1043,1032,1031,1030,1029,1028,1027,1013,1012,
            1057,1058,1059,1060,1061,1062,1088, 1091,1099,1140,1139,1138,1134,1133,1132,1130, 1131, 1121, 1120,1122,1104,1103,1102,1148,1151,1152,1150,1162,1163,1164,1181,1180,1182,
            1231,1212,1211,1210,1209,1208,1207,1206,1205,1204,1203,1202,1201,1192,1191,1190,1189, 1236,1232,1233,1234,1235,1237,1238,1239,1240,1242, 1241,1261,1262,1263, 1264, 1265,
            1266,1267, 1269, 1268, 1270,1271,1272,1302,1301,1300,1299,1298,1297,1296,1295,1294,1293,1292, 1291,1283, 1284, 1279,1277,1321,1322,1323,1324,1325,1326,1327,1329,1328,
            1336,1331,1337,1338,1352,1349,1350,1348,1351,1353, 1354,1355,1356,1357,1358,1359,1363,1407,1403,1402,1401,1400, 1399, 1398,1397,1396,1395, 1388,1391,1387,1389,1386,
            1385,1340,1341,1384, 1383, 1381, 1382,1380,1379,1378, 1372,1371, 1370, 1410,1409,1408,1411,1412,1413,1414,1416,1415,1417,1418, 1419,1429,1430,1431,1432,1433,1434,1438,
            1439,1440,1447,1448,1449,1451,1482,1481,1480,1479,1478,1477,1507,1508,1512,1511,1510,1509,1538,1539,1537,1580,1578,1579,1577,1569,1560,1559,1557,1556,1558,1715,1714,1713,1712,
            1711,1708, 1686,1685,1684,1683,1682,1681, 1716,1720,1721,1722,1741,1743,1742,1744,1746,1745, 1752,1750,1751,1801,1802,1803,1891, 1890,
            1889,1888,1887,1886,1885,1842,1841,1840,1839,1838,1837,1836,1835,1834,1833,1832,1830,1831,1920,1919,1918,1829, 1828,1917, 1916, 
            1915,1781,1782,1780,1776,1775,1774, 1773, 1772, 1771,1688,1892,1893, 1861,1860,1859,1858,1862,1863,1866,1865,1864,1867,1868,1869, 1871, 1870,1872,1667};

            passableTiles = new int[1950];
            foreach (int num in Town1PassableTiles)
            {
                passableTiles[num] = 1;
            }
            passableTilesDict.Add("Town1", passableTiles);

            // This table also lists some indices twice; that only sets the same slot again.
            int[] InteriorPassableTiles = new int[] { 0, 8, 103, 104, 223, 224, 391, 392, 393, 671, 672, 700, 701, 702, 670, 874, 875, 876, 906, 934, 935, 904, 905, 936, 371, 343, 344, 453, 452, 451, 391, 392, 393,
                423, 422,421, 11, 105, 106};

            passableTiles = new int[1950];
            foreach (int num in InteriorPassableTiles)
            {
                passableTiles[num] = 1;
            }
            passableTilesDict.Add("Interior1", passableTiles);

            int[] CastlePassableTiles = new int[] {0, 1710, 1870, 1871, 1872, 1900, 1901, 1902, 1864, 1866, 1835,1834,1836,1739,1691, 1465, 1466, 1467, 1468, 1469,
            1470, 1495, 1496,1497,1498,1499, 1500, 1164,1134,684,654, 1150,1152,7,8,9,11,25,26,27,28,37,38,39,85,69,68,67,60,58,57,56,55, 88,90,97,98,99,104,115,116,117,
            128,131,30,127, 129, 130, 136, 137,147, 146, 145,157,158,159,166,167,219,218,217,207,204,188,194,191,187,189,177,237,241,242,243,244,245,246,248,250,252,
            251,249, 306,260,305,304,303,302,301,282,281, 280, 278,276,275,274,272,273,271,308,311,310,312,319,321,322,323,324,331,332,333,334,335,336,338,
            340,342,341,350, 569,439,425,568,422,411, 410, 409,398,440,441,446,449,560, 469,470,471,472,570,510,508,501,500,499,488,559,561,830,698,589,590,591,
            592,593,594,599,600, 597,608,610,611,612,702,701,700,642,641,640, 630,629,624,623,622,660,670,671, 672, 674,675,676,684,690,744,743,742,741,740,739,
            734,733, 731,728,726,725,724,723,722,721,717,718,714,751,752,753,755,754,756,763,764,855,856, 735,736,825,826,765,766,781,782,783,784, 785,786,791,
            747,824,823,788,816,814,815,813,812,811,796,795,794,793,842,841,843,845,848,1301,849,853,854,851,852,909,908,907,902,899,929,932,938,959,956,1011,1010,
            1009,1002,1001,1000,999,998,997, 980, 972, 968, 969, 971,1027,1028,1029,1032,1031,1030,1180,1181, 1092,1091,1090,1089,1088,1087,1184,1183,1182,1107,1108,1120,1121,
            1122,1151,1234,1235,1236,1243,1244,1261,1262,1263,1265,1266,1264,1268,1271,1272, 1274,1304,1303,1298,1296,1295,1294,1293,1292,1291,1204,1205,1206,1208,1211,1213,1214,1259,
            1220,1260, 1321,1323,1325,1322,1327,1328,1329,1330,1332,1331,1333,1334, 1351,1352, 1353, 1383, 1382,1381,1379,1409,1412,1411,1413, 1418,
            1436,1439,1448,1449,1450,1451,1539,1538,1537,1493,1546,1547,1548,1549,1551,1670, 1669,1671,1627,1713,1712,1711,1801,1802,1803,1891,1447,1482,
            1481,1480,1572,1571,1570,1569,1568,1657,1658,1659,1660,1661,1662,1567,1832,1871,1833,1452,1540,1541,1542,1630,1632,1631,1629,1628,1586,1585,1587, 1589,1588,
            1649,1700, 1680, 1678,1677,1674,1682, 1681,1683,1639, 1685,1741,1742,1743,1744,1745,1746,1836,1835,1834, 1861,1862,1808,1863,1865,1804,1868,1805,1806,1892,1893,
            1904, 1874, 1901,1898,1807,1809,1810,1811,1812,1813,1814, 1823,1824,1822}; 

            passableTiles = new int[1950];
            foreach(int num in CastlePassableTiles)
            {
	            passableTiles[num] = 1;
            }
            passableTilesDict.Add("Castle", passableTiles);
        }

        /// <summary>
        /// Loads everything the overworld needs and shows the first map (curMapIndex starts at 0).
        /// Order matters: items come before skills, the passability tables before the layers that
        /// use them, and the player before the NPCs, whose spawn loop needs playerSprite.
        /// </summary>
        protected override void LoadContent()
        {

            screenFader.LoadContent();
            mapList = Content.Load<List<XMLContentShared.MapData>>("XMLContent\\Maps");
            // Clones are taken before anything edits mapList, so resets always start from the XML
            // as loaded.
            foreach (XMLContentShared.MapData item in mapList)
            {
                mapListCopy.Add(item.Clone());
            }

            // One added and one removed list per map index, so later lookups by any valid map
            // index never miss.
            for (int i = 0; i < mapList.Count; i++)
            {
                addedSprites.Add(i, new List<AnimatedSprite>());
                removedSprites.Add(i, new List<AnimatedSprite>());
            }
            // Load event sequences
            eventList = Content.Load<List<XMLContentShared.EventData>>("XMLContent\\Events");
            // Events are cloned for the same reason: loading a save or starting anew nulls out
            // used events in eventList.
            foreach (XMLContentShared.EventData item in eventList)
            {
                eventListCopy.Add(item.Clone());
            }

            // Load items and weapons
            LoadItems();
            LoadSkills();
            LoadMonsters();
            LoadTilesInformation();

            spriteFont = Content.Load<SpriteFont>(@"Fonts\menuFont");

            // Load Dialogue

            gameDialogue.LoadContent();
            

            // create two tilemap layers and tiles
            Texture2D tilesetTexture = Content.Load<Texture2D>("Tiles\\" + mapList[curMapIndex].TileSet);
            // Tiles per row and column come from the texture size; a 512 by 1024 texture gives 16
            // by 32 tiles. The same Tileset is added twice below, once for each layer.
            Tileset tileset = new Tileset(tilesetTexture, tilesetTexture.Width / Engine.TileWidth, tilesetTexture.Height / Engine.TileHeight, Engine.TileWidth, Engine.TileHeight);

            // Layers are square, with side length the square root of the array length; 1600 tiles
            // give a 40 by 40 layer.
            int size = (int)Math.Sqrt(mapList[curMapIndex].BaseLayer.Length);
            MapLayer baseLayer = new MapLayer(size, size);
            size = (int)Math.Sqrt(mapList[curMapIndex].LayerArray.Length);
            MapLayer envLayer = new MapLayer(size, size);
            List<MapLayer> layerList = new List<MapLayer>();
            List<Tileset> tilesetList = new List<Tileset>();
            tilesetList.Add(tileset);
            tilesetList.Add(tileset);
            layerList.Add(baseLayer);
            layerList.Add(envLayer);
            

            // The map's TileSet name must be one of the five keys added in LoadTilesInformation,
            // or the lookup throws.
            passable = passableTilesDict[mapList[curMapIndex].TileSet];
            baseLayer.SetFromArray(mapList[curMapIndex].BaseLayer, mapList[curMapIndex].PortalLayer, 1, passable);
            envLayer.SetFromArray(mapList[curMapIndex].LayerArray, mapList[curMapIndex].PortalLayer, 1, passable);
            map2 = new TileMap(tilesetList, layerList, this);

            // Music for the first map starts here; later switches use PlayMapSwitch instead.
            Game1.audioManager.Play(mapList[curMapIndex].MapMusic);

            // The player is created before LoadSprites, whose spawn check measures against it.
            LoadMainCharacter();
            LoadSprites();
            base.LoadContent();
            
        }

        /// <summary>
        /// Empties the portal return trail, after which the next portal always counts as a fresh
        /// trip.
        /// </summary>
        public void clearStack()
        {
            portalStack.Clear();
        }

        public string getTilesetName()
        {
            return mapList[curMapIndex].TileSet;
        }

        /// <summary>
        /// Puts the player at the centre of the view by placing the camera's top-left corner half a
        /// viewport up and left of the player.
        /// </summary>
        void ResetCamera()
        {
            // set up the initial camera position
            Session.Camera.Position.X = playerSprite.RealPosition.X - Engine.ViewportWidth / 2;
            Session.Camera.Position.Y = playerSprite.RealPosition.Y - Engine.ViewportHeight / 2;
            Session.Camera.LockCamera();
        }

        /// <summary>
        /// Builds the player sprite with the same four animation entries as NPCs, placed at
        /// initialPosition facing initialDirection, then centres the camera on it.
        /// </summary>
        public void LoadMainCharacter()
        {
            List<Animation> initAnimationList = new List<Animation>();

            Animation initAnimation = new Animation(3, 32, 48, 0, 0);
            initAnimationList.Add(initAnimation);

            initAnimation = new Animation(3, 32, 48, 0, 144);
            initAnimationList.Add(initAnimation);

            initAnimation = new Animation(3, 32, 48, 0, 48);
            initAnimationList.Add(initAnimation);

            initAnimation = new Animation(3, 32, 48, 0, 96);
            initAnimationList.Add(initAnimation);

            Texture2D sheetTexture = Content.Load<Texture2D>(@"Sprites\Alan");
            playerSprite = new AnimatedSprite(myGame, sheetTexture, initAnimationList);
            playerSprite.CurrentAnimation = initialDirection;
            playerSprite.IsAnimating = true;
            playerSprite.SpriteName = "MainCharacter";
            playerSprite.RealPosition = initialPosition;

            ResetCamera();
        }

        /// <summary>
        /// Map changes go through nextMapIndex; curMapIndex is only updated inside SwitchMap after
        /// the new layers are built.
        /// </summary>
        public void SwitchMapIndex(int mapIndex, bool fromSave)
        {
            nextMapIndex = mapIndex;
            SwitchMap(fromSave);
        }

        /// <summary>
        /// Rebuilds the tile layers, music and NPCs for nextMapIndex. With fromSave false, the
        /// player is moved to NextPosition and the camera re-centred. With true, the caller handles
        /// positions. Existing Tileset objects get the new texture and size rather than being
        /// replaced, and the layers are swapped into map2.
        /// </summary>
        public void SwitchMap(bool fromSave)
        {
            // The map size is set from the new base layer before anything is built, using the same
            // square-root rule as LoadContent.
            int size = (int)Math.Sqrt(mapList[nextMapIndex].BaseLayer.Length);
            TileMap.ChangeDimensions(size);

            // set up the initial camera position
            if (!fromSave)
            {
                // Screen Position is set at once so the first frame on the new map draws the
                // player in the right place.
                playerSprite.RealPosition = playerSprite.NextPosition;
                Session.Camera.Position.X = playerSprite.RealPosition.X - Engine.ViewportWidth / 2;
                Session.Camera.Position.Y = playerSprite.RealPosition.Y - Engine.ViewportHeight / 2;
                Session.Camera.LockCamera();
                playerSprite.Position = playerSprite.RealPosition - Session.Camera.Position;
                next = Vector2.Zero;
            }

            // Old NPCs go away here; LoadSprites below fills the list for the new map, while added
            // sprites stay in their per-map lists.
            spriteList.Clear();


            // create two tilemap layers and tiles
            Texture2D tilesetTexture = Content.Load<Texture2D>("Tiles\\" + mapList[nextMapIndex].TileSet);
            // Both layers share one tileset texture, so both entries are updated to the new one.
            foreach (Tileset tileSet in map2.getTilesetList)
            {
                tileSet.TileSetTexture = tilesetTexture;
                tileSet.TilesHigh = tilesetTexture.Height / tileSet.TileHeight;
                tileSet.TilesWide = tilesetTexture.Width / tileSet.TileWidth;
            }

            passable = passableTilesDict[mapList[nextMapIndex].TileSet];
            MapLayer baseLayer = new MapLayer(size, size);
            size = (int)Math.Sqrt(mapList[nextMapIndex].LayerArray.Length);
            MapLayer envLayer = new MapLayer(size, size);
            map2.getLayerList[MapLayer.BASE_LAYER] = baseLayer;
            map2.getLayerList[MapLayer.ENV_LAYER] = envLayer;

            map2.getLayerList[MapLayer.BASE_LAYER].SetFromArray(mapList[nextMapIndex].BaseLayer, mapList[nextMapIndex].PortalLayer, 1, passable);
            map2.getLayerList[MapLayer.ENV_LAYER].SetFromArray(mapList[nextMapIndex].LayerArray, mapList[nextMapIndex].PortalLayer, 1, passable);

            // curMapIndex changes only now, because LoadSprites and every per-frame lookup read
            // it.
            curMapIndex = nextMapIndex;
            Game1.audioManager.PlayMapSwitch(mapList[curMapIndex].MapMusic);

            LoadSprites();
        }

        /// <summary>
        /// One overworld frame. The steps run in this order: apply a pending map switch, read
        /// input, compute the next position, check bounds and tiles, handle NPCs, scroll the
        /// camera, move the player, then act on portals, triggers or encounters. Finally sprites,
        /// events and the fader are updated.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            gameDialogue.Update(gameTime);

            // SwitchOK marks the point during the fade at which the pending map change in
            // nextMapIndex is performed.
            if (screenFader.SwitchOK)
                SwitchMap(false);


            // outOfBounds means the player has stepped past an edge that leads to another map.
            // outOfBoundsStopCamera means the edge leads nowhere, so movement and scrolling stop.
            bool outOfBounds = false;
            bool outOfBoundsStopCamera = false;

            Vector2 direction = new Vector2();

            // check out of bounds

            if(!gameDialogue.DrawDialogue && eventStatus == 0 && !screenFader.IsFadeOut && !screenFader.IsFadeSpecial && !screenFader.IsFadeIn)
            {
                // G or the Y button opens the item menu, but only when no dialogue, event or fade
                // is active.
                if (InputManager.KeyReleased(Keys.G) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.Y))
                {
                    GameRef.itemScreen.InvokeMenu();
                    manager.ChangeScreens(GameRef.itemScreen);
                    GameMenuScreen.screenFader.FadeMeIn();
                }

                // Later checks win on the same axis: holding Up and Down gives Down, and holding
                // Left and Right gives Right.
                if (InputManager.KeyDown(Keys.Up) || InputManager.ButtonDown(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickUp) || InputManager.ButtonDown(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadUp))
                {
                    direction.Y = -1;
                    playerSprite.CurrentAnimation = AnimationKey.Up;
                }
                if (InputManager.KeyDown(Keys.Down) || InputManager.ButtonDown(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickDown) || InputManager.ButtonDown(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadDown))
                {
                    direction.Y = 1;
                    playerSprite.CurrentAnimation = AnimationKey.Down;
                }
                if (InputManager.KeyDown(Keys.Left) || InputManager.ButtonDown(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickLeft) || InputManager.ButtonDown(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadLeft))
                {
                    direction.X = -1;
                    playerSprite.CurrentAnimation = AnimationKey.Left;
                }
                if (InputManager.KeyDown(Keys.Right) || InputManager.ButtonDown(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickRight) || InputManager.ButtonDown(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadRight))
                {
                    direction.X = 1;
                    playerSprite.CurrentAnimation = AnimationKey.Right;
                }

                // Diagonals are scaled to unit length, so (1, 1) becomes about (0.707, 0.707) and
                // diagonal moves are not faster.
                if (direction != Vector2.Zero)
                    direction.Normalize();
                info3 = direction.Y.ToString();
            }
            // 999 means no portal or trigger under the player; values up to 1000 are target map
            // indices and values above 1000 are event triggers.
            int portalIndex = 999;

            // Next time
            next.X = playerSprite.RealPosition.X + ((direction.X) * Session.Camera.Speed);
            next.Y = playerSprite.RealPosition.Y + ((direction.Y) * Session.Camera.Speed);

            // Defaults used when the tile probes below are skipped or throw, so the move is then
            // allowed by tiles.
            tileIn = "Passable";
            tileIn2 = "Passable";
            tileIn3 = "Passable";
            tileIn4 = "Passable";

            // The usable area is the map size minus one sprite, so the sprite's far edge stays on
            // the map.
            if (next.X > TileMap.WidthInPixels - playerSprite.Width ||
                next.X < 0 || next.Y > TileMap.HeightInPixels - playerSprite.Height ||
                next.Y < 0)
            {
                // if we reach this, then we are out of bounds and will stop scrolling the map
                outOfBounds = true;
                if (next.X > TileMap.WidthInPixels - playerSprite.Width)
                {
                    // NextMap holds neighbour indices per edge: X for the right edge, Y for the
                    // left, W for the bottom and Z for the top, with 999 meaning no neighbour.
                    // Only one edge is handled per frame, with the right edge checked first.
                    if ((int)mapList[curMapIndex].NextMap.X == 999)
                    {
                        outOfBounds = false;
                    }
                    else
                    {
                        nextMapIndex = (int)mapList[curMapIndex].NextMap.X;
                        playerSprite.NextPosition = mapList[nextMapIndex].StartLeft;
                    }
                }
                else if (next.X < 0)
                {
                    if ((int)mapList[curMapIndex].NextMap.Y == 999)
                    {
                        outOfBounds = false;
                    }
                    else
                    {
                        nextMapIndex = (int)mapList[curMapIndex].NextMap.Y;
                        playerSprite.NextPosition = mapList[nextMapIndex].StartRight;
                    }
                }
                else if (next.Y > TileMap.HeightInPixels - playerSprite.Height)
                {
                    if ((int)mapList[curMapIndex].NextMap.W == 999)
                        outOfBounds = false;
                    else
                    {
                        nextMapIndex = (int)mapList[curMapIndex].NextMap.W;
                        playerSprite.NextPosition = mapList[nextMapIndex].StartTop;
                    }
                }
                else if (next.Y < 0)
                {
                    if ((int)mapList[curMapIndex].NextMap.Z == 999)
                        outOfBounds = false;
                    else
                    {
                        nextMapIndex = (int)mapList[curMapIndex].NextMap.Z;
                        playerSprite.NextPosition = mapList[nextMapIndex].StartBottom;
                    }
                }


                // A real exit starts a fade-out unless a fade or battle is already running; the
                // switch itself happens when the fader raises SwitchOK.
                if (outOfBounds)
                {
                    if (!screenFader.IsFadeOut && !screenFader.IsFadeSpecial && !screenFader.IsFadeIn && !BattleInProgress)
                        screenFader.IsFadeOut = true;
                }
                else
                {
                    // With no neighbour the edge is a wall: this flag blocks both the move and
                    // camera scrolling below.
                    outOfBoundsStopCamera = true;
                }
            }
            else
            {
                try
                {
                    // This holds for any ordinary direction value, so the tile probes run on every
                    // frame that is not out of bounds.
                    if(direction.Y < 0 || direction.Y >= 0)
                    {
                        // Two columns are probed on the row the next position falls in. This line
                        // takes the ceiling of (x minus a tenth of the sprite width) / TileWidth.
                        // For next = (100, 70) and width 32 that is ceil(96.8 / 32) = 4, and the
                        // row is ceil(70 / 32) = 3.
                        tileIn = map2.getLayerList[MapLayer.BASE_LAYER].GetTile((int)Math.Ceiling((next.X - playerSprite.Width / 10) / Engine.TileWidth), (int)Math.Ceiling(next.Y / Engine.TileHeight)).TileType.ToString();
                        tileIn2 = map2.getLayerList[MapLayer.ENV_LAYER].GetTile((int)Math.Ceiling((next.X - playerSprite.Width / 10) / Engine.TileWidth), (int)Math.Ceiling(next.Y / Engine.TileHeight)).TileType.ToString();
                        // The second probe takes the floor of x / TileWidth, column 3 in the
                        // example above. A blocked result in either column blocks the move.
                        tileIn3 = map2.getLayerList[MapLayer.BASE_LAYER].GetTile((int)Math.Floor(next.X / Engine.TileWidth), (int)Math.Ceiling(next.Y / Engine.TileHeight)).TileType.ToString();
                        tileIn4 = map2.getLayerList[MapLayer.ENV_LAYER].GetTile((int)Math.Floor(next.X / Engine.TileWidth), (int)Math.Ceiling(next.Y / Engine.TileHeight)).TileType.ToString();
                        if (tileIn3.Equals("Unpassable"))
                            tileIn = "Unpassable";

                        if (tileIn4.Equals("Unpassable"))
                            tileIn2 = "Unpassable";
                    }
                    // The portal or trigger value is read under the sprite's horizontal centre:
                    // floor((x + width / 2) / TileWidth).
                    portalIndex = map2.getLayerList[MapLayer.ENV_LAYER].GetTile((int)Math.Floor((next.X + playerSprite.Width / 2) / Engine.TileWidth), (int)Math.Ceiling(next.Y / Engine.TileHeight)).PortalIndex;
                    
                        
                } 
                catch (IndexOutOfRangeException)
                {
                    // when the character is at the last edge of the map, 
                    // don't do anything
                }
            }

            // adjust player position, prevent player from leaving bounds
            playerSprite.Position = playerSprite.RealPosition - Session.Camera.Position;

            // Set when any sprite is within 25 pixels of next on both axes; it blocks the move and
            // the camera scroll this frame.
            bool spriteDetected = false;

            // Update sprite interaction
            foreach(AnimatedSprite npcSprite in spriteList)
            {
                // World-to-screen conversion; every sprite's Position is refreshed from the camera
                // each frame.
                npcSprite.Position = npcSprite.RealPosition - Session.Camera.Position;

                if(MathHelper.Distance(npcSprite.RealPosition.Y, next.Y) <= 25 && MathHelper.Distance(npcSprite.RealPosition.X, next.X) <= 25)
                {
                    // Check if sprite is coming up.....
                    spriteDetected = true;
                }

                // Talking needs the player within 50 pixels on both axes and a release of B or the
                // A button while no fade is running.
                if(MathHelper.Distance(npcSprite.RealPosition.Y, playerSprite.RealPosition.Y) <= 50 && 
                    MathHelper.Distance(npcSprite.RealPosition.X, playerSprite.RealPosition.X) <= 50)
                {
                     if ((InputManager.KeyReleased(Keys.B) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.A))
                        && !screenFader.IsFadeSpecial && !screenFader.IsFadeOut && !screenFader.IsFadeIn)
                    {
                        // EventNumber 0 => print out the dialogue

                        if (eventStatus == 0 && eventList[npcSprite.SpriteEvent] != null && npcSprite.SpriteEvent != 0)
                        {
                            // Sprites with a nonzero event whose entry in eventList is not null
                            // start that event. Otherwise the NPC shows its dialogue and stops
                            // random walking; while an event runs, presses are ignored.
                            handleSpeakingDirection(npcSprite);
                            gameEvent.StartEvent(eventList[npcSprite.SpriteEvent].CommandList, npcSprite, npcSprite.SpriteEvent, mapList[curMapIndex].BattleMap);
                        }
                        else if(eventStatus == 1) 
                        {
                            // doing nothing.......
                        }
                        else
                        {
                            handleSpeakingDirection(npcSprite);
                            npcSprite.AllowRandomWalk = false;
                            gameDialogue.ShowNPCDialogue(npcSprite);
                        }

                        // Only the first sprite in range reacts to one press.
                        break;
                    }
                }
            }

            // yaay duplicated code
            foreach (AnimatedSprite npcSprite in addedSprites[curMapIndex])
            {
                // Added sprites get the same screen update, blocking and talk handling as the
                // map's own NPCs.
                npcSprite.Position = npcSprite.RealPosition - Session.Camera.Position;

                if (MathHelper.Distance(npcSprite.RealPosition.Y, next.Y) <= 25 && MathHelper.Distance(npcSprite.RealPosition.X, next.X) <= 25)
                {
                    // Check if sprite is coming up.....
                    spriteDetected = true;
                }

                if (MathHelper.Distance(npcSprite.RealPosition.Y, playerSprite.RealPosition.Y) <= 50 &&
                    MathHelper.Distance(npcSprite.RealPosition.X, playerSprite.RealPosition.X) <= 50)
                {
                    if ((InputManager.KeyReleased(Keys.B) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.A))
                        && !screenFader.IsFadeSpecial && !screenFader.IsFadeOut && !screenFader.IsFadeIn)
                    {
                        // EventNumber 0 => print out the dialogue

                        if (eventStatus == 0 && eventList[npcSprite.SpriteEvent] != null && npcSprite.SpriteEvent != 0)
                        {
                            handleSpeakingDirection(npcSprite);
                            gameEvent.StartEvent(eventList[npcSprite.SpriteEvent].CommandList, npcSprite, npcSprite.SpriteEvent, mapList[curMapIndex].BattleMap);
                        }
                        else if (eventStatus == 1)
                        {
                            // doing nothing.......
                        }
                        else
                        {
                            handleSpeakingDirection(npcSprite);
                            npcSprite.AllowRandomWalk = false;
                            gameDialogue.ShowNPCDialogue(npcSprite);
                        }
                        
                        break;
                    }
                }
            }

            // if we are not out of bounds, follow the player
            if (MathHelper.Distance(playerSprite.Position.X,
                Engine.ViewportWidth / 2) < Session.Camera.Speed
                && tileIn.Equals("Passable") && tileIn2.Equals("Passable")
                && !spriteDetected && mapList[curMapIndex].AllowScrolling == 1 && !outOfBoundsStopCamera)
            {
                // Each axis scrolls only while the player's screen position is within one speed
                // step of the viewport centre and the move is allowed. Near map edges the camera
                // therefore stays still and the player walks off-centre. Maps with AllowScrolling
                // other than 1 never scroll.
                Session.Camera.Position.X += direction.X * Session.Camera.Speed;
            }

            if (MathHelper.Distance(playerSprite.Position.Y,
                Engine.ViewportHeight / 2) < Session.Camera.Speed
                && tileIn.Equals("Passable") && tileIn2.Equals("Passable")
                && !spriteDetected && mapList[curMapIndex].AllowScrolling == 1 && !outOfBoundsStopCamera)
            {
                Session.Camera.Position.Y += direction.Y * Session.Camera.Speed;
            }

            // Applied after both axes have been adjusted, and every frame, even when no scroll
            // happened.
            Session.Camera.LockCamera();

            // This second input pass only decides whether the walk animation runs; the actual move
            // uses direction from the first pass.
            Vector2 position = new Vector2();
            // Animation is off whenever dialogue or any fade is active.
            playerSprite.IsAnimating = !gameDialogue.DrawDialogue && !screenFader.IsFadeOut && !screenFader.IsFadeSpecial && !screenFader.IsFadeIn;

            // The animation also stops during a pending encounter, since randomBattleTriggered
            // must be 0 to animate.
            if (eventStatus == 0 && !gameDialogue.DrawDialogue && !screenFader.IsFadeOut && !screenFader.IsFadeSpecial && !screenFader.IsFadeIn && randomBattleTriggered == 0)
            {
                if (InputManager.KeyDown(Keys.Up) || InputManager.ButtonDown(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickUp) || InputManager.ButtonDown(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadUp))
                {
                    position.Y = -1;
                    playerSprite.CurrentAnimation = AnimationKey.Up;
                }
                if (InputManager.KeyDown(Keys.Down) || InputManager.ButtonDown(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickDown) || InputManager.ButtonDown(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadDown))
                {
                    position.Y = 1;
                    playerSprite.CurrentAnimation = AnimationKey.Down;
                }
                if (InputManager.KeyDown(Keys.Right) || InputManager.ButtonDown(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickRight) || InputManager.ButtonDown(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadRight))
                {
                    position.X = 1;
                    playerSprite.CurrentAnimation = AnimationKey.Right;
                }
                if (InputManager.KeyDown(Keys.Left) || InputManager.ButtonDown(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickLeft) || InputManager.ButtonDown(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadLeft))
                {
                    position.X = -1;
                    playerSprite.CurrentAnimation = AnimationKey.Left;
                }

               
                // Without a key held, the walk cycle stops even if input is otherwise allowed.
                if (position != Vector2.Zero)
                    position.Normalize();
                else
                {
                    playerSprite.IsAnimating = false;
                }

            }
            else if (animationLock == 0)
                playerSprite.IsAnimating = false;
            
            // The position before this frame's move is what a portal entry stores, so coming back
            // through that portal lands the player just before it, not on the portal tile.
            Vector2 oldRealPosition = playerSprite.RealPosition;

            // The move only happens when both layers allow it, no sprite blocks it, a
            // non-scrolling map keeps the player inside the view, no edge wall is hit, and no fade
            // or battle is running.
            if (tileIn.Equals("Passable") && tileIn2.Equals("Passable") && !spriteDetected
                && indoorCaseCheck() && !outOfBoundsStopCamera && !screenFader.IsFadeOut && !screenFader.IsFadeIn
                && !screenFader.IsFadeSpecial && !BattleInProgress)
            {
                playerSprite.RealPosition += direction * Session.Camera.Speed;

                // for random battles
                if (!mapList[curMapIndex].BattleMap.Equals("None") && !mapList[curMapIndex].BattleMap.Contains("Town"))
                {
                    // Distance grows by the sum of the absolute direction components times speed,
                    // truncated to an integer. With Speed 4 a straight step adds 4, while a
                    // diagonal step adds (0.707 + 0.707) * 4 = 5.66, stored as 5. Towns and maps
                    // with battle map "None" never build up distance.
                    playerSprite.DistanceTraveled += (int)(((Math.Abs(direction.X) + Math.Abs(direction.Y))) * Session.Camera.Speed);
                }

                // Screen positions are refreshed after the move, ready for drawing.
                UpdateAllSpritePositions();
            }
            
            // A portal is taken only when no fade or battle is running; the map changes later when
            // the fade-out completes.
            if (portalIndex != 999 && portalIndex <= 1000 && !screenFader.IsFadeOut && !screenFader.IsFadeIn && !screenFader.IsFadeSpecial && !BattleInProgress)
            {
                if (portalStack.Count != 0)
                {
                    // Going somewhere other than the map on top of the trail is a new trip: the
                    // current map and position are pushed and the player arrives at the target's
                    // StartPortal. Going to the top map is a return.
                    if (portalStack.Peek().mapIndex != portalIndex)
                    {
                        portalStack.Push(new PortalInfo(curMapIndex, oldRealPosition));
                        playerSprite.NextPosition = mapList[portalIndex].StartPortal;
                    }
                    else
                    {
                        // A return pops the trail, so the player reappears where they stood before
                        // entering. Map 0 to map 5 pushes (0, position). Taking a portal in map 5
                        // that leads to 0 matches the top entry, pops it and restores that
                        // position.
                        PortalInfo oldMap = portalStack.Pop();
                        playerSprite.NextPosition = oldMap.portalVector;
                    }
                
                }
                else
                {
                    // push onto the stack and make a new one
                    portalStack.Push(new PortalInfo(curMapIndex, oldRealPosition));
                    // With an empty trail every portal is a fresh trip.
                    playerSprite.NextPosition = mapList[portalIndex].StartPortal;
                }

                // The fade-out must start here, since SwitchMap only runs when the fader signals
                // SwitchOK.
                screenFader.IsFadeOut = true;
                nextMapIndex = portalIndex;
            }
            else if (portalIndex > 1000 && !BattleInProgress)
            {
                // Trigger tiles store the event index plus 1000, so 1007 starts event 7. A used
                // (null) event does not fire again.
                portalIndex -= 1000;
                if (eventStatus == 0 && eventList[portalIndex] != null)
                {
                    // In trial mode, trigger 22 starts event 26 in its place.
                    if ((Guide.IsTrialMode == true && portalIndex == 22))
                    {
                        gameEvent.StartEvent(eventList[26].CommandList, playerSprite, 26, mapList[curMapIndex].BattleMap);
                    }
                    else
                    {
                        gameEvent.StartEvent(eventList[portalIndex].CommandList, playerSprite, portalIndex, mapList[curMapIndex].BattleMap);
                    }
                }
            }
            else if (playerSprite.DistanceTraveled >= randBattleValue && !screenFader.IsFadeOut && !screenFader.IsFadeIn)
            {
                // Reached only when neither a portal nor a trigger applied, and called again each
                // frame until BattleTransition finishes. DistanceTraveled is reset only at the
                // end, which is what keeps this branch firing during the special fade.
                if (!mapList[curMapIndex].BattleMap.Equals("None") && !mapList[curMapIndex].BattleMap.Contains("Town"))
                {
                    BattleTransition(true);
                }
            }
            
            playerSprite.Update(gameTime);
            // Seconds of total game time wrap at 60, so walk pacing repeats every minute.
            timer = gameTime.TotalGameTime.Seconds;
            foreach (AnimatedSprite npcSprite in spriteList)
            {
                npcSprite.Update(gameTime);
                if (npcSprite.RandomWalk != 0)
                {
                    // An NPC moves only in seconds divisible by its RandomWalk value, only if it
                    // has a walk area, has not been stopped by dialogue, and no event is running.
                    // Otherwise it stands still.
                    if (timer % npcSprite.RandomWalk == 0 && !npcSprite.RandomArea.Equals(Vector2.Zero) && npcSprite.AllowRandomWalk && eventStatus == 0)
                    {
                        npcSprite.IsAnimating = true;
                        npcSprite.RandomMove(playerSprite);
                    }
                    else
                    {
                        npcSprite.IsAnimating = false;
                        // Every animation of an idle map NPC is set to frame 1; the added-sprite
                        // loop below uses frame 0.
                        foreach (Animation animationSprite in npcSprite.Animation)
                        {
                            animationSprite.CurrentFrame = 1;
                        }
                    }
                }
            }

            foreach (AnimatedSprite npcSprite in addedSprites[curMapIndex])
            {
                npcSprite.Update(gameTime);
                if (npcSprite.RandomWalk != 0)
                {
                    if (timer % npcSprite.RandomWalk == 0 && !npcSprite.RandomArea.Equals(Vector2.Zero)
                        && npcSprite.AllowRandomWalk && eventStatus == 0)
                    {
                        npcSprite.IsAnimating = true;
                        npcSprite.RandomMove(playerSprite);
                    }
                    else
                    {
                        npcSprite.IsAnimating = false;
                        foreach (Animation animationSprite in npcSprite.Animation)
                        {
                            animationSprite.CurrentFrame = 0;
                        }
                    }
                }
            }

            // Event commands advance only while an event is active.
            if (EventStatus == 1)
                gameEvent.Update(gameTime);

            screenFader.Update();

            base.Update(gameTime);
        }

        /// <summary>
        /// Refreshes the screen position of every sprite on the current map from the camera after
        /// the player or camera moves.
        /// </summary>
        public void UpdateAllSpritePositions()
        {
            foreach (AnimatedSprite npcSprite in spriteList)
            {
                npcSprite.Position = npcSprite.RealPosition - Session.Camera.Position;
            }

            foreach (AnimatedSprite npcSprite in addedSprites[curMapIndex])
            {
                npcSprite.Position = npcSprite.RealPosition - Session.Camera.Position;
            }
        }

        /// <summary>
        /// Turns a sprite to face the player before talking. One-animation sprites such as chests
        /// are left alone. Horizontal offset is checked first: a sprite more than half a player
        /// width to the left faces Right, one to the right faces Left, and only otherwise vertical
        /// offset picks Down or Up.
        /// </summary>
        private void handleSpeakingDirection(AnimatedSprite mySprite)
        {    
            if (mySprite.Animation.Count > 1)
            {
                if (mySprite.Position.X < playerSprite.Position.X - (playerSprite.Width / 2))
                {
                    mySprite.CurrentAnimation = AnimationKey.Right;
                }
                else if (mySprite.Position.X >= playerSprite.Position.X + (playerSprite.Width / 2))
                {
                    mySprite.CurrentAnimation = AnimationKey.Left;
                }
                else if (mySprite.Position.Y < playerSprite.Position.Y - (playerSprite.Height / 2))
                {
                    mySprite.CurrentAnimation = AnimationKey.Down;
                }
                else if (mySprite.Position.Y >= playerSprite.Position.Y + (playerSprite.Height / 2))
                {
                    mySprite.CurrentAnimation = AnimationKey.Up;
                }
            }
        }

        /// <summary>
        /// On non-scrolling maps the view is the whole room, so the next position must keep the
        /// sprite inside the viewport. Scrolling maps always pass.
        /// </summary>
        private bool indoorCaseCheck()
        {
            if (mapList[curMapIndex].AllowScrolling == 0)
            {
                if (next.X < 0 || next.X > Engine.ViewportWidth - playerSprite.Width || next.Y < 0 || next.Y > Engine.ViewportHeight - playerSprite.Height)
                    return false;
                else
                    return true;
            }

            return true;
        }

        /// <summary>
        /// Drives a battle fade across several calls and returns 1 only on the call that ends it.
        /// The first call pauses music, plays the encounter sound, sets BattleInProgress and starts
        /// a special fade at encounter speed. Later calls wait until the fader clears
        /// IsFadeSpecial, then reroll the threshold, start the battle event for random encounters
        /// and reset the fader.
        /// </summary>
        public int BattleTransition(bool isRandomBattle)
        {
            int battleStarted = 0;

            // randomBattleTriggered makes this setup run once per encounter, although Update calls
            // the method every frame.
            if (randomBattleTriggered == 0)
            {
                Game1.audioManager.Pause();
                Game1.audioManager.PlayRandEnc();
                BattleInProgress = true;
                screenFader.IsFadeSpecial = true;
                screenFader.Wait = true;
                randomBattleTriggered = 1;
                screenFader.TransitionSpeed = ScreenFader.RANDOM_ENCOUNTER_SPEED;
            }

            // IsFadeSpecial is cleared by the fader, not here, so this block waits for that.
            if (!screenFader.IsFadeSpecial)
            {
                playerSprite.DistanceTraveled = 0;
                // A new threshold of 1500 to 3499 is drawn right after distance resets, so the
                // next encounter needs that much fresh walking.
                randBattleValue = MINIMUM_ENCOUNTER_RATE + rand.Next(randomBattleInterval);

                if (isRandomBattle)
                {
                    gameEvent.StartEvent(eventList[RANDOM_BATTLE_EVENT].CommandList, playerSprite, RANDOM_BATTLE_EVENT, mapList[curMapIndex].BattleMap);
                }

                battleStarted = 1;
                ResetBattleTransition();
            }

            return battleStarted;
        }

        /// <summary>
        /// Returns the fader to its normal speed and state and clears the once-per-encounter flag,
        /// so the next encounter can start its fade.
        /// </summary>
        public void ResetBattleTransition()
        {
            screenFader.Wait = false;
            screenFader.TransitionValue = 0;
            screenFader.TransitionSpeed = ScreenFader.DEFAULT_SPEED;
            randomBattleTriggered = 0;
        }
        /// <summary>
        /// Draw order sets overlap. Sprites with a smaller world Y than the player are drawn first
        /// and the rest after, so nearer sprites cover the player. A sprite at exactly the player's
        /// Y is drawn on top.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // draw the first layer, draw everything else
            // than draw the second layer so the player is
            // hidden when passing over
            map2.Draw(Game1.spriteBatch);

            foreach (AnimatedSprite npcSprite in spriteList)
            {
                if(npcSprite.RealPosition.Y < playerSprite.RealPosition.Y)
                    npcSprite.Draw(gameTime);
            }

            foreach (AnimatedSprite npcSprite in addedSprites[curMapIndex])
            {
                if (npcSprite.RealPosition.Y < playerSprite.RealPosition.Y)
                    npcSprite.Draw(gameTime);
            }

            // The player is drawn between the two sprite passes for the depth ordering above.
            playerSprite.Draw(gameTime);


            foreach (AnimatedSprite npcSprite in spriteList)
            {
                if (npcSprite.RealPosition.Y >= playerSprite.RealPosition.Y)
                    npcSprite.Draw(gameTime);
            }
            foreach (AnimatedSprite npcSprite in addedSprites[curMapIndex])
            {
                if (npcSprite.RealPosition.Y >= playerSprite.RealPosition.Y)
                    npcSprite.Draw(gameTime);
            }

            gameEvent.Draw(gameTime);
            // The environment layer is drawn after all sprites and receives the player sprite.
            map2.DrawLayer(Game1.spriteBatch, MapLayer.ENV_LAYER, playerSprite);

            // Draw dialogue boxes and whatsnot...
            gameDialogue.Draw(Game1.spriteBatch);
            screenFader.Draw();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Leaves event mode and clears the event manager's current index and queued commands.
        /// </summary>
        public void ClearEventQueue()
        {
            eventStatus = 0;
            gameEvent.ResetEventNum();
            gameEvent.ClearQueue();
        }

        /// <summary>
        /// Writes the game to save slot index as newline-separated records, in exactly the order
        /// TriggerLoad reads them. Lists use commas after every entry and colons between fields.
        /// Numbers are written with the invariant culture so decimal points read back the same
        /// anywhere. If the device is not ready nothing is saved, and an InvalidOperationException
        /// is swallowed.
        /// </summary>
        public void TriggerSave(int index)
        {
            try
            {
                // SaveAsync runs the writer callback later, so the data written is whatever the
                // state is when the callback runs.
                if (Global.SaveDevice.IsReady)
                {
                    Global.SaveDevice.SaveAsync(Global.containerName, Global.slotList[index], (stream) =>
                    {
                        using (StreamWriter writer = new StreamWriter(stream))
                        {
                            // For added sprites
                            foreach (KeyValuePair<int, List<AnimatedSprite>> pair in addedSprites)
                            {
                                foreach (AnimatedSprite sprite in pair.Value)
                                {
                                    // Record layout is mapIndex:name:x:y:dialogue:direction, with
                                    // commas between sprites; the dialogue is escaped, so a colon or
                                    // comma in it does not break LoadAddedSpritesFromSave.
                                    writer.Write(pair.Key + ":" + sprite.SpriteName + ":" + sprite.RealPosition.X.ToString(CultureInfo.InvariantCulture)
                                        + ":" + sprite.RealPosition.Y.ToString(CultureInfo.InvariantCulture) + ":" + Uri.EscapeDataString(sprite.Dialogue) + ":" + (int)sprite.CurrentAnimation + ",");
                                }
                            }

                            // Each list ends with a newline written by hand, so an empty list
                            // still yields one empty line and the line count stays fixed.
                            writer.Write('\n');

                            foreach (KeyValuePair<int, List<AnimatedSprite>> pair in removedSprites)
                            {
                                foreach (AnimatedSprite sprite in pair.Value)
                                {
                                    // Removed sprites are saved by map, name and OriginalPosition,
                                    // the keys ReturnIndexToRemove needs to strip them again from
                                    // fresh map data.
                                    writer.Write(pair.Key + ":" + sprite.SpriteName + ":" + sprite.OriginalPosition.X.ToString(CultureInfo.InvariantCulture) +
                                        ":" + sprite.OriginalPosition.Y.ToString(CultureInfo.InvariantCulture) + ",");
                                }
                            }

                            writer.Write('\n');
                            // Save camera position
                            writer.WriteLine(Session.Camera.Position.X.ToString(CultureInfo.InvariantCulture) + " " +
                                 Session.Camera.Position.Y.ToString(CultureInfo.InvariantCulture));

                            // Save player position
                            writer.WriteLine(playerSprite.RealPosition.X.ToString(CultureInfo.InvariantCulture) + " "
                                + playerSprite.RealPosition.Y.ToString(CultureInfo.InvariantCulture));

                            // Save map

                            writer.WriteLine(curMapIndex + " " + mapList[curMapIndex].MapName);

                            // player inventory
                           
                            foreach (GameComponents.Item item in itemList)
                            {
                                // Items are saved as name:count in list order, which
                                // LoadItemsFromSave restores.
                                writer.Write(item.ItemName + ":" + item.ItemAmount + ",");
                            }

                            writer.Write('\n');

                            // Save unused events
                            for (int i = 0; i < eventList.Count; i++)
                            {
                                // Only used events are saved, as their indices; loading nulls the
                                // same slots in a fresh clone.
                                if (eventList[i] == null)
                                    writer.Write(i + ",");
                            }

                            writer.Write('\n');

                            // Save gameTime
                            writer.WriteLine(GameRef.gameInfo.GameTime.ToString(CultureInfo.InvariantCulture));
                            // Play time and gold go on separate lines, which LoadGameTimeFromSave
                            // and TriggerLoad parse.
                            writer.WriteLine(GameRef.gameInfo.Gold);

                            foreach (KeyValuePair<string, GameInformation.Player> pair in GameRef.gameInfo.Party)
                            {
                                // Each player is
                                // name:HP:MP:experience:weapon:armor:accessory:level.
                                // LoadSpecifiedParty reads the first seven fields and rebuilds the
                                // level from experience.
                                writer.Write(pair.Value.Name + ":" + pair.Value.HP + ":" + pair.Value.MP + ":" + pair.Value.Experience
                                    + ":" + pair.Value.EquipDict["Weapon"] + ":" + pair.Value.EquipDict["Armor"]  + ":" + pair.Value.EquipDict["Accessory"] + ":" + pair.Value.Level + ",");
                            }
                            writer.Write('\n');

                            foreach (KeyValuePair<string, GameInformation.Player> pair in GameRef.gameInfo.Reserve)
                            {
                                writer.Write(pair.Value.Name + ":" + pair.Value.HP + ":" + pair.Value.MP + ":" + pair.Value.Experience
                                    + ":" + pair.Value.EquipDict["Weapon"] + ":" + pair.Value.EquipDict["Armor"] + ":" + pair.Value.EquipDict["Accessory"] + ":" + pair.Value.Level + ",");
                            }

                            writer.Write('\n');

                            foreach (KeyValuePair<string, GameInformation.Player> pair in GameRef.gameInfo.Inactive)
                            {
                                writer.Write(pair.Value.Name + ":" + pair.Value.HP + ":" + pair.Value.MP + ":" + pair.Value.Experience
                                    + ":" + pair.Value.EquipDict["Weapon"] + ":" + pair.Value.EquipDict["Armor"] + ":" + pair.Value.EquipDict["Accessory"] + ":" + pair.Value.Level + ",");
                            }

                            writer.Write('\n');

                            // A Stack enumerates from the top, so the most recent portal is
                            // written first; LoadPortals relies on this order.
                            foreach (PortalInfo portal in portalStack)
                            {
                                writer.Write(portal.mapIndex + ":" + portal.portalVector.X.ToString(CultureInfo.InvariantCulture) + ":" + portal.portalVector.Y.ToString(CultureInfo.InvariantCulture) + ",");
                            }

                            writer.Write('\n');

                            // The hero name is the last line.
                            writer.Write(HERO_NAME);
                            writer.Write('\n');
                        }
                    });
                }
            }
            catch (InvalidOperationException)
            {

            }

        }

        /// <summary>
        /// Reads a save written by TriggerSave, one line per step in the same order. A missing file
        /// does nothing, and an InvalidOperationException is swallowed.
        /// </summary>
        public void TriggerLoad(int index)
        {
            try
            {
                if (Global.SaveDevice.FileExists(Global.containerName, Global.slotList[index]))
                {
                    Global.SaveDevice.Load(Global.containerName, Global.slotList[index], (stream) =>
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            // 1499 is below the lowest possible encounter threshold of 1500, so a
                            // battle cannot start on the first frame after loading.
                            playerSprite.DistanceTraveled = 1499;
                            // Added sprites first rebuild the per-map lists that Update and Draw
                            // read for the current map.
                            LoadAddedSpritesFromSave(reader.ReadLine());
                            // Removed sprites must be applied before the map is loaded, because
                            // this step re-clones mapList and strips their entries from it;
                            // SwitchMap then spawns only what remains.
                            LoadRemovedSpritesFromSave(reader.ReadLine());
                            LoadVectorFromSave(reader.ReadLine(), ref Session.Camera.Position);
                            LoadPositionFromSave(reader.ReadLine());
                            // The map loads after camera and player position are set;
                            // SwitchMapIndex runs with fromSave true, so those saved positions are
                            // kept.
                            LoadMapFromSave(reader.ReadLine());
                            LoadItemsFromSave(reader.ReadLine());
                            LoadEventsFromSave(reader.ReadLine());
                            LoadGameTimeFromSave(reader.ReadLine());
                            // Gold is a single integer line; a missing or malformed line throws
                            // FormatException or ArgumentNullException, and only
                            // InvalidOperationException is caught here.
                            GameRef.gameInfo.Gold = int.Parse(reader.ReadLine());
                            LoadPlayers(reader.ReadLine());
                            LoadReserve(reader.ReadLine());
                            LoadInactive(reader.ReadLine());
                            LoadPortals(reader.ReadLine());
                            HERO_NAME = reader.ReadLine();
                        }
                    });
                }
            }
            catch (InvalidOperationException)
            {

            }

        
        }

        /// <summary>
        /// Puts every piece of game state back to the start. Map data, events, added and removed
        /// sprites, portals, inventory, play time, gold and players are reset, and the game returns
        /// to map 0 at initialPosition.
        /// </summary>
        public void NewGame()
        {
            if (GameRef.saveLoadScreen.Menu != null)
                GameRef.saveLoadScreen.Menu.SelectedIndex = 0;

            playerSprite.DistanceTraveled = 0;
            // Portals and added sprites are cleared first so nothing from the old game carries
            // over.
            portalStack.Clear();
            // Remove all sprites that have been added
            foreach(KeyValuePair<int, List<AnimatedSprite>> pair in addedSprites)
            {
                pair.Value.Clear();
            }

            // Remove all sprites that may have been deleted
            mapList.Clear();
            // mapList is re-cloned before the map switch so LoadSprites sees every sprite the XML
            // defines again.
            foreach (XMLContentShared.MapData item in mapListCopy)
            {
                mapList.Add(item.Clone());
            }

            foreach (KeyValuePair<int, List<AnimatedSprite>> pair in removedSprites)
            {
                pair.Value.Clear();
            }

            // fromSave is true so SwitchMap leaves positions alone; the next lines set the start
            // position and centre the camera.
            SwitchMapIndex(0, true);
            Session.Camera.Position = Vector2.Zero;
            playerSprite.RealPosition = initialPosition;

            ResetCamera();
            playerSprite.CurrentAnimation = initialDirection;

            // All counts are zeroed before the starting items are re-added, so the result matches
            // LoadContent exactly.
            itemList.Clear();
            foreach (KeyValuePair<string, GameComponents.Item> pair in itemDict)
            {
                pair.Value.ItemAmount = 0;
            }

            foreach (string item in initialItems)
                AddItem(item);

            // Fresh event clones bring back every event used in the old game.
            eventList.Clear();
            foreach (XMLContentShared.EventData item in eventListCopy)
            {
                eventList.Add(item.Clone());
            }

            // The stopwatch is restarted along with the stored times, so play time counts from
            // zero.
            GameRef.gameInfo.GameTime = 0;
            GameRef.gameInfo.PreviousTime = 0;
            GameRef.gameInfo.watch.Stop();
            GameRef.gameInfo.watch.Reset();
            GameRef.gameInfo.watch.Start();
            // Starting gold for a new game.
            GameRef.gameInfo.Gold = 2000;
            GameRef.gameInfo.LoadAllPlayers();
            SetInitialEquip();
            // Players are recreated first, then given equipment and skills, in the same order
            // LoadContent follows.
            GameRef.gameInfo.LoadAllSkills();
        }

        /// <summary>
        /// Replaces the active party with the players in the saved line.
        /// </summary>
        public void LoadPlayers(string info)
        {
            LoadSpecifiedParty(info, GameRef.gameInfo.Party);
        }

        public void LoadReserve(string info)
        {
            LoadSpecifiedParty(info, GameRef.gameInfo.Reserve);
        }

        public void LoadInactive(string info)
        {
            LoadSpecifiedParty(info, GameRef.gameInfo.Inactive);
        }

        /// <summary>
        /// Clears dict and fills it from a comma-separated player line in the format TriggerSave
        /// writes. Example: "Hero:120:30:450:Sword:&lt;Empty&gt;:&lt;Empty&gt;:5," gives a player
        /// with 450 experience and only a weapon. Levels come from experience, then HP 120 and MP
        /// 30 are applied.
        /// </summary>
        public void LoadSpecifiedParty(string info, Dictionary<string, GameInformation.Player> dict)
        {
            dict.Clear();
            // The trailing comma leaves an empty last entry, which the check below skips.
            string[] playerInfoArray = info.Split(',');

            foreach (string player in playerInfoArray)
            {
                if (!player.Equals(""))
                {
                    string[] myInfo = player.Split(':');
                    // Only the name and experience are read at first; field 7 (level) is not read.
                    GameInformation.Player tempPlayer = new GameInformation.Player(myInfo[0]) {Experience = int.Parse(myInfo[3])};
                    // "<Empty>" marks a free slot; any other name must be a key in itemDict or the
                    // lookup throws.
                    if (!myInfo[4].Equals("<Empty>"))
                        itemDict[myInfo[4]].Equip(tempPlayer, "Weapon");

                    if (!myInfo[5].Equals("<Empty>"))
                        itemDict[myInfo[5]].Equip(tempPlayer, "Armor");

                    if (!myInfo[6].Equals("<Empty>"))
                        itemDict[myInfo[6]].Equip(tempPlayer, "Accessory");

                    tempPlayer.LoadSkills();

                    // Cheap way to cause level ups, enables equipment
                    while (tempPlayer.CheckLevelUp().Count != 0)
                    {
                        
                    };

                    // HP and MP are set after leveling so level-up processing cannot overwrite the
                    // saved values.
                    tempPlayer.HP = int.Parse(myInfo[1]);
                    tempPlayer.MP = int.Parse(myInfo[2]);
                    dict.Add(myInfo[0], tempPlayer);
                }
            }
        }

        /// <summary>
        /// The saved play time goes into PreviousTime and the stopwatch restarts from zero; total
        /// play time is presumably the sum of the two.
        /// </summary>
        public void LoadGameTimeFromSave(string info)
        {
            GameRef.gameInfo.watch.Stop();
            GameRef.gameInfo.watch.Reset();
            GameRef.gameInfo.watch.Start();
            GameRef.gameInfo.PreviousTime = Double.Parse(info, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Rebuilds added sprites from records of mapIndex:name:x:y:dialogue:direction. Every list
        /// is emptied first, so a null or empty line leaves none. Dialogue is unescaped so text
        /// with colons or commas comes back whole.
        /// </summary>
        public void LoadAddedSpritesFromSave(string info)
        {
            foreach (KeyValuePair<int, List<AnimatedSprite>> pair in addedSprites)
            {
                pair.Value.Clear();
            }

            if (info != null)
            {
                // Any non-empty record line ends with a comma, so a line without one holds no
                // sprites.
                if (info.Contains(','))
                {
                    string[] addedInfo = info.Split(',');
                    foreach (string sprite in addedInfo)
                    {

                        if (!sprite.Equals(""))
                        {
                            string[] myInfo = sprite.Split(':');
                            // AddSprite loads the texture by name, so the sheet under Sprites\
                            // must still exist.
                            AnimatedSprite loadedSprite = AddSprite(myInfo[1], new Vector2(Single.Parse(myInfo[2], CultureInfo.InvariantCulture), Single.Parse(myInfo[3], CultureInfo.InvariantCulture)));
                            loadedSprite.Dialogue = Uri.UnescapeDataString(myInfo[4]);
                            // The saved number is the cast animation key. 0 to 3 map to Down, Up,
                            // Left and Right, and any other value falls back to Down.
                            int currentDir = int.Parse(myInfo[5]);
                            switch(currentDir)
                            {
                                case 0:
                                    loadedSprite.CurrentAnimation = AnimationKey.Down;
                                    break;
                                case 1:
                                    loadedSprite.CurrentAnimation = AnimationKey.Up;
                                    break;
                                case 2:
                                    loadedSprite.CurrentAnimation = AnimationKey.Left;
                                    break;
                                case 3:
                                    loadedSprite.CurrentAnimation = AnimationKey.Right;
                                    break;
                                default:
                                    loadedSprite.CurrentAnimation = AnimationKey.Down;
                                    break;
                            }
                            
                            // The map index must be one of the keys made in LoadContent, or the
                            // lookup throws.
                            addedSprites[int.Parse(myInfo[0])].Add(loadedSprite);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Rebuilds the portal trail from mapIndex:x:y records written top first. Pushing them into
        /// temp reverses the order, and enumerating temp from its top pushes them back in saved
        /// order. Saved "A,B", with A on top, ends with A on top again.
        /// </summary>
        public void LoadPortals(string info)
        {
            portalStack.Clear();
            if (info != null)
            {
                if (info.Contains(','))
                {
                    string[] myPortals = info.Split(',');
                    Stack<PortalInfo> temp = new Stack<PortalInfo>();
                    foreach (string portal in myPortals)
                    {
                        if (!portal.Equals(""))
                        {
                            string[] myInfo = portal.Split(':');
                            temp.Push(new PortalInfo(int.Parse(myInfo[0]), new Vector2(Single.Parse(myInfo[1], CultureInfo.InvariantCulture), Single.Parse(myInfo[2], CultureInfo.InvariantCulture))));
                        }

                    }

                    foreach (PortalInfo info2 in temp)
                    {
                        portalStack.Push(info2);
                    }
                        
                }
            }
        }

        /// <summary>
        /// Resets mapList to fresh clones, then replays each saved removal. A dummy sprite carries
        /// the name and original position, and RemoveSprite in load mode strips the matching entry
        /// from the map data. The live sprite lists are not touched, since the map's sprites are
        /// rebuilt afterwards.
        /// </summary>
        public void LoadRemovedSpritesFromSave(string info)
        {
            // Re-cloning first means removals apply to unedited data and are never applied twice.
            mapList.Clear();
            foreach (XMLContentShared.MapData item in mapListCopy)
            {
                mapList.Add(item.Clone());
            }
            foreach (KeyValuePair<int, List<AnimatedSprite>> pair in removedSprites)
            {
                pair.Value.Clear();
            }

            if (info != null)
            {
                if (info.Contains(','))
                {
                    string[] removedInfo = info.Split(',');
                    foreach (string sprite in removedInfo)
                    {

                        if (!sprite.Equals(""))
                        {
                            string[] myInfo = sprite.Split(':');
                            // Dummies go into removedSprites, so a later save writes the same
                            // removals again.
                            removedSprites[int.Parse(myInfo[0])].Add(AddDummySprite(myInfo[1], new Vector2(Single.Parse(myInfo[2], CultureInfo.InvariantCulture), Single.Parse(myInfo[3], CultureInfo.InvariantCulture))));
                        }
                    }

                    // Each removal finds its entry by name and position, not by a fixed slot, so
                    // the order of earlier removals does not shift later matches.
                    foreach (KeyValuePair<int, List<AnimatedSprite>> pair in removedSprites)
                    {
                        foreach (AnimatedSprite sprite in pair.Value)
                        {
                            RemoveSprite(sprite, true, pair.Key);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Replaces the inventory with the saved name:count records. Names must be itemDict keys as
        /// saved, spaces included.
        /// </summary>
        public void LoadItemsFromSave(string info)
        {
            itemList.Clear();
            foreach (KeyValuePair<string, GameComponents.Item> pair in itemDict)
                pair.Value.ItemAmount = 0;
            if (info != null)
            {
                if (info.Contains(','))
                {
                    string[] itemInfo = info.Split(',');
                    foreach (string item in itemInfo)
                    {

                        if (!item.Equals(""))
                        {
                            string[] myInfo = item.Split(':');
                            // Amounts are assigned, not added, so item totals always match the
                            // save; items missing from the save were set to 0 above.
                            itemList.Add(itemDict[myInfo[0]]);
                            itemDict[myInfo[0]].ItemAmount = int.Parse(myInfo[1]);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Restores every event from the clean copies, then nulls the indices the save lists as
        /// used. An index past the end of the list throws.
        /// </summary>
        public void LoadEventsFromSave(string info)
        {
            eventList.Clear();
            foreach (XMLContentShared.EventData item in eventListCopy)
            {
                eventList.Add(item.Clone());
            }
            if (info != null)
            {
                if (info.Contains(','))
                {
                    string[] eventInfo = info.Split(',');
                    foreach (string item in eventInfo)
                    {
                        if (!item.Equals(""))
                            eventList[int.Parse(item)] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Parses "x y" into the vector passed by reference; used to restore the camera position in
        /// place.
        /// </summary>
        public void LoadVectorFromSave(string info, ref Vector2 vector)
        {
             vector.X = Single.Parse(info.Split(' ')[0], CultureInfo.InvariantCulture);
             vector.Y = Single.Parse(info.Split(' ')[1], CultureInfo.InvariantCulture);   
        }

        /// <summary>
        /// Parses "x y" into the player's world position.
        /// </summary>
        public void LoadPositionFromSave(string info)
        {
            playerSprite.RealPosition = new Vector2(Single.Parse(info.Split(' ')[0], CultureInfo.InvariantCulture), Single.Parse(info.Split(' ')[1], CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The line is "index name"; only the index is used, so the saved map name has no effect on
        /// loading.
        /// </summary>
        public void LoadMapFromSave(string info)
        {
            SwitchMapIndex(int.Parse(info.Split(' ')[0]), true);
        }
    }
}
