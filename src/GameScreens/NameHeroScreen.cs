/*
 * Runs a name-entry screen: a seven-column grid of letters plus CAPS and END, with a separate
 * DELETE key, driven by the keyboard or player one's pad. selectedIndex is the cursor that Update
 * and Draw share: 0 to 25 are letters, 26 is CAPS, 27 is END and 28 is DELETE. Each Update first
 * checks for confirmation on END, then moves the cursor, then applies typing, case toggling and
 * deletion to the heroname slots tracked by counter. On confirmation the trimmed name goes into
 * GamePlayScreen.HERO_NAME and the manager switches to the gameplay screen. Draw repaints the
 * grid, the highlight, the portrait and the current name each frame.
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
using EasyStorage;

using test.TileEngine;
using test.GameComponents;

namespace test.GameScreens
{
    public class NameHeroScreen : GameScreen
    {
        ScreenManager manager;
        SpriteFont spriteFont;
        Texture2D background;
        Texture2D portrait;
        Texture2D pointer;

        Rectangle portraitRectangle;

        /// <summary>
        /// The keys are in reading order, seven to a row: indices 0 to 25 are letters, 26 is CAPS
        /// and 27 is END. alphabetCAP mirrors this array index for index, so the same selectedIndex
        /// picks the same key in either case.
        /// </summary>
        string[] alphabet = { "a", "b", "c", "d", "e", "f", "g", 
                              "h", "i", "j", "k", "l", "m", "n",
                              "o", "p", "q", "r", "s", "t", "u",
                              "v", "w", "x", "y", "z", "CAPS", "END"};

        string[] alphabetCAP = { "A", "B", "C", "D", "E", "F", "G",
                              "H", "I", "J", "K", "L", "M", "N",
                              "O", "P", "Q", "R", "S", "T", "U",
                              "V", "W", "X", "Y", "Z", "CAPS", "END"};

        /// <summary>
        /// There are ten name slots. Typing writes from slot 1 on, because counter is raised before
        /// the write, so slot 0 stays a space and at most nine letters fit.
        /// </summary>
        string[] heroname = { " ", " ", " ", " ", " ", " ", " ",
                              " ", " ", " "};

        /// <summary>
        /// This is the label for cursor position 28, which lies outside the letter arrays and is
        /// drawn apart from the grid.
        /// </summary>
        string[] delete = { "DELETE" };
        
        /// <summary>
        /// Starts true, so the grid opens in upper case.
        /// </summary>
        bool capson = true;
        int selectedIndex = 0;

        /// <summary>
        /// Counts the letters typed, from 0 to 9, and is also the index of the last filled slot.
        /// </summary>
        int counter = 0;

        public NameHeroScreen(Game game, ScreenManager manager)
            : base(game)
        {
            Content = Game.Content;

            portraitRectangle = new Rectangle();
            
            this.manager = manager;
        }

        protected override void LoadContent()
        {
            spriteFont = Content.Load<SpriteFont>(@"Fonts/menuFont");
            background = Content.Load<Texture2D>(@"Backgrounds/renamescreen");
            portrait = Content.Load<Texture2D>(@"Portraits/menuAlanPortrait");
            pointer = Content.Load<Texture2D>(@"Sprites/UI/pointer");
            
            // Example with an 800x480 viewport: X = 800 - 100 - 120 = 580 and Y = 48. The portrait
            // is a 133x133 square, because both of its sides come from the width.
            portraitRectangle.X = (int)(Engine.ViewportWidth - Engine.ViewportWidth / 8 - Engine.ViewportWidth * 0.15);
            portraitRectangle.Y = (int)(Engine.ViewportHeight * 0.1);
            portraitRectangle.Width = Engine.ViewportWidth / 6;
            portraitRectangle.Height = Engine.ViewportWidth / 6;
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // Confirmation needs Enter or A with the cursor on END, and a name that is not blank
            // once the slots are joined and trimmed. On END with a blank name, the press falls
            // through, and no later Enter branch acts on index 27.
            if ((InputManager.KeyReleased(Keys.Enter) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.A)) && selectedIndex == 27 && !string.Join("", heroname).Trim().Equals(""))
            {
                // Trim removes the slot-0 space and any unused trailing slots, so typed letters X,
                // Y, Z are stored as XYZ.
                GamePlayScreen.HERO_NAME = string.Join("", heroname).Trim();

                // The slots and counter are cleared before leaving, so a later visit starts empty.
                for (int i = 0; i < heroname.Length; i++)
                {
                    heroname[i] = " ";
                }
                counter = 0;

                // NewGame runs only when RanOnce was already true, so the first confirmation skips
                // it and later ones call it. RanOnce is set in either case.
                if(GameRef.gamePlayScreen.RanOnce)
                GameRef.gamePlayScreen.NewGame();
                GameRef.gamePlayScreen.RanOnce = true;
                Game1.audioManager.PlaySelectSound();
                GamePlayScreen.screenFader.FadeMeIn();
                // The cursor also goes back to key 0 for the next visit, while capson keeps the
                // last case chosen.
                selectedIndex = 0;
                manager.ChangeScreens(GameRef.gamePlayScreen);
                // The confirming press must not also type the letter now under the reset cursor.
                return;
            }

            // Right on the last column (6, 13, 20 or 27) wraps to the first key of that row by
            // subtracting 6, so 13 goes to 7. At 28 neither branch applies, because 28 is not
            // below 27, so DELETE ignores Right.
            if ((InputManager.KeyReleased(Keys.Right) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadRight) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickRight)) && selectedIndex == 6
                || (InputManager.KeyReleased(Keys.Right) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadRight) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickRight)) && selectedIndex == 13
                || (InputManager.KeyReleased(Keys.Right) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadRight) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickRight)) && selectedIndex == 20
                || (InputManager.KeyReleased(Keys.Right) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadRight) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickRight)) && selectedIndex == 27)
            {
                Game1.audioManager.PlayNavSound();
                selectedIndex -= 6;
            }
            else if ((InputManager.KeyReleased(Keys.Right) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadRight) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickRight)) && selectedIndex < alphabet.Length - 1)
            {
                Game1.audioManager.PlayNavSound();
                selectedIndex++;
            }
            // Each direction block reads selectedIndex as already changed by the blocks before it
            // in the same frame. The DELETE check must come first: 28 % 7 is 0, so the wrap branch
            // would otherwise move the cursor to 34, past both arrays. Left on a first-column key
            // (0, 7, 14 or 21) wraps to the end of its row by adding 6, so 21 goes to 27.
            if ((InputManager.KeyReleased(Keys.Left) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadLeft) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickLeft)) && selectedIndex == 28)
            {

            }
            else if ((InputManager.KeyReleased(Keys.Left) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadLeft) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickLeft)) && selectedIndex % 7 == 0)
            {
                Game1.audioManager.PlayNavSound();
                selectedIndex += 6;
            }
            else if ((InputManager.KeyReleased(Keys.Left) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadLeft) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickLeft)) && selectedIndex > 0)
            {
                Game1.audioManager.PlayNavSound();
                selectedIndex--;
            }
            // Down from DELETE goes to CAPS, and Down from 19 or 20 goes to DELETE, so DELETE sits
            // between those keys and the bottom row for navigation.
            if ((InputManager.KeyReleased(Keys.Down) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadDown) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickDown)) && selectedIndex == 28)
            {
                Game1.audioManager.PlayNavSound();
                selectedIndex = 26;
            }
            else if ((InputManager.KeyReleased(Keys.Down) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadDown) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickDown)) && selectedIndex == 19
                ||  (InputManager.KeyReleased(Keys.Down) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadDown) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickDown)) && selectedIndex == 20)
            {
                Game1.audioManager.PlayNavSound();
                selectedIndex = 28;
            }
            else if ((InputManager.KeyReleased(Keys.Down) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadDown) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickDown)) && selectedIndex + 7 < alphabet.Length)
            {
                Game1.audioManager.PlayNavSound();
                selectedIndex += 7;
            }

            else if ((InputManager.KeyReleased(Keys.Down) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadDown) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickDown)))
            {
                Game1.audioManager.PlayNavSound();

                // Only the bottom row (21 to 27) reaches here, and it wraps to the top by
                // subtracting 21: 23 goes to 2 and CAPS goes to 5.
                selectedIndex -= 21;
            }


            // Up mirrors Down: DELETE goes to 19, CAPS and END go to DELETE, other keys move up
            // one row, and the top row wraps to the bottom.
            if ((InputManager.KeyReleased(Keys.Up) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadUp) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickUp)) && selectedIndex == 28)
            {
                Game1.audioManager.PlayNavSound();
                selectedIndex = 19;
            }
            else if ((InputManager.KeyReleased(Keys.Up) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadUp) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickUp)) && selectedIndex == 26
                || (InputManager.KeyReleased(Keys.Up) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadUp) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickUp)) && selectedIndex == 27)
            {
                Game1.audioManager.PlayNavSound();
                selectedIndex = 28;
            }
            else if ((InputManager.KeyReleased(Keys.Up) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadUp) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickUp)) && selectedIndex - 7 > -1)
            {
                Game1.audioManager.PlayNavSound();
                selectedIndex -= 7;
            }
            else if (InputManager.KeyReleased(Keys.Up) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadUp) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickUp))
            {
                Game1.audioManager.PlayNavSound();
                // Only the top-row keys 0 to 6 reach here: 2 goes to 23 and 6 goes to END at 27.
                selectedIndex = 21 + selectedIndex;
            }
            base.Update(gameTime);
            // Typing runs after navigation, so the letter is taken from the cursor position after
            // any move made this frame. Only letters (indices below 26) are typed, and nothing is
            // added once counter is 9. For example, with counter at 3 the letter goes into slot 4.
            if ((InputManager.KeyReleased(Keys.Enter) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.A)) && counter < heroname.Length - 1 && selectedIndex < 26)
            {
                Game1.audioManager.PlaySelectSound();
                counter++;
                if(!capson)
                    heroname[counter] = alphabet[selectedIndex];
                else
                    heroname[counter] = alphabetCAP[selectedIndex];

            }

            // Toggling changes the case used for later typing and for the grid that is drawn.
            // Letters already typed keep their case.
            if ((InputManager.KeyReleased(Keys.Enter) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.A)) && selectedIndex == 26)
            {
                Game1.audioManager.PlaySelectSound();
                if (!capson)
                {
                    capson = true;
                }
                else
                {
                    capson = false;
                }
            }  

            // Deletion fires on Enter or A at DELETE, or on G or B from anywhere, but only while
            // at least one letter is typed. counter is lowered first, so slot counter + 1 is the
            // last letter typed: with counter at 3, counter becomes 2 and slot 3 is cleared.
            if (( (InputManager.KeyReleased(Keys.Enter) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.A)) && selectedIndex == 28
                || (InputManager.KeyReleased(Keys.G) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.B))) && counter > 0)
            {
                Game1.audioManager.PlayBackSound();
                counter--;
                heroname[counter + 1] = " ";
            }



        }

        public override void Draw(GameTime gameTime)
        {
            Game1.spriteBatch.Draw(background, new Rectangle(0, 0, Engine.ViewportWidth, Engine.ViewportHeight),
                    Color.White);
            // Key i sits in column i % 7 and row i / 7, 70 pixels apart, starting at x = 10% of
            // the viewport width and y = 190. With an 800-wide viewport, key 9 lands at (220,
            // 260). The selected key is drawn red, and the pointer sits 1.5 pointer widths to its
            // left and 25 pixels lower.
            if (!capson)
            {
                for (int i = 0; i < alphabet.Length; i++)
                {
                    if (i == selectedIndex)
                    {
                        Game1.spriteBatch.DrawString(spriteFont, alphabet[i], new Vector2((int)(Engine.ViewportWidth * 0.1) + i % 7 * 70, 190 + i / 7 * 70), Color.Red);
                        Game1.spriteBatch.Draw(pointer, new Vector2((int)(Engine.ViewportWidth * 0.1 - pointer.Width * 1.5 + i % 7 * 70), 215 + i / 7 * 70), Color.White);
                    }
                    else
                        Game1.spriteBatch.DrawString(spriteFont, alphabet[i], new Vector2((int)(Engine.ViewportWidth * 0.1) + i % 7 * 70, 190 + i / 7 * 70), Color.White);
                }
            }
            else
            {
                for (int i = 0; i < alphabetCAP.Length; i++)
                {
                    if (i == selectedIndex)
                    {
                        Game1.spriteBatch.DrawString(spriteFont, alphabetCAP[i], new Vector2((int)(Engine.ViewportWidth * 0.1) + i % 7 * 70, 190 + i / 7 * 70), Color.Red);
                        Game1.spriteBatch.Draw(pointer, new Vector2((int)(Engine.ViewportWidth * 0.1 - pointer.Width * 1.5 + i % 7 * 70), 215 + i / 7 * 70), Color.White);
                    }
                    else
                        Game1.spriteBatch.DrawString(spriteFont, alphabetCAP[i], new Vector2((int)(Engine.ViewportWidth * 0.1) + i % 7 * 70, 190 + i / 7 * 70), Color.White);
                }
            }

            // DELETE uses fixed pixel positions instead of the grid formula. It turns red and gets
            // the pointer when the cursor is at 28.
            for (int i = 0; i < delete.Length; i++)
            {
                if (selectedIndex == 28)
                {
                    Game1.spriteBatch.DrawString(spriteFont, delete[i], new Vector2(401, 370), Color.Red);
                    Game1.spriteBatch.Draw(pointer, new Vector2(380, 395), Color.White);
                }
                else
                    Game1.spriteBatch.DrawString(spriteFont, delete[i], new Vector2(401, 370), Color.White);
            }


            Game1.spriteBatch.Draw(portrait, portraitRectangle, Color.White);
            // The joined slots include the slot-0 space and any unused trailing spaces, so the
            // drawn name starts one space in. Its Y comes from 13% of the viewport width, which is
            // 104 at width 800.
            string heroname2 = String.Join("", heroname);
            Game1.spriteBatch.DrawString(spriteFont, heroname2, new Vector2((int)(Engine.ViewportWidth * 0.1), (int)(Engine.ViewportWidth * 0.13)), Color.White);



            base.Draw(gameTime);
        }
    }
}
