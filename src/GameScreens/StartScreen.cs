/*
 * Runs the title screen in two phases, switched by startPressed. Until a gamepad's Start is
 * pressed, the screen only draws background2 and polls the pads. The first press binds that pad as
 * player one and starts choosing an EasyStorage save device. After that the screen draws
 * background with the menu. Menu confirmations are acted on only once the chosen device has been
 * stored in Global.SaveDevice, and they route to the name-hero, save/load or credits screens, or
 * exit the game.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using test.GameComponents;
using test.TileEngine;
using test.GameScreens;
using EasyStorage;

namespace test.GameScreens
{
    public class StartScreen : GameScreen
	{
        /// <summary>
        /// Drawn behind the menu once Start is pressed; background2 is drawn alone before that.
        /// </summary>
        private BackgroundComponent background;
        private BackgroundComponent background2;
        private MenuComponent menu;
        private SpriteFont spriteFont;
        private ScreenManager manager;
        private IAsyncSaveDevice saveDevice;
        /// <summary>
        /// The constructor sets this false and Update sets it true, and nothing here clears it
        /// again, so the pad poll and LoadSaveStuff run at most once per screen instance.
        /// </summary>
        private bool startPressed;
        /// <summary>
        /// Four entries, one per case of the switch in Update; the list is handed to the menu on
        /// every frame after Start is pressed.
        /// </summary>
        private string[] menuItems = {"", "", "", ""};

        /// <summary>
        /// Becomes true once the DeviceSelected handler registered in LoadSaveStuff has stored a
        /// device in Global.SaveDevice; until then menu confirmations are ignored.
        /// </summary>
        public bool DeviceReady
        {
            get { 
                if(Global.SaveDevice != null)
                    return true;
                return false;
            }
        }

        public StartScreen(Game game, ScreenManager manager) : base(game)
        {
            // Uses the game's own content manager instead of creating a separate one.
            Content = Game.Content;
            this.manager = manager;
            startPressed = false;
        }

        protected override void LoadContent()
        {
            spriteFont = Content.Load<SpriteFont>(@"Fonts\startFont");
            menu = new MenuComponent(spriteFont,0);
            // Integer division puts the menu at a quarter of the width and half of the height; for
            // example, a 1280x720 viewport gives (320, 360).
            Vector2 menuPosition = new Vector2(Engine.ViewportWidth / 4, Engine.ViewportHeight / 2);
            menu.SetPosition(menuPosition);
            menu.NormalColor = Color.Black;
            menu.HiliteColor = Color.DarkBlue;
            background = new BackgroundComponent(GameRef, Content.Load<Texture2D>(@"Backgrounds\background"), DrawMode.Fill);
            background2 = new BackgroundComponent(GameRef, Content.Load<Texture2D>(@"Backgrounds\background2"), DrawMode.Fill);
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            //if start not pressed, draw background2 only and can't go through
            if(startPressed)
            {
                menu.SetMenuItems(menuItems.ToList());
                // Menu navigation still runs through menu.Update below, but confirming a choice
                // waits for a save device.
                if(DeviceReady)
                {
                    // Accepts Enter or the A button on the pad that was bound when Start was
                    // pressed.
                    if(InputManager.KeyReleased(Keys.Enter) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.A))
                    {
                        switch (menu.SelectedIndex)
                        {
                            //new game
                            case 0:
                                Game1.audioManager.PlaySelectSound();
                                manager.ChangeScreens(GameRef.nameHeroScreen);
                                break;
                            //save game menu
                            case 1:
                                // In trial mode the save/load menu is refused with a buzz, and the
                                // screen does not change.
                                if (Guide.IsTrialMode)
                                {
                                    Game1.audioManager.PlayBuzzSound();
                                }
                                else
                                {
                                    // These flags are set before ChangeScreens, so the save/load
                                    // screen already has them when it becomes active.
                                    GameRef.saveLoadScreen.ClearFlag = true;
                                    GameRef.saveLoadScreen.SaveContext = false;
                                    GameRef.saveLoadScreen.StartScreenContext = true;
                                    Game1.audioManager.PlaySelectSound();
                                    manager.ChangeScreens(GameRef.saveLoadScreen);
                                }
                                break;
                            //credit scene
                            case 2:
                                Game1.audioManager.PlaySelectSound();
                                manager.ChangeScreens(GameRef.creditsScreen);
                                break;
                            //exit game
                            case 3:
                                // Exits directly, without playing the select sound.
                                Game.Exit();
                                break;
                        }
                    }
                }
                // Runs whether or not a device is ready, so the highlight can move while the
                // device prompt is still pending.
                menu.Update();
            }
            else if(!startPressed)
            {
                // Polls all four controller slots. The pad holding Start becomes
                // LogicalGamerIndex.One for all later input. If several hold it in the same frame,
                // the lowest-numbered pad is player one.
                for (int i = 0; i < 4 && !startPressed; i++)
                {
                    // Reads the raw pad state, so Start counts as soon as it is down, not on
                    // release.
                    GamePadState state = GamePad.GetState((PlayerIndex)i);
                    if (state.Buttons.Start == ButtonState.Pressed)
                    {
                        LogicalGamer.SetPlayerIndex(LogicalGamerIndex.One, ((PlayerIndex)i));
                        startPressed = true;
                        Game1.audioManager.PlaySelectSound();
                        // The save-device prompt begins right after the player is bound.
                        LoadSaveStuff();
                    }
                }
            }
			
            base.Update(gameTime);
		}
		
		public override void Draw(GameTime gameTime)
        {
            // Follows the same phase split as Update: the menu is drawn only after Start is
            // pressed.
            if (startPressed)
            {
                background.Draw(Game1.spriteBatch);
                menu.Draw(Game1.spriteBatch, spriteFont.LineSpacing, true);
            }
            else
            {
                background2.Draw(Game1.spriteBatch);
            }
            base.Draw(gameTime);
        }


        //gets value indicating what menu was selected
        public int gotExit() { return menu.getExitValue; }

        /// <summary>
        /// Creates a SharedSaveDevice, registers it as a game component and prompts for a storage
        /// device. If the player cancels the selector or the device is disconnected, both handlers
        /// set the response to Force. The device counts as ready only after DeviceSelected has
        /// fired.
        /// </summary>
        public void LoadSaveStuff()
        {
            // Limits EasyStorage's prompts to English.
            EasyStorageSettings.SetSupportedLanguages(Language.English);    
            var saveDeviceComponent = new SharedSaveDevice();
            // Added to Game.Components so that the framework updates the component each frame.
            Game.Components.Add(saveDeviceComponent);
            saveDevice = saveDeviceComponent;
            saveDeviceComponent.DeviceSelectorCanceled += (s, e) =>
                    e.Response = SaveDeviceEventResponse.Force;
            saveDeviceComponent.DeviceDisconnected += (s, e)=>
                    e.Response = SaveDeviceEventResponse.Force;

            saveDeviceComponent.PromptForDevice();

            saveDeviceComponent.DeviceSelected += (s, e) =>
            {
                // Stored globally, so from here on DeviceReady is true, as is any other check of
                // Global.SaveDevice.
                Global.SaveDevice = (SaveDevice)s;
            };
        }
    }
}
