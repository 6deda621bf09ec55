/*
 * Shows the four-way battle command menu (Attack, Magic, Skill, Item) and drives turn order
 * through BattleScreen's static state. On every update while focused, it rebuilds the action queue
 * from the living party members at or after the current turn and moves the turn to the first of
 * them. Confirming a choice sets BattleScreen's menu status, previous status and default target.
 * Going back undoes the last stored move, refunding an item move, and steps the turn back to a
 * living member. A 200 ms stopwatch suppresses input and drawing right after a back press, and the
 * portrait of the acting character is drawn only on frames where the menu had focus.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using test.GameComponents;
using test.GameScreens;
using test.TileEngine;

namespace test.MenuScreens
{
    public class ActionMenuScreen : MenuScreen
    {
        #region Field Region

        protected MenuComponent menu;

        protected List<string> menuItems;

        protected SpriteFont spriteFont;

        private Texture2D borderTexture;

        private Texture2D windowTexture;

        private Rectangle selectionWindow;

        private Vector2 menuPosition;

        private Game1 gameRef;

        private Stopwatch backStopWatch;

        /// <summary>
        /// Each name must match a portrait asset, and it is also the key used to look up the acting
        /// member's SpriteName in DrawPortraits.
        /// </summary>
        string[] battleChars = { "Alan", "Jas", "Rondeau", "Lin", "Tarah", "Kyri" };
        /// <summary>
        /// Index order matches the cases in UpdateMenu's switch, and each string also names its
        /// icon asset.
        /// </summary>
        string[] menuStrings = { "Attack", "Magic", "Skill", "Item" };

        Dictionary<string, Texture2D> charTextureDict;
        Dictionary<string, Texture2D> iconTextureDict;
        Vector2 portraitPos;
        /// <summary>
        /// Reset at the start of every update and set only when an actor is known, so DrawPortraits
        /// draws nothing on frames without focus.
        /// </summary>
        bool actorDetermined;

        /// <summary>
        /// Records whether the last update ran with focus and outside the debounce; DrawMenu shows
        /// the menu only while it is true.
        /// </summary>
        bool updateRan;
        int savedItemIndex;

        #endregion Field Region

        #region Constructor Region

        public ActionMenuScreen(ContentManager Content, Game1 gameRef)
        {
            this.gameRef = gameRef;
            menuPosition = new Vector2(0, 0);
            menuItems = new List<string>();
            spriteFont = Content.Load<SpriteFont>(@"Fonts\dialogueFont");
            menu = new MenuComponent(spriteFont, 4);
            // A square a quarter of the viewport width on each side; LoadMenu centers it.
            selectionWindow = new Rectangle(0, 0, Engine.ViewportWidth / 4, Engine.ViewportWidth / 4);

            borderTexture = Content.Load<Texture2D>(@"Backgrounds\portrait");

            // A 1x1 pixel of black at alpha 125, stretched over selectionWindow to form a
            // translucent backdrop.
            windowTexture = new Texture2D(gameRef.GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
            windowTexture.SetData(new[] { new Color(0, 0, 0, 125) });

            backStopWatch = new Stopwatch();
            UpdateRan = false;

            charTextureDict = new Dictionary<string,Texture2D>();
            iconTextureDict = new Dictionary<string, Texture2D>();
            foreach (string cName in battleChars){
                charTextureDict.Add(cName, Content.Load<Texture2D>(@"Portraits\BattlePortraits\" + cName + "Portrait"));
            }
            actorDetermined = false;
            portraitPos = new Vector2(Engine.ViewportWidth / 4, 0);
        }

        #endregion Constructor Region

        #region Properties

        public override MenuComponent Menu
        {
            get { return menu; }
        }

        public override List<string> MenuItems
        {
            get { return menuItems; }
        }

        public Stopwatch StopWatch
        {
            get { return backStopWatch; }
        }

        public bool UpdateRan
        {
            get { return updateRan; }
            set { updateRan = value; }
        }
        public int SavedItemIndex
        {
            get { return savedItemIndex; }
            set { savedItemIndex = value; }
        }
        #endregion Properties

        #region Method Region

        /// <summary>
        /// The icons are added with Dictionary.Add, so a second call on the same instance throws on
        /// repeated keys; this expects to run once per instance.
        /// </summary>
        public override void LoadMenu()
        {
            menu.Highlight = true;
            menuItems.Clear();
            
            foreach (string strName in menuStrings){
                menuItems.Add(strName);
                iconTextureDict.Add(strName, gameRef.Content.Load<Texture2D>(@"Sprites\Icons\" + strName + "Icon"));
            }
            
            selectionWindow.X = Engine.ViewportWidth / 2 - selectionWindow.Width / 2;
            selectionWindow.Y = Engine.ViewportHeight / 2 - selectionWindow.Height / 2;
            menu.SetMenuItems(menuItems);
            // Menu size is read after SetMenuItems, so the centering reflects the item list just
            // set.
            menuPosition.X = Engine.ViewportWidth / 2 - menu.Width / 2;
            menuPosition.Y = Engine.ViewportHeight / 2 - menu.Height / 2;
            menu.SetPosition(menuPosition);
        }

        public override void UpdateMenu()
        {
            actorDetermined = false;
            if ( menu.HasFocus && !backStopWatch.IsRunning )
            {
                UpdateRan = true;
                // Rebuilt from scratch every frame. Queue.Peek below throws if no living member
                // sits at or after CurrentTeamTurn, so at least one must exist there.
                BattleScreen.actionQueue.Clear();
                int CurrentTurn = BattleScreen.CurrentTeamTurn;
                for (int i = CurrentTurn; i < BattleScreen.teamSprites.Count; i++) {
                    if (BattleScreen.teamSprites[i].Alive)
                        BattleScreen.actionQueue.Enqueue(i);
                }
                // Snaps the turn forward past dead members. For example, if the turn is 1 and
                // member 1 is dead but member 2 is alive, the turn becomes 2.
                BattleScreen.CurrentTeamTurn = BattleScreen.actionQueue.Peek();
                actorDetermined = true;
                if ( (InputManager.KeyReleased(Keys.Enter) || 
                    InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.A)) )
                {
                    BattleScreen.ResetIndices();
                    Game1.audioManager.PlaySelectSound();
                    switch (menu.SelectedIndex)
                    {
                        case 0:
                            BattleScreen.MenuStatus = BattleScreen.MenuType.Character;
                            BattleScreen.chooseMenuScreen.TargetingTeam = false;
                            // The default target is the last monster in the list.
                            BattleScreen.TargetedEnemy = BattleScreen.monsterSprites.Count - 1;
                            BattleScreen.PrevStatus = BattleScreen.MenuType.Attack;
                            break;
                        case 1:
                            BattleScreen.MenuStatus = BattleScreen.MenuType.Magic;
                            BattleScreen.PrevStatus = BattleScreen.MenuType.Magic;
                            BattleScreen.TargetedEnemy = BattleScreen.monsterSprites.Count - 1;
                            break;
                        case 2:
                            BattleScreen.MenuStatus = BattleScreen.MenuType.Skill;
                            BattleScreen.PrevStatus = BattleScreen.MenuType.Magic;
                            BattleScreen.TargetedEnemy = BattleScreen.monsterSprites.Count - 1;
                            break;
                        case 3:
                            // Items target the party, while Attack targets the enemy side.
                            BattleScreen.chooseMenuScreen.TargetingTeam = true;
                            BattleScreen.MenuStatus = BattleScreen.MenuType.Item;
                            BattleScreen.PrevStatus = BattleScreen.MenuType.Item;
                            break;
                        default:
                            break;
                    }
                }
                else if ( InputManager.KeyReleased(Keys.Back) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.B) )
                {
                    BattleScreen.ResetIndices();
                    menu.SelectedIndex = 0;
                    // The back press starts the debounce, so further input is ignored until the
                    // stopwatch passes 200 ms and is reset.
                    if (!backStopWatch.IsRunning)
                    {
                        backStopWatch.Start();
                        //Revert your action log back by 1
                        do
                        {
                            //If actions are saved and you hit back, dequeue your actions
                            if (BattleScreen.MoveList.Count != 0)
                            {
                                //Refund the item
                                if (BattleScreen.MoveList.Peek().Item1.Split('|')[0].Contains("Item"))
                                    gameRef.gamePlayScreen.AddItem(BattleScreen.MoveList.Peek().Item1.Split('|')[1].Trim(), savedItemIndex);
                                BattleScreen.MoveList.Pop();
                            }
                            // Backing up from slot 0 stores -1, which the CurrentTeamTurn getter
                            // reads back as 0.
                            BattleScreen.CurrentTeamTurn--;
                            //Teleport to the last alive player
                        } while (BattleScreen.teamSprites[BattleScreen.CurrentTeamTurn].HP == 0 && BattleScreen.CurrentTeamTurn != 0);

                        // If the backward walk stopped at slot 0 on a dead member, this walks
                        // forward to the first member with HP above 0.
                        while (BattleScreen.teamSprites[BattleScreen.CurrentTeamTurn].HP == 0)
                            BattleScreen.CurrentTeamTurn++;
                        actorDetermined = true;
                    }
                }
            }
            else
                updateRan = false;
            // Ends the 200 ms debounce window started by a back press.
            if (backStopWatch.ElapsedMilliseconds > 200)
            {
                backStopWatch.Stop();
                backStopWatch.Reset();
            }
            
        }

        public override void DrawMenu()
        {
            if (!backStopWatch.IsRunning && UpdateRan)
            {
                Game1.spriteBatch.Draw(windowTexture, selectionWindow, Color.White);
                menu.Draw(Game1.spriteBatch, spriteFont.LineSpacing, menu.Highlight);
                // Draws the selected command's icon centered horizontally, one thirty-second of
                // the window's height below its top edge.
                Game1.spriteBatch.Draw(iconTextureDict[MenuItems[Menu.SelectedIndex]],
                    new Vector2(selectionWindow.X + selectionWindow.Width/2 - iconTextureDict[MenuItems[Menu.SelectedIndex]].Width/2 , 
                        selectionWindow.Y + selectionWindow.Height/32), Color.White);
            }
        }

        public void DrawPortraits(){
            if (actorDetermined)
                Game1.spriteBatch.Draw(charTextureDict[BattleScreen.teamSprites[BattleScreen.CurrentTeamTurn].SpriteName.ToString()], portraitPos, Color.White);
        }

        #endregion Method Region
    }
}
