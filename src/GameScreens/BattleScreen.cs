  using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Diagnostics;
using XMLContentShared;
using test.GameInformation;
using test.GameComponents;
using test.SpriteClasses;

namespace test.GameScreens
{
    public class BattleScreen : GameScreen
    {
        //Time between turns.
        private const int TURN_DONE_DELAY = 300;

        //The number of spaces between starting point and teammates' information.
        private const int INFOSPACING = 200;
        private const int TEAMSPACING = 100;

        //The maximum number of monsters per battle list that can be present.
        private const int MAXMONSTERNUM = 3;

        private String[] backgrounds = { "DungeonBG", "RoadBG", "SecretBG" };

        //The types of menus in battle screen.
        public enum MenuType
        {
           Attack,
           Magic,
           Skill,
           Item,
           Action,
           Character,
           BeginSequence,
           BattleEnd
        }

        //Stopwatch for time between turns.
        protected Stopwatch nextTurnWatch;

        //Indicates whether player's turn or enemy's turn.
        private string turn;

        //Information to display at the bottom of the screen.
        public String info = "";

        public static MenuScreens.ActionMenuScreen actionMenuScreen;
        public static MenuScreens.ChooseMenuScreen chooseMenuScreen;
        public static MenuScreens.BattleEndMenuScreen battleEndMenuScreen;
        public static MenuScreens.BattleItemMenuScreen battleItemMenuScreen;
        public static MenuScreens.BattleMagicMenuScreen battleMagicMenuScreen;
        public static MenuScreens.BattleSkillMenuScreen battleSkillMenuScreen;

        //Variables.
        private List<MenuComponent> menuComponentList;
        private Dictionary<String, BackgroundComponent> bgDict;

        //Starting position of the team sprites.
        private int STARTINGPOINTX = TileEngine.Engine.ViewportWidth - (TileEngine.Engine.ViewportWidth / 8);
        private int STARTINGPOINTY = 0;
   
        private int width;
        private int height;

        //A list of menu screens for the battle sequence.
        public static List<MenuScreens.MenuScreen> menuScreens;

        //The number of monsters in the current battle.
        private int monsterNum;

        //Random number generator for the battle.
        public static Random rand;

        //SpriteFont for the battle sequence.
        public static SpriteFont spriteFont;
        public static SpriteFont damageFont;
        public static SpriteFont charInfoFont;

        //List of enemies and teammate sprites.
        public static List<SpriteClasses.AnimatedSprite> teamSprites;
        public static List<Sprite> monsterSprites;

        //A move list for the battle sequence
        private static Stack<Tuple3<String, Sprite, Sprite>> moveList;

        //A queue that stores ALL the actions that need to be done during battle.
        public static Queue<int> actionQueue;

        //A list of monster positions.
        private List<List<Vector2>> monsterPositionList;

        //A dictionary of information: The move name key maps to a tuple object; (animation, effect, sound)
        public static Dictionary<String, Tuple3<String, String, String>> moveDictionary; 

        //A dictionary to store animation info: The animation name key maps to a tuple object; (name, number of frames)
        public static Dictionary<String, Tuple<String, int>> animationDictionary;

        private Game game;
        private BackgroundComponent background;

        public static ScreenManager manager;
        public static ScreenFader screenFader;

        //A stopwatch to handle timing.
        private Stopwatch stopWatch = new Stopwatch();

        //Stack to keep track of dead sprites.
        private Stack<Sprite> deadSpriteStack = new Stack<Sprite>();

        //Keeps track of alive sprites.
        private List<Sprite> aliveSprites;

        //Keeps track of monsters that are dead.
        public static Queue<Monster> battleEndQueue;

        private String BattleMap { get; set; }

        public static Stack<Tuple3< String, Sprite, Sprite>> MoveList { get { return moveList;} set {moveList = value ;} }
        public static MenuType MenuStatus { get; set; }
        public static MenuType PrevStatus { get; set; }

        public static int CurrentTeamTurn { get { return (int)MathHelper.Clamp(turnIndex, 0, (GameInfo.party.Count - 1)); } set { turnIndex = value; } }
        /// <summary>
        /// The upper clamp bound is Count, not Count-1, so the returned value can equal the list
        /// length: a step past the last sprite reads as Count, which ChooseMenuScreen's wrap
        /// checks rely on.
        /// </summary>
        public static int TargetedTeam { get { return (int)MathHelper.Clamp(targetedTeam, 0, teamSprites.Count); } set { targetedTeam = value; } }
        public static int TargetedEnemy { get { return (int)MathHelper.Clamp(targetedEnemy, 0, monsterSprites.Count); } set { targetedEnemy = value; } }

        public String DisplayMove { get; set; }

        public BattleScreen(Game game, ScreenManager screenManager)
            : base(game)
        {

            bgDict = new Dictionary<string, BackgroundComponent>();
            nextTurnWatch = new Stopwatch();
            battleEndQueue = new Queue<Monster>();


            width = TileEngine.Engine.ViewportWidth;
            height = TileEngine.Engine.ViewportHeight;

            rand = new Random();
            this.game = game;

            Content = Game.Content;
            manager = screenManager;

            screenFader = new ScreenFader(game);

            monsterPositionList = new List<List<Vector2>>();
            moveDictionary = new Dictionary<string, Tuple3<string, string, string>>();
            animationDictionary = new Dictionary<string, Tuple<string, int>>();

            //Load the spawn-points onto 3D lists.
            loadMonsterPositions();

            turn = "player";

            menuComponentList = new List<MenuComponent>();
            teamSprites = new List<SpriteClasses.AnimatedSprite>();
            monsterSprites = new List<Sprite>();

            MenuStatus = MenuType.Action;
            PrevStatus = MenuStatus;

            moveList = new Stack<Tuple3<String,Sprite,Sprite>>();
            actionQueue = new Queue<int>();

            aliveSprites = new List<Sprite>();
            selectionWindow = new Rectangle(0, 0, TileEngine.Engine.ViewportWidth, TileEngine.Engine.ViewportWidth / 20);
            charInfoWindow = new Rectangle(0, 0, TileEngine.Engine.ViewportWidth, TileEngine.Engine.ViewportWidth / 3);
            DisplayMove = "";
        }

