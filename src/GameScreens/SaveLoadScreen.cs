/*
 * Presents three save slots as a menu, fills each entry from its stored file when the save device
 * is idle, and either saves into the chosen slot or loads it and switches to the gameplay screen.
 * ReadSaveFile turns a slot file into a text summary, and as a side effect refreshes that slot's
 * party list in partySlotInfo and caches portrait textures. Draw reads both of these to place
 * portraits beside each entry. ClearFlag makes Update re-read every slot on the next frame the
 * device is ready. LoadContent must run before Update or Draw, because it creates the menu and the
 * per-slot lists.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using EasyStorage;
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using test.GameComponents;
using test.MenuScreens;
#endregion

namespace test.GameScreens
{
    public class SaveLoadScreen : GameScreen
    {
        private BackgroundComponent background;
        private MenuComponent menu;
        private SpriteFont spriteFont;

        /// <summary>
        /// "&lt;Empty&gt;" marks a slot with no file, and the load branch compares against this
        /// exact text. Index j corresponds to Global.slotList[j].
        /// </summary>
        private string[] menuItems = new string[] { "<Empty>", "<Empty>", "<Empty>" };
        /// <summary>
        /// Holds one list of party member type names per slot, indexed like menuItems; every name
        /// added here is also loaded as a key in portraitTextureDict.
        /// </summary>
        private List<List<string>> partySlotInfo;
        private ScreenManager manager;
        private Dictionary<string, Texture2D> portraitTextureDict;
        private Vector2 portraitPos;

        public bool DeviceReady
        {
            get
            {
                if (Global.SaveDevice != null)
                    return true;
                else
                    return false;
            }
        }

        public bool SaveContext { get; set; }
        public bool StartScreenContext { get; set; }
        public bool ClearFlag { get; set; }

        public SaveLoadScreen(Game game, ScreenManager manager)
            : base(game)
        {
            Content = Game.Content;
            this.manager = manager;
            partySlotInfo = new List<List<string>>();
            portraitTextureDict = new Dictionary<string, Texture2D>();
            portraitPos = new Vector2();

        }

        protected override void LoadContent()
        {
            spriteFont = Content.Load<SpriteFont>(@"Fonts/charMenuFont");
            menu = new MenuComponent(spriteFont, 0);
            Vector2 menuPos = new Vector2
                ((int)(test.TileEngine.Engine.ViewportWidth * .12),
                 (int)(test.TileEngine.Engine.ViewportHeight * .10));
            menu.SetPosition(menuPos);
            background = new BackgroundComponent(GameRef,
                Content.Load<Texture2D>(@"Backgrounds/portrait"), DrawMode.Fill);

            // Adds one empty list per menu item, giving the indices 0 to 2 that ReadSaveFile and
            // Draw address directly, so neither may run before this.
            foreach (string item in menuItems)
            {
                partySlotInfo.Add(new List<string>());
            }

            base.LoadContent();
        }

        public MenuComponent Menu
        {
            get { return menu; }
        }

        public override void Update(GameTime gameTime)
        {
            try
            {

                // Slot files are read only when a device exists and is not busy; otherwise only
                // the back input is handled.
                if (DeviceReady && !Global.SaveDevice.IsBusy)
                {
                    // Rebuilds all three summaries and their party lists in one frame, then clears
                    // the flag so this happens once per request.
                    if (ClearFlag)
                    {
                        for (int j = 0; j < menuItems.Length; j++)
                        {
                            menuItems[j] = ReadSaveFile(Global.slotList[j]);
                        }
                        ClearFlag = false;
                    }
                    menu.SetMenuItems(menuItems.ToList());
                    if (InputManager.KeyReleased(Keys.Enter) ||
                        InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.A))
                    {
                        Game1.audioManager.PlayPositiveSound();
                        if (SaveContext)
                        {
                            // After triggering the save, the chosen slot is re-read at once, and
                            // ClearFlag also schedules a full re-read on the next frame the device
                            // reports not busy.
                            GameRef.gamePlayScreen.TriggerSave(menu.SelectedIndex);
                            menuItems[menu.SelectedIndex] = ReadSaveFile(Global.slotList[menu.SelectedIndex]);
                            menu.SetMenuItems(menuItems.ToList());
                            ClearFlag = true;

                        }
                        else
                        {
                            // Selecting an empty slot in load mode does nothing.
                            if (!menuItems[menu.SelectedIndex].Equals("<Empty>"))
                            {
                                if (!StartScreenContext)
                                    GameMenuScreen.mainMenuScreen.Menu.SelectedIndex = 0;
                                else
                                    GameRef.gamePlayScreen.RanOnce = true;

                                // Switches to gameplay and starts its fade-in before asking it to
                                // load the selected slot index.
                                manager.ChangeScreens(GameRef.gamePlayScreen);
                                GamePlayScreen.screenFader.FadeMeIn();
                                GameRef.gamePlayScreen.TriggerLoad(menu.SelectedIndex);
                            }
                        }
                    }
                    else if (InputManager.KeyReleased(Keys.G) ||
                        InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.Back))
                    {
                        // Back input returns to the start screen or the item screen, depending on
                        // which context opened this screen.
                        if (StartScreenContext)
                            manager.ChangeScreens(GameRef.startScreen);
                        else
                            manager.ChangeScreens(GameRef.itemScreen);

                    }
                    menu.Update();
                }
                else if (InputManager.KeyReleased(Keys.G) ||
                    InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.Back))
                {
                    if (StartScreenContext)
                        manager.ChangeScreens(GameRef.startScreen);
                    else
                        manager.ChangeScreens(GameRef.itemScreen);

                }
            }
            catch (InvalidOperationException)
            {
                if (StartScreenContext)
                    manager.ChangeScreens(GameRef.startScreen);
                else
                    manager.ChangeScreens(GameRef.itemScreen);
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            background.Draw(Game1.spriteBatch);
            menu.Draw(Game1.spriteBatch, (int)(test.TileEngine.Engine.ViewportHeight * .28), true);

            // Column j sits at 40% of the width plus j times (width/8 + width/50), and row i sits
            // at the menu's Y plus i times 28% of the height, matching the row spacing passed to
            // menu.Draw. With width 1280, portraits are 160 pixels square at x = 512, 697, 882.
            for (int i = 0; i < partySlotInfo.Count; i++)
            {
                for (int j = 0; j < partySlotInfo[i].Count; j++)
                {
                    portraitPos.X = (int)(test.TileEngine.Engine.ViewportWidth * .40) + j * (test.TileEngine.Engine.ViewportWidth / 8 + test.TileEngine.Engine.ViewportWidth / 50);
                    portraitPos.Y = menu.Position.Y + i * (int)(test.TileEngine.Engine.ViewportHeight * .28);
                    // The lookup depends on ReadSaveFile having loaded a texture for every name it
                    // put in partySlotInfo.
                    Game1.spriteBatch.Draw(portraitTextureDict[partySlotInfo[i][j]], new Rectangle((int)portraitPos.X,
                       (int)portraitPos.Y, test.TileEngine.Engine.ViewportWidth / 8, test.TileEngine.Engine.ViewportWidth / 8), Color.White);
                }
            }
            if (!DeviceReady)
                Game1.spriteBatch.DrawString(spriteFont, "WAITING FOR SAVE DEVICE...", Vector2.Zero, Color.White);
            base.Draw(gameTime);
        }

        public string ReadSaveFile(string slot)
        {
            if (Global.SaveDevice.FileExists(Global.containerName, slot))
            {
                string returnString = "";
                Global.SaveDevice.Load(Global.containerName, slot, delegate(Stream stream)
                {

                    using (StreamReader reader = new StreamReader(stream))
                    {
                        reader.ReadLine();
                        reader.ReadLine();
                        reader.ReadLine();
                        reader.ReadLine();
                        returnString += reader.ReadLine() + "\n";
                        reader.ReadLine();
                        reader.ReadLine();
                        // The time is parsed with the invariant culture, so a value like "123.5"
                        // reads the same on any system locale.
                        returnString += MainMenuScreen.formatGameTime(double.Parse(reader.ReadLine(),
                            System.Globalization.CultureInfo.InvariantCulture)) + "\n";
                        reader.ReadLine();

                        string playerStatsInfo = reader.ReadLine();
                        string[] playerStatsInfoArray = playerStatsInfo.Split(',');
                        // Only this slot's list is cleared before refilling, so re-reading a slot
                        // does not duplicate its portraits.
                        this.ClearPartySlotInfo(slot);
                        foreach (string player in playerStatsInfoArray)
                        {
                            // Empty pieces, such as the one after a trailing comma, are skipped.
                            if (!player.Equals(""))
                            {
                                // A slot name matching none of the three slots adds no party
                                // member, but its textures are still loaded below.
                                if (slot.Equals(Global.slot1))
                                    partySlotInfo[0].Add(player.Split(':')[0]);
                                else if (slot.Equals(Global.slot2))
                                    partySlotInfo[1].Add(player.Split(':')[0]);
                                else if (slot.Equals(Global.slot3))
                                    partySlotInfo[2].Add(player.Split(':')[0]);

                                string playerType = player.Split(':')[0];
                                if (!portraitTextureDict.ContainsKey(playerType))
                                {
                                    // Each type's texture loads once, from "Portraits/menu" + type
                                    // + "Portrait", and is shared by every slot.
                                    portraitTextureDict.Add(playerType, Content.Load<Texture2D>(@"Portraits/menu" + playerType + "Portrait"));
                                }
                            }
                        }
                        // The level is the eighth colon field of the first entry, so an entry
                        // whose fields end in ":12" after seven others yields "Level: 12".
                        returnString += "Level: " + playerStatsInfo.Split(',')[0].Split(':')[7]+"\n";
                    }
                });
                return returnString;
            }
            else
            {
                return "<Empty>";
            }


        }

        /// <summary>
        /// Maps a slot name to its list index. Names other than the three slots leave every list
        /// unchanged.
        /// </summary>
        private void ClearPartySlotInfo(string slot)
        {
            if (slot.Equals(Global.slot1))
                partySlotInfo[0].Clear();
            else if (slot.Equals(Global.slot2))
                partySlotInfo[1].Clear();
            else if (slot.Equals(Global.slot3))
                partySlotInfo[2].Clear();
        }

    }
}