        //This contains positions for each instance of monster spawns.
        //Level: 1~3
        //Sprite: 0,1,2
        private void loadMonsterPositions()
        {
            //Monster Num = 1
            List<Vector2> subList1 = new List<Vector2>();
            subList1.Add(new Vector2(TileEngine.Engine.ViewportWidth / 8, TileEngine.Engine.ViewportHeight/3));


            //Monster Num = 2
            List<Vector2> subList2 = new List<Vector2>();
            subList2.Add(new Vector2(TileEngine.Engine.ViewportWidth / 10, TileEngine.Engine.ViewportHeight /2));
            subList2.Add(new Vector2(TileEngine.Engine.ViewportWidth * .4f, TileEngine.Engine.ViewportHeight* .45f));


            //Monster Num = 3
            List<Vector2> subList3 = new List<Vector2>();
            subList3.Add(new Vector2(TileEngine.Engine.ViewportWidth / 8, TileEngine.Engine.ViewportHeight/ 2));
            subList3.Add(new Vector2(TileEngine.Engine.ViewportWidth / 3, TileEngine.Engine.ViewportHeight * .4f));
            subList3.Add(new Vector2(TileEngine.Engine.ViewportWidth *.6f, TileEngine.Engine.ViewportHeight / 2));

            monsterPositionList.Add(subList1);
            monsterPositionList.Add(subList2);
            monsterPositionList.Add(subList3);
        }

        private Texture2D borderTexture;
        private Texture2D windowTexture;
        private Rectangle selectionWindow;
        private Rectangle charInfoWindow;

        /// <summary>
        /// Loads the required textures and menu screens.
        /// Monsters are added after event is triggered.
        /// </summary>
        protected override void LoadContent()
        {

            borderTexture = Content.Load<Texture2D>(@"Backgrounds\portrait");
            // A 1x1 half-transparent black pixel is stretched to fill the banner and status boxes.
            windowTexture = new Texture2D(GameRef.GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
            windowTexture.SetData(new Color[] { new Color(0, 0, 0, 125) });

            List<MoveData> moveDataList = Content.Load<List<MoveData>>(@"XMLContent\MoveList");
            List<AnimationData> animationList = Content.Load<List<AnimationData>>(@"XMLContent\AnimationInfo");

            foreach (MoveData md in moveDataList)
            {
                // Dictionary.Add throws if MoveList contains the same move name twice. Each entry
                // maps to a tuple of animation, effect and sound.
                moveDictionary.Add(md.MoveName, new Tuple3<String,String, String>(md.MoveAnimation, md.MoveEffect, md.MoveSound)); 
            }

            foreach (AnimationData ad in animationList)
            {
                animationDictionary.Add(ad.Name, new Tuple<String, int> (ad.Name, ad.NumFrames));
            }

            spriteFont = Content.Load<SpriteFont>(@"Fonts\dialogueFont");
            damageFont = Content.Load<SpriteFont>(@"Fonts\damageNumber");
            charInfoFont = Content.Load<SpriteFont>(@"Fonts\damageNumber");

            screenFader.LoadContent();
            screenFader.TransitionSpeed = ScreenFader.SLOW_SPEED;

            LoadMenuScreens();
            base.LoadContent();
        }

        /// <summary>
        /// This method only loads if there are no battle maps loaded.
        /// </summary>
        private void LoadBackgrounds()
        {
            // Backgrounds are loaded only once. Adding them again on a later battle would throw,
            // because Dictionary.Add rejects a duplicate key.
            if (bgDict.Count == 0)
            {
                foreach (String s in backgrounds)
                {
                    bgDict.Add(s, new BackgroundComponent(GameRef, Content.Load<Texture2D>(@"BattleBackgrounds\" + s), DrawMode.Fill));
                }
            }
        }

        /// <summary>
        /// Loads the menu screens and adds them to the list. 
        /// </summary>
        private void LoadMenuScreens()
        {
            actionMenuScreen = new MenuScreens.ActionMenuScreen(Game.Content, GameRef);
            chooseMenuScreen = new MenuScreens.ChooseMenuScreen(Game.Content, GameRef);
            battleEndMenuScreen = new MenuScreens.BattleEndMenuScreen(Game.Content, GameRef);
            battleItemMenuScreen = new MenuScreens.BattleItemMenuScreen(Game.Content, GameRef);
            battleMagicMenuScreen = new MenuScreens.BattleMagicMenuScreen(Game.Content, GameRef);
            battleSkillMenuScreen = new MenuScreens.BattleSkillMenuScreen(Game.Content, GameRef);

            menuScreens = new List<MenuScreens.MenuScreen>();
            menuScreens.Add(actionMenuScreen);
            menuScreens.Add(chooseMenuScreen);
            menuScreens.Add(battleEndMenuScreen);
            menuScreens.Add(battleItemMenuScreen);
            menuScreens.Add(battleMagicMenuScreen);
            menuScreens.Add(battleSkillMenuScreen);

            foreach (MenuScreens.MenuScreen ms in menuScreens)
            {
                menuComponentList.Add(ms.Menu);
                ms.LoadMenu();
            }
        }

        /// <summary>
        /// Invokes the menu along with its information. In the method it loads sprites
        /// as well as the background.
        /// </summary>
        /// <param name="eventComponents">The battle information as string.</param>
        /// <param name="battleMap">The name of the battle bg as string.</param>
        public void InvokeMenu(String[] eventComponents, String battleMap)
        {
            //Convert the array to a list and remove the battle music part.
            List<String> tmp = new List<String>();
            
            //Loop through the array to add its string into a list.
            foreach (String s in eventComponents) { tmp.Add(s); }

            // Index 1 holds the battle music. It is removed so that every entry after index 0 is a
            // monster name for LoadMonsterSprites. eventComponents must therefore have at least
            // two entries.
            string battlemusic = tmp[1];

            tmp.RemoveAt(1);

            //Convert it back to an array.
            eventComponents = tmp.ToArray();

            //Clear the move list and reload the sprites.
            moveList.Clear();
            teamSprites.Clear();
            monsterSprites.Clear();
            
            // Team sprites are loaded before monsters, and the background must exist in bgDict
            // before it is looked up by battleMap. battleMap must be one of the names in
            // backgrounds, or the lookup throws.
            LoadTeamSprites();
            LoadBackgrounds();
            LoadMonsterSprites(eventComponents, battleMap);

            this.BattleMap = battleMap;


            background = bgDict[this.BattleMap];

            MenuStatus = MenuType.Action;
            // CurrentTeamTurn clamps on read to the range 0..party.Count-1. The stored index is
            // not clamped, only the value returned.
            CurrentTeamTurn = 0;

            if (battlemusic.Equals("regular"))
                Game1.audioManager.PlayBattle("regular");
            else
                Game1.audioManager.PlayBattle(battlemusic.Trim());
            //Reset all menu indices.
            ResetMenuIndices();
        }


        /// <summary>
        /// Adds the appropriate monster sprites based on the event components.
        /// If only 1 string is detected, then spawn random 1 ~ 3 monsters
        /// of the appropriate battle area's spawn-list. Also, sets the battle stats, 
        /// which includes speed, hp, mp, power, etc...
        /// </summary>
        /// <param name="eventComponents">The specified monsters to spawn.</param>
        /// <param name="battleMap">The appropriate list of monsters to spawn.</param>
        public void LoadMonsterSprites(String[] eventComponents, String battleMap)
        {
            //Think of monster number before loading animated monsters into the fold because it effects their position.
            if (eventComponents.Length == 1)
            {
                // Next(1, 4) returns 1, 2 or 3, because the upper bound is exclusive.
                monsterNum = rand.Next(1, 4);
            }
            else
            {
                // The first component is not a monster name, so named monsters start at index 1.
                // The count is clamped to 1..3 to match monsterPositionList. Example: 5 components
                // give 3 monsters, and the extra names are ignored.
                monsterNum = (int) MathHelper.Clamp((eventComponents.Length - 1), 1, MAXMONSTERNUM);
            }

            //Now that battleInfo contains information for only monsters, search and match names to produce sprites. 
            for (int i = 0; i < monsterNum; i++)
            {
                String monsterName;

                //Checks to see if monster names are assigned for specific battles. Otherwise, generate random sequences.
                if (eventComponents.Length == 1)
                    monsterName = GamePlayScreen.battleMapDict[battleMap][rand.Next(GamePlayScreen.battleMapDict[battleMap].Count)];
                else
                    monsterName = eventComponents[i + 1].Trim();


                //Add the sprite to the list to be displayed.
                if (!GamePlayScreen.monsterDict[monsterName].Animated)
                { 
                    StillSprite tmp = new StillSprite(game, Content.Load<Texture2D>(@"Sprites\Monsters\" + monsterName), monsterName);

                    monsterSprites.Add(tmp);
                    // monsterNum - 1 selects the layout for that monster count, and i selects the
                    // slot within it. Both stay in range only because monsterNum is at most 3.
                    tmp.OriginalPosition = monsterPositionList[monsterNum - 1][i];
                    tmp.Position = tmp.OriginalPosition;
                    tmp.RealPosition = tmp.OriginalPosition;


                }
                else
                {
                    //Load animated version.
                    SpriteClasses.AnimatedSprite aSprite = AddSprite(monsterName, Vector2.Zero);

                    monsterSprites.Add(aSprite);
                    aSprite.OriginalPosition = monsterPositionList[monsterNum - 1][i] ;
                    //~Set the position to the same size as original position for shadow purposes.
                    aSprite.RealPosition = aSprite.OriginalPosition;
                    aSprite.syncPositions();
                    aSprite.CurrentAnimation = SpriteClasses.AnimationKey.Right;

                }
            }

            foreach (Sprite s in monsterSprites)
            {
                s.SetBattleStats();
            }

        }

        /// <summary>
        /// Method that adds the original team sprites into the list based on 
        /// PlayerParty file. The sprites are put into a list, where each sprites
        /// battle stats are properly initialized.
        /// </summary>
        public void LoadTeamSprites()
        {
            int cnt = 1;

            foreach (KeyValuePair<String, Player> p in GameRef.gameInfo.Party)
            {

                // Party members are stacked vertically, TEAMSPACING apart. cnt starts at 1, so the
                // first member sits 100 pixels below STARTINGPOINTY, not at it.
                SpriteClasses.AnimatedSprite tmp = AddSprite(p.Key, new Vector2(STARTINGPOINTX, STARTINGPOINTY + (TEAMSPACING * cnt)));

                tmp.syncPositions();
                tmp.CurrentAnimation = SpriteClasses.AnimationKey.Left;
                // OriginalPosition is read after syncPositions, so it holds the synced position.
                tmp.OriginalPosition = tmp.Position;
                tmp.IsMonster = false;

                teamSprites.Add(tmp);
                cnt++;
                
            }   

            //Initialize battle stats.

            foreach (Sprite s in teamSprites)
            {
                s.SetBattleStats();
            }
        }

        /// <summary>
        /// Against popular belief, animated sprite works for. It has no specified
        /// position naturally. Call this method to add animated sprites. 
        /// </summary>
        /// <param name="spriteName">The sprite's name to be displayed.</param>
        /// <param name="spritePosition">The real position of the sprite as Vector2.</param>
        /// <returns>The created animated sprite with the given position.</returns>
        public SpriteClasses.AnimatedSprite AddSprite(string spriteName, Vector2 spritePosition)
        {
            List<SpriteClasses.Animation> animationList = new List<SpriteClasses.Animation>();
            SpriteClasses.Animation animation;

            animation = new SpriteClasses.Animation(1, 70, 70, 1*70*7, 0);
            animationList.Add(animation);
            animation = new SpriteClasses.Animation(3, 53, 50, 0*70*7, 0);
            animationList.Add(animation);
            animation = new SpriteClasses.Animation(4, 70, 70, 0 * 70 * 7, 0);
            animationList.Add(animation);
            animation = new SpriteClasses.Animation(4, 64, 64, 0, 0);
            animationList.Add(animation);
            animation = new SpriteClasses.Animation(3, 70, 70, 280, 0);
            animationList.Add(animation);
            animation = new SpriteClasses.Animation(3, 70, 70, 0, 0);
            animationList.Add(animation);

            Texture2D t = Content.Load<Texture2D>(@"BattleSprites\" + spriteName + "Battle");

            SpriteClasses.AnimatedSprite aSprite = new SpriteClasses.AnimatedSprite(game, t, animationList)
            {
                SpriteName = spriteName,
                Position = new Vector2(-100, -100),
                RealPosition = spritePosition,
            };
            return aSprite;

        }

        /// <summary>
        /// Recalculates and returns the correct width for the player information window.
        /// </summary>
        /// <returns>The adjusted width for the information window.</returns>
        public double getInfoWidth()
        {
            double infoWidth = 0;

            foreach (KeyValuePair<String, Player> p in GameRef.gameInfo.Party)
            {
                infoWidth += spriteFont.MeasureString(p.Value.returnBriefStatus()).X;
            }

            infoWidth += INFOSPACING;

            return infoWidth;
        }

        private void CheckBattleOver()
        {
            bool allDead = true;

            foreach (Sprite s in teamSprites)
            {
                // Any party member at 0 HP is marked dead here, on every frame. A member's Alive
                // flag is set back to true only by a revival in BeginSequence.
                if (s.HP == 0)
                    s.Alive = false;
                else
                    allDead = false;
            }

            //Battle won condition
            if (monsterSprites.Count == 0)
            {
                DisplayMove = "";
                HandleBattleWon();
                GamePlayScreen.BattleInProgress = false;
            }

            //Battle lost condition
            else if (allDead)
            {
                DisplayMove = "";
                HandleBattleLost();
                GamePlayScreen.BattleInProgress = false;
            }
        }

        /// <summary>
        /// Handles what is supposed to happen when your entire company is defeated.
        /// </summary>
        private void HandleBattleLost()
        {
            DisplayMove = "";

            //If statement so that only one message gets enqueued.
            if (!battleEndMenuScreen.BattleLost)
            {
                battleEndMenuScreen.endMessages.Clear();
                battleEndMenuScreen.endMessages.Enqueue("Party has been defeated...");
                battleEndMenuScreen.BattleLost = true;
            }

            //Set the status to battle end.
            MenuStatus = MenuType.BattleEnd;
        }

        /// <summary>
        /// Resets the Magic, Skill and Item menu indices to 0.
        /// </summary>
        public static void ResetIndices()
        {
            battleMagicMenuScreen.Menu.SelectedIndex = 0;
            battleSkillMenuScreen.Menu.SelectedIndex = 0;
            battleItemMenuScreen.Menu.SelectedIndex = 0;

            ItemMenuComponent iMC = (ItemMenuComponent)battleMagicMenuScreen.Menu;
            iMC.resetOffset();

            iMC = (ItemMenuComponent)battleSkillMenuScreen.Menu;
            iMC.resetOffset();

            iMC = (ItemMenuComponent)battleItemMenuScreen.Menu;
            iMC.resetOffset();

            TargetedEnemy = 0;
        }


        /// <summary>
        /// Handles what should happen when your entire party wins the battle.
        /// Due to flexibility, I've decided to include all the "string parsing" 
        /// here and just enqueue display messages.
        /// </summary>
        private void HandleBattleWon()
        {
            battleEndMenuScreen.BattleLost = false;
            //Check to see if any dropped rewards were dropped during battle.

            foreach (Tuple3<string, Sprite, Sprite> t in moveList)
            {
                if (t.Item1.Split('|')[0].Contains("Item"))
                {
                    GameRef.gamePlayScreen.AddItem(t.Item1.Split('|')[1].Trim(), 0);
                }
            }          

            //Clear lingering move info.
            moveList.Clear();

            //Handle the case when that enemy is actually the last enemy left on queue.
            //Handle what gets displayed.
            
            int totalExp = 0;
            int totalGold = 0;
            String gain;

            // Every party member who is alive receives the full experience of each defeated
            // monster; it is not split. The monsters come from battleEndQueue, which
            // CheckDeadSprites fills.
            while (battleEndQueue.Count != 0)
            {
                //Loop through the entire party and give out exp to Players other than dead Players.
                foreach (Sprite s in teamSprites)
                {
                    if (s.Alive)
                    {
                        GameInfo.party[s.SpriteName].AddExp(GamePlayScreen.monsterDict[battleEndQueue.Peek().MonsterName].RewardedExp);
                    }
                }

                gain = GamePlayScreen.monsterDict[battleEndQueue.Peek().MonsterName].returnDrop();

                if (!gain.Equals("None"))
                {
                    //Add these dropped items to the party and show what got dropped at the end of the battle.
                    GameRef.gamePlayScreen.AddItem(gain);

                    //Add to the display queue.
                    battleEndMenuScreen.endMessages.Enqueue("Found " + gain + "!");
                }

                //Keep track of the total experience.
                totalExp += GamePlayScreen.monsterDict[battleEndQueue.Peek().MonsterName].RewardedExp;
                totalGold += GamePlayScreen.monsterDict[battleEndQueue.Peek().MonsterName].RewardedGold;

                //Dequeue the  monster.
                battleEndQueue.Dequeue();

            }

            //If there are some gold rewarded, add to the gameInfo.
            if (totalGold != 0)
                GameRef.gameInfo.AddGold(totalGold);

            //Enqueue the information based on the above string parsing.
            if (MenuStatus != MenuType.BattleEnd)
            {
                //Music stuff.
                Game1.audioManager.StopBattle();
                Game1.audioManager.PlayBattleWon();

                //Enqueue the information.
                battleEndMenuScreen.endMessages.Enqueue("Gained " + totalExp + " experience.");
                battleEndMenuScreen.endMessages.Enqueue("Found " + totalGold + " gold.");

                //Add the leveled-up messages/stat-incremented messages to the queue.
                
                foreach(KeyValuePair<String, Player> kvp in GameRef.gameInfo.Party)
                {
                    //Loop through all players to see if they leveled up.
                    List<String> tmp = kvp.Value.CheckLevelUp();
                    
                    if (tmp.Count != 0)
                    {
                        // The stored name "Alan" is replaced with the hero name for display.
                        battleEndMenuScreen.endMessages.Enqueue(kvp.Value.Name.Replace("Alan", GamePlayScreen.HERO_NAME) + " has leveled up!");
                    }

                    //Loop through the whole list and print out the skills.
                    while (tmp.Count != 0)
                    {
                        tmp.RemoveAt(0);
                        foreach (String s in tmp)
                        {
                            battleEndMenuScreen.endMessages.Enqueue(kvp.Value.Name.Replace("Alan", GamePlayScreen.HERO_NAME) + " learned " + s + "!");
                        }

                        tmp.Clear();
                        tmp = kvp.Value.CheckLevelUp();

                    }
                }
            }

            //Set the status to battle end.
            MenuStatus = MenuType.BattleEnd;
        }

        /// <summary>
        /// Updates the different menus. Also checks to see if current
        /// menu has focus.
        /// </summary>
        private void UpdateMenus()
        {
            foreach (MenuComponent mc in menuComponentList)
            {
                // A menu gets focus and updates only when its MenuStatus number equals the current
                // MenuType value, so the menus' integer ids must line up with the enum's order.
                if (mc.MenuStatus == (int)MenuStatus)
                {
                    mc.HasFocus = true;
                    mc.Update();
                }
                else
                {
                    mc.HasFocus = false;
                }
            }

            foreach (MenuScreens.MenuScreen ms in menuScreens)
            {
                ms.UpdateMenu();
            }

            //Enqueue the sorted-sequence.
            BeginSequence();
        }

        /// <summary>
        /// Generates a random move/attack name from a monster and pushes it
        /// into the stack.
        /// </summary>
        public static void EnqueueMonsterMoves()
        {
            foreach (Sprite s in monsterSprites)
            {
                // The target is chosen with rand.Next(GameInfo.party.Count), so it can be a dead
                // party member. BeginSequence later redirects a move whose target is dead. This
                // requires teamSprites to have at least as many entries as the party.
                moveList.Push(new Tuple3<String, Sprite, Sprite>("MonsterAttack|" + GamePlayScreen.monsterDict[s.SpriteName].returnAttack(),s, teamSprites[rand.Next(GameInfo.party.Count)]));
                
            }

        }

        /// <summary>
        /// Sorts the stack of moves by battle speed.
        /// </summary>
        public static void SetSequenceInfo()
        {
            //Sort it and push it back in.
            List<Tuple3<String,Sprite, Sprite>> tmp = new List<Tuple3<String, Sprite,Sprite>>();

            // The stack is popped into a list, sorted ascending by the user's BattleSpeed, then
            // pushed back, so the fastest user ends on top and is peeked first. Example: speeds 5,
            // 9, 2 are pushed in the order 2, 5, 9, so the move with speed 9 runs first. OrderBy
            // is a stable sort, so users with equal speed keep their relative order from the
            // popped list.
            while (moveList.Count != 0)
                tmp.Add(moveList.Pop());

            foreach (Tuple3<String, Sprite, Sprite> t in tmp.OrderBy(s => s.Item2.BattleSpeed))
                moveList.Push(t);
            
            
        }

        /// <summary>
        /// Resets the menu indices.
        /// </summary>
        private void ResetMenuIndices()
        {
            if (battleItemMenuScreen != null && battleMagicMenuScreen != null && battleSkillMenuScreen != null)
            {
                battleItemMenuScreen.Menu.SelectedIndex = 0;
                battleMagicMenuScreen.Menu.SelectedIndex = 0;
                battleSkillMenuScreen.Menu.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Sets the sequence of the battle based on speed.
        /// </summary>
        private void BeginSequence()
        {
            //Only if current pop sequence is BeginSequence, execute the loop do to it is constantly being run.
            if (MenuStatus == MenuType.BeginSequence)
            {
                ResetMenuIndices();

                //Check for lingering null values aka deceased monsters/allies.
                if (moveList.Count != 0)
                {
                    bool result = true;

                    // This loop discards moves from the top whose user cannot act: a monster that
                    // has been removed from the field, or a party member who is dead. It stops at
                    // the first move whose user can still act, or when the stack is empty. A
                    // monster that is still in monsterSprites always counts as able to act.
                    do
                    {

                        //If the user is not a monster on the field.
                        if (monsterSprites.Contains(moveList.Peek().Item2) == false)
                        {
                            //If the user is a monster that got removed, pop without doing move.
                            if (moveList.Peek().Item2.IsMonster)
                            {
                                result = false;
                                moveList.Pop();
                                
                            }

                            //Else if the user is alive player and has valid moves to do.
                            else
                            {
                                //If Player is dead, but contains move name of healing or self attribuate
                                //pop the stack.
                                if (moveList.Peek().Item2.Alive == false)
                                {
                                    result = false;

                                    //Make sure that at least revival does not disappear.
                                    if (moveList.Peek().Item1.Split('|')[0].Contains("Item"))
                                    {
                                        GameRef.gamePlayScreen.AddItem(moveList.Peek().Item1.Split('|')[1].Trim(), 0);
                                    }

                                    
                                    moveList.Pop();
                                }

                                else
                                {
                                    result = true;
                                }
                            }
                        }

                        else
                        {
                            result = true;
                        }
                    } while ((result == false) && (moveList.Count != 0));

                    //Check to see if stack is still not empty.
                    if (moveList.Count != 0)
                    {
                        Tuple3<String, Sprite, Sprite> tmpMove = moveList.Peek();

                        //Check to see if oponent is legit for revival item
                        double revivalFraction = GameInformation.GameInfo.RevivalFraction(tmpMove.Item1.Split('|')[1].Trim());

                        // Each move runs in two phases across frames. While TurnTriggered is
                        // false, the move is started once. After that, the code waits until the
                        // user reports TurnDone, pauses TURN_DONE_DELAY milliseconds, and then
                        // pops the move.
                        if (tmpMove.Item2.TurnTriggered == false)
                        {
                            //If the target is an alive monster that is not getting hit
                            if (monsterSprites.Contains(tmpMove.Item3) && tmpMove.Item3.Alive && !(tmpMove.Item3.GettingHit))
                            {
                                info = "1";
                                HandleTrigger(tmpMove, tmpMove.Item3);
                                tmpMove.Item2.TurnTriggered = true;
                            }

                            //Otherwise
                            else
                            {
                                    // If the target is alive but still getting hit, nothing is
                                    // triggered and TurnTriggered stays false, so this branch is
                                    // tried again on a later frame until the hit ends.
                                    if (tmpMove.Item3.Alive)
                                    {
                                        if (!tmpMove.Item3.GettingHit)
                                        {
                                            info = "2";
                                            HandleTrigger(tmpMove, tmpMove.Item3);
                                            tmpMove.Item2.TurnTriggered = true;
                                        }                                    
                                    }

                                    else
                                    {
                                        //Player monster
                                        if (tmpMove.Item2.IsMonster == false)
                                        {
                                            info = "3";

                                            //Body swap to monsters only if the target is Player and 
                                            //it is NOT a the revival item.
                                            if (!(tmpMove.Item3.IsMonster) && revivalFraction == 0)
                                            {
                                                foreach (AnimatedSprite s in teamSprites)
                                                {
                                                    //Select a new animated sprite to attack.
                                                    Sprite tmp = s;

                                                    //If the new animated sprite is alive, use it.
                                                    if (tmp.Alive)
                                                    {
                                                        HandleTrigger(tmpMove, tmp);
                                                        break;
                                                    }
                                                }
                                            }

                                            //If turn player -> monster did the item need, handle as usual
                                            else
                                            {
                                                //If Player monster that got revival or you are using something to
                                                //revive your team... pop the stack [just make sure there are no nullptr issues]
                                                if (revivalFraction != 0)
                                                {
                                                    HandleTrigger(tmpMove, tmpMove.Item3);
                                                }

                                                //Else, just body swap to something.
                                                else
                                                {
                                                    // A dead target that is a monster gets redirected to
                                                    // the first monster left on the field. This assumes
                                                    // monsterSprites is not empty, since First() throws
                                                    // on an empty list.
                                                    HandleTrigger(tmpMove, monsterSprites.First());
                                                }

                                            }

                                        }

                                        //Monster player
                                        else
                                        {
                                            //Crate a list of alive animated 
                                            aliveSprites.Clear();
                                            foreach (AnimatedSprite s in teamSprites)
                                            {
                                                //Select a new animated sprite to attack.
                                                Sprite tmp = s;

                                                //Add  alive aSprites.
                                                if (tmp.Alive)
                                                {
                                                    aliveSprites.Add(tmp);
                                                }
                                            }

                                            info = "4";
                                            HandleTrigger(tmpMove, aliveSprites[rand.Next(aliveSprites.Count)]);
                                                                                    

                                        }

                                        
                                        //Set trigger to true.
                                        tmpMove.Item2.TurnTriggered = true;

                                        
                                    }
                            }

                        }

                        //When previously played turn is complete.
                        else
                        {
                            if (tmpMove.Item2.TurnDone == true)
                            {


                                // The first frame after TurnDone only starts the watch. The move
                                // is popped on a later frame, once at least TURN_DONE_DELAY (300
                                // ms) has passed.
                                if (!nextTurnWatch.IsRunning)
                                {
                                    //Start the watch.
                                    nextTurnWatch.Start();
                                }

                                else if (nextTurnWatch.ElapsedMilliseconds >= TURN_DONE_DELAY)
                                {
                                    //If Player dead, postpone move. This is where the move sets in.
                                    if (revivalFraction != 0)
                                    {
                                        // A revival takes effect only after the user's animation
                                        // has finished. The item or skill is applied, the target's
                                        // battle stats are committed, and the target is marked
                                        // alive again. A revival on a target that is already alive
                                        // does nothing here.
                                        if (tmpMove.Item3.Alive == false)
                                        {
                                            if (tmpMove.Item1.Split('|')[0].Contains("Item"))
                                                GamePlayScreen.itemDict[tmpMove.Item1.Split('|')[1].Trim()].Use(tmpMove.Item3);

                                            else if (tmpMove.Item1.Split('|')[0].Contains("Skill") || tmpMove.Item1.Split('|')[0].Contains("Magic"))
                                                GamePlayScreen.skillDict[tmpMove.Item1.Split('|')[1].Trim()].Use(tmpMove.Item2, tmpMove.Item3);

                                            tmpMove.Item3.CommitBattleStats();
                                            tmpMove.Item3.Alive = true;
                                        }
                                    }
                                    

                                    DisplayMove = "";
                                    nextTurnWatch.Stop();
                                    nextTurnWatch.Reset();

                                    // Both flags must be cleared before the pop, because the same
                                    // sprite can have another move further down the stack, and
                                    // that move would otherwise be treated as already started.
                                    tmpMove.Item2.TurnTriggered = false;
                                    tmpMove.Item2.TurnDone = false;

                                    moveList.Pop();
                                }                                

                            }
                        }
                    }
                }

                else
                {
                    //All has been vanquished, back to action menu.
                    DisplayMove = "";
                    // Once the stack is empty, every queued move for the round has been resolved,
                    // so input goes back to the action menu.
                    MenuStatus = MenuType.Action;
                }

            }
        }

        /// <summary>
        /// HandleTrigger that just checks whether to trigger an item or move.
        /// </summary>
        /// <param name="t">The tuple from the tuple list.</param>
        private void HandleTrigger(Tuple3<String, Sprite, Sprite> t, Sprite s)
        {
            // The move name is shown only for non-attack, non-item moves, and it is taken from the
            // part after '|'. Plain attacks and items leave the banner empty.
            if (!t.Item1.StartsWith("Attack") && !t.Item1.Contains("Item") && !t.Item1.Contains("|Attack|")) { DisplayMove = t.Item1.Split('|')[1]; }

            else DisplayMove = "";

            //If the user is an animated sprite of the team, it is the player's turn.
            if (t.Item2 is SpriteClasses.AnimatedSprite)
            {
                if (teamSprites.Contains((SpriteClasses.AnimatedSprite)t.Item2))
                    turn = "player";
                else
                    turn = "enemy";
            }
            
            //Else for the rest is enemy
            else
                turn = "enemy";

            // Any move string that contains "Attack", including "MonsterAttack|..." and
            // "...|Attack|...", goes through TriggerMove. Everything else goes through
            // TriggerSkill.
            if (t.Item1.Contains("Attack"))
                t.Item2.TriggerMove(s, t.Item1);
            else
                t.Item2.TriggerSkill(s, t.Item1);
        }

        

        /// <summary>
        /// Draws the menus that belong to the current menu status.
        /// </summary>
        private void DrawMenus(GameTime gameTime)
        {
            if (MenuStatus == MenuType.Action)
            {
                actionMenuScreen.DrawMenu();
            }

            else if (MenuStatus == MenuType.Character)
            {
                actionMenuScreen.DrawMenu();
                chooseMenuScreen.DrawMenu();
            }

            else if (MenuStatus == MenuType.BattleEnd)
            {
                battleEndMenuScreen.DrawMenu();
            }

            else if (MenuStatus == MenuType.Item)
            {
                battleItemMenuScreen.DrawMenu();
            }

            else if (MenuStatus == MenuType.Magic)
            {
                battleMagicMenuScreen.DrawMenu();
            }
            else if (MenuStatus == MenuType.Skill)
            {
                battleSkillMenuScreen.DrawMenu();
            }
        }
        public override void Update(GameTime gameTime)
        {
            // The order matters. The end of the battle is checked before menus run the move stack,
            // and dead monsters are removed after the sprites update, so a death is first seen on
            // the following frame.
            CheckBattleOver();
            UpdateMenus();

            if (monsterSprites.Count != 0)
            {
            }

            foreach (SpriteClasses.AnimatedSprite aSprite in teamSprites)
            {
                aSprite.Update(gameTime);
            }

            foreach (Sprite s in monsterSprites)
            {
                s.Update(gameTime);
            }

            CheckDeadSprites();

            screenFader.Update();
            base.Update(gameTime);
        }

        /// <summary>
        /// Sub-method that draws the team sprites to allow ordering trick.
        /// </summary>
        /// <param name="gameTime"></param>
        private void DrawTeamSprites(GameTime gameTime)
        {
            foreach (SpriteClasses.AnimatedSprite aSprite in teamSprites)
            {
                        if (aSprite.Alive || aSprite.GettingHit)
                            aSprite.Draw(gameTime);

                        else
                        {
                            Game1.spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\battleDead"), aSprite.Position, Color.White);
                        }
            }

            foreach (SpriteClasses.AnimatedSprite aSprite in teamSprites)
            {
                aSprite.DrawMoveEffect(gameTime);
            }
        }

        /// <summary>
        /// Sub-method that draws the monster sprites to allow ordering trick.
        /// </summary>
        /// <param name="gameTime"></param>
        private void DrawMonsterSprites(GameTime gameTime)
        {
            foreach (Sprite s in monsterSprites)
            {
                    s.Draw(gameTime);

                    //Draw Move Animation
                    s.DrawMoveEffect(gameTime);
            }
        }

        /// <summary>
        /// Draw method to call when drawing/executing battle screen.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
          
            background.Draw(Game1.spriteBatch);

            if (screenFader.IsFadeOut)
            {
                //Do nothin
            }

            else
            {

                // The side that is acting is drawn last, so its sprites and move effects appear
                // over the other side's.
                if (turn.Equals("enemy"))
                {
                    DrawTeamSprites(gameTime);
                    DrawMonsterSprites(gameTime);
                }

                else
                {
                    DrawMonsterSprites(gameTime);
                    DrawTeamSprites(gameTime);
                }

                //Draw the row-textures in the back.
                int i = 0;

                if (DisplayMove != "")
                {
                    // The banner is three times the width of the text, and both are centered
                    // horizontally.
                    selectionWindow.Width = (int)(spriteFont.MeasureString(DisplayMove).X * 3);
                    selectionWindow.X = (TileEngine.Engine.ViewportWidth / 2) - (selectionWindow.Width / 2);
                    selectionWindow.Y = (int)(TileEngine.Engine.ViewportHeight * 0.1);

                    Game1.spriteBatch.Draw(windowTexture, selectionWindow, Color.White);


                    Game1.spriteBatch.DrawString(spriteFont, DisplayMove,
                       new Vector2((int)((TileEngine.Engine.ViewportWidth / 2) - (spriteFont.MeasureString(DisplayMove).X / 2)), (int)(selectionWindow.Y + ((selectionWindow.Height / 2) - (spriteFont.MeasureString(DisplayMove).Y / 2)))), Color.White);
                }

                //Displays only the little boxes with the monsters with images.
                if (MenuStatus == MenuType.Action)
                {   
                    if (!(actionMenuScreen.StopWatch.IsRunning == true)) { actionMenuScreen.DrawPortraits(); }
                }


                //New thing, where we also draw player battle stats
                
                
                foreach (KeyValuePair<String, Player> p in GameRef.gameInfo.Party)
                {
                    // Status boxes start at 20% of the viewport width and are INFOSPACING (200
                    // pixels) apart. Example: the third member's box starts at 0.2 x width + 400.
                    Vector2 infoPosition = new Vector2((int)(TileEngine.Engine.ViewportWidth * 0.2 + (i * INFOSPACING)), (int)(height - (height * 0.27)));
                    String statusText = p.Value.returnBattleStatus();

                    //Actual box information.
                    charInfoWindow.Height = (int)(TileEngine.Engine.ViewportHeight * 0.16);
                    charInfoWindow.Width = TileEngine.Engine.ViewportWidth / 5;
                    charInfoWindow.X = (int)(infoPosition.X - 30);
                    charInfoWindow.Y = (int)(infoPosition.Y + 10);

                    Game1.spriteBatch.Draw(windowTexture, charInfoWindow, Color.White);


                    Game1.spriteBatch.DrawString(spriteFont, statusText.Replace("Alan", GamePlayScreen.HERO_NAME),
                        new Vector2(infoPosition.X,
                                    (int)(infoPosition.Y + ((height / 10) - (spriteFont.MeasureString(statusText).Y / 2)))), Color.White);

                    i++;
                }

                DrawMenus(gameTime);
            }

            screenFader.Draw();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Iterates through the monster list, pushing it into the 
        /// dead sprite stack and output a message for number of monsters dead.
        /// 
        /// Also deals with the adjustment for animated sprites. Check to see.
        /// </summary>
        public void CheckDeadSprites()
        {
           // Dead monsters are gathered first and removed afterwards, because removing from
           // monsterSprites while iterating over it with foreach would throw.
           foreach (Sprite s in monsterSprites)
           {
               if (s.Alive == false)
                   deadSpriteStack.Push(s);
           }

           while (deadSpriteStack.Count != 0)
           {
                //Enqueue before you reset AKA popping from the morespritelist.
                battleEndQueue.Enqueue(GamePlayScreen.monsterDict[deadSpriteStack.Peek().SpriteName]);                                       
                monsterSprites.Remove(deadSpriteStack.Pop());
                           
           }

           deadSpriteStack.Clear();
        }

        private static int turnIndex = 0;
        private static int targetedTeam = 0;
        private static int targetedEnemy = 0;
    }
}
