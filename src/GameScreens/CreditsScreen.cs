/*
 * Shows a long block of credits text that the player scrolls by holding directions and leaves with
 * Enter, Start or Back. The constructor stores the screen manager in a static field and builds the
 * text, and LoadContent loads the font and places the text a tenth of the viewport in from the
 * top-left. Each Update moves the text 10 pixels per held direction and clamps it so it cannot
 * scroll past either end. On exit it resets the position before asking the manager to switch to
 * the start screen, and Draw renders the whole text in one call through the shared sprite batch.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using test.TileEngine;

namespace test.GameScreens
{
    public class CreditsScreen : GameComponents.GameScreen
    {
        /// <summary>
        /// Static, so every CreditsScreen shares it and the last constructor call decides which
        /// manager handles the exit switch.
        /// </summary>
        public static GameComponents.ScreenManager manager;
        private Game game;
        private SpriteFont spriteFont;
        private Vector2 stringPos;

        private string entireString;

        /// <summary>
        /// Constructor.
        /// </summary>
        public CreditsScreen(Game game, GameComponents.ScreenManager screenManager) : base(game)
        {
            this.game = game;
            // Uses the game's own content manager, which LoadContent reads the font through.
            this.Content = Game.Content;
            CreditsScreen.manager = screenManager;
            // Stays at zero until LoadContent computes the real start offset.
            stringPos = Vector2.Zero;
            // Kept as one string joined with \r\n line breaks so a single DrawString call lays out
            // every line; Update measures this same string for the vertical scroll limit, so lines
            // added or removed here change how far the player can scroll without any other edit.
            entireString = "(Use up, down, left, right to scroll)\r\n\r\nProgramming: Sam Porter (sam.porter@example.com)" +
                "\r\nPortrait Art: Dana Hill" +
                "\r\nSprite Editor: Chris Vale\r\n\r\nRESOURCES USED:\r\n\r\nAll of the resources used in " +
                "this game are either public domain, available under\r\nan attribution agreement for commerical and " +
                "non-commercial use, or"+
                "\r\nreleased under CC BY 3.0, CC BY-SA 3.0, or Creative Commons Sampling Plus 1.0 licenses. " +
                "\r\nPlease check the provided links for more information. " +
                "\r\n\r\nSome of the graphic data used are free game resources distributed by \r\nREFMAP(http://www.tekepon.net/fsm)." +
                " You must not use the graphic data which \r\nis in this software, for any purpose except playing this game. When you want \r\nto get these resources, go to the website above." +
                "\r\n\r\nTREASURE CHEST SPRITE:\r\n\r\nBy chestmaker\r\n    (http://opengameart.org/content/modified-32x32-treasure-chest)" +
                "\r\nBy boxpainter\r\n    (http://opengameart.org/content/treasure-chests-32x32-and-16x16)\r\n\r\nPOINTERS:\r\n\r\nBy cursorfan" +
                "\r\n    (http://opengameart.org/content/bw-ornamental-cursor-19x19)" +
                "\r\n    (http://opengameart.org/content/simple-light-graysacle-cursors-16x16)" +
                "\r\n'Iron Plague' art by Alex Grant \r\n     (http://www.alexgrant.example)" +
                "\r\n\r\nMONSTERS:\r\n\r\nREFMAP(http://www.tekepon.net/fsm)\r\n\r\nBy Morgan Reed (redpixel)" +
                "\r\n    (http://opengameart.org/content/10-basic-rpg-enemies-the-goblin-supplement)" +
                "\r\n    (http://opengameart.org/content/10-basic-rpg-enemies)\r\n\r\nEFFECTS:\r\n\r\nREFMAP (http://www.tekepon.net/fsm)\r\n" +
                "\r\nBy fxartist\r\n    (http://opengameart.org/content/earthspike-spell-animation)" +
                "\r\n    (http://opengameart.org/content/leaf-spell-animation)\r\n\r\nPow Studios (http://powstudios.com/)\r\n" +
                "\r\nICONS:\r\n\r\nBy iconcraft\r\n    (http://opengameart.org/content/oceans-icons)" +
                "\r\n\r\nSOUNDS:\r\n\r\nSamples used from Freesound\r\n\r\n    July 20, 2011" +
                "\r\n        By impactfx (http://www.freesound.org/usersViewSingle.php?id=100001)" +
                "\r\n            Metal Impact.wav (http://www.freesound.org/samplesViewSingle.php?id=97792)" +
                "\r\n        By bladefx (http://www.freesound.org/usersViewSingle.php?id=100002)" +
                "\r\n            knifesha1.wav (http://www.freesound.org/samplesViewSingle.php?id=69477)" +
                "\r\n        By bellfx (http://www.freesound.org/usersViewSingle.php?id=100003)" +
                "\r\n            Swoosh 1.wav (http://www.freesound.org/samplesViewSingle.php?id=74688)" +
                "\r\n   ---------------------------------------" +
                "\r\n    July 19, 2011\r\n        By bellfx (http://www.freesound.org/usersViewSingle.php?id=100003)" +
                "\r\n            Till With Bell.wav (http://www.freesound.org/samplesViewSingle.php?id=91924)" +
                "\r\n   ---------------------------------------\r\n    June 14, 2011\r\n        " +
                "By noisefan (http://www.freesound.org/usersViewSingle.php?id=100004)" +
                "\r\n            digital_boomerang.wav (http://www.freesound.org/samplesViewSingle.php?id=67376)" +
                "\r\n        By whooshfx (http://www.freesound.org/usersViewSingle.php?id=100005)" +
                "\r\n            whoosh04.wav (http://www.freesound.org/samplesViewSingle.php?id=25073)" +
                "\r\n        By stonefx (http://www.freesound.org/usersViewSingle.php?id=100006)" +
                "\r\n            cinderblockmove.wav (http://www.freesound.org/samplesViewSingle.php?id=95000)" +
                "\r\n   ---------------------------------------" +
                "\r\n    June 13, 2011\r\n        By blipfx (http://www.freesound.org/usersViewSingle.php?id=100007)" +
                "\r\n            Freq Blip from 24726.wav (http://www.freesound.org/samplesViewSingle.php?id=73218)" +
                "\r\n   ---------------------------------------\r\n    May 28, 2011" +
                "\r\n        By whipfx (http://www.freesound.org/usersViewSingle.php?id=100008)" +
                "\r\n            whip03.wav (http://www.freesound.org/samplesViewSingle.php?id=72191)" +
                "\r\n        By hitfx (http://www.freesound.org/usersViewSingle.php?id=100009)" +
                "\r\n            01988 hit swoosh.wav (http://www.freesound.org/samplesViewSingle.php?id=103796)" +
                "\r\n   ---------------------------------------\r\n    May 24, 2011" +
                "\r\n        By chimefx (http://www.freesound.org/usersViewSingle.php?id=100010)" +
                "\r\n            The Chime.wav (http://www.freesound.org/samplesViewSingle.php?id=22267)" +
                "\r\n        By noisefan (http://www.freesound.org/usersViewSingle.php?id=100004)" +
                "\r\n            beatout.wav (http://www.freesound.org/samplesViewSingle.php?id=62750)" +
                "\r\n        By chipfx (http://www.freesound.org/usersViewSingle.php?id=100011)" +
                "\r\n            Chip127.wav (http://www.freesound.org/samplesViewSingle.php?id=34242)" +
                "\r\n            Chip027.wav (http://www.freesound.org/samplesViewSingle.php?id=31864)" +
                "\r\n            Chip028.wav (http://www.freesound.org/samplesViewSingle.php?id=31865)" +
                "\r\n            Chip037.wav (http://www.freesound.org/samplesViewSingle.php?id=31874)" +
                "\r\n            Chip038.wav (http://www.freesound.org/samplesViewSingle.php?id=31875)" +
                "\r\n            Chip047.wav (http://www.freesound.org/samplesViewSingle.php?id=32947)" +
                "\r\n            Chip072.wav (http://www.freesound.org/samplesViewSingle.php?id=33116)" +
                "\r\n        By punchfx (http://www.freesound.org/usersViewSingle.php?id=100012)" +
                "\r\n            indiana-jones-style-punch.wav (http://www.freesound.org/samplesViewSingle.php?id=111739)" +
                "\r\n        By switchfx (http://www.freesound.org/usersViewSingle.php?id=100013)" +
                "\r\n            light switch.wav (http://www.freesound.org/samplesViewSingle.php?id=21693)" +
                "\r\n        By noizzfx (http://www.freesound.org/usersViewSingle.php?id=100014)" +
                "\r\n            noizz7.wav (http://www.freesound.org/samplesViewSingle.php?id=107871)" +
                "\r\n        By menufx (http://www.freesound.org/usersViewSingle.php?id=100015)" +
                "\r\n            sf3-sfx-menu-select.wav (http://www.freesound.org/samplesViewSingle.php?id=50561)" +
                "\r\n            sf3-sfx-menu-validate.wav (http://www.freesound.org/samplesViewSingle.php?id=50565)" +
                "\r\n            sf3-sfx-menu-back.wav (http://www.freesound.org/samplesViewSingle.php?id=50557)" +
                "\r\n        By navfx (http://www.freesound.org/usersViewSingle.php?id=100016)" +
                "\r\n            Menu Nav 3.wav (http://www.freesound.org/samplesViewSingle.php?id=29929)" +
                "\r\n        By clickfx (http://www.freesound.org/usersViewSingle.php?id=100017)" +
                "\r\n            click.wav (http://www.freesound.org/samplesViewSingle.php?id=113218)" +
                "\r\n\r\nMUSIC: \r\n\r\n'Opposition (Battle Theme)' by battlemusic licensed under a CC BY 3.0 license." +
                "\r\n    (http://soundcloud.com/battlemusic/opposition-battle-theme)\r\n\r\nBy rpgcomposer" +
                "\r\n    (http://opengameart.org/content/rpg-music)\r\n\r\nBy desertcomposer" +
                "\r\n    (http://opengameart.org/content/mektaba)\r\n\r\nBy fieldcomposer" +
                "\r\n    (http://opengameart.org/content/the-field-of-dreams)\r\n\r\nBy fxartist" +
                "\r\n    (http://opengameart.org/content/xeon-theme)\r\n\r\nBy seacomposer" +
                "\r\n    (http://opengameart.org/content/high-seas)\r\n\r\n'Maria's Theme' by Jamie Lind for Radakan" +
                "\r\n    (http://opengameart.org/content/radakan-marias-theme)\r\n\r\n'gaseous tethanus' by gascomposer" +
                "\r\n    (http://opengameart.org/content/game-game)" +
                "\r\n\r\nEND CREDITS" +
                "\r\n            ";
        }

        protected override void LoadContent()
        {
            // The font must be loaded before the first Update, because Update calls MeasureString
            // on it every frame.
            spriteFont =
                Content.Load<SpriteFont>("Fonts\\creditsFont");
            // The start offset is a tenth of the viewport on each axis, truncated to whole pixels,
            // so an 800 by 600 viewport gives (80, 60). The Y value is also the top clamp limit in
            // Update, and the X value plus 100 is the horizontal limit.
            stringPos.X = (int)(Engine.ViewportWidth * 0.1);
            stringPos.Y = (int)(Engine.ViewportHeight * 0.1);

            base.LoadContent();
        }

        /// <summary>
        /// Updates the CreditsScreen.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Exit reacts to a release of Enter, or of Start or Back on the gamepad of logical
            // player one, not to a held press.
            if (GameComponents.InputManager.KeyReleased(Keys.Enter) || GameComponents.InputManager.ButtonReleased(
        LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.Start) || GameComponents.InputManager.ButtonReleased(
        LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.Back))
            {
                // Resets to the LoadContent start offset before leaving, so the next time this
                // screen is shown the text begins at its top again.
                stringPos.X = (int)(Engine.ViewportWidth * 0.1);
                stringPos.Y = (int)(Engine.ViewportHeight * 0.1);
                // The rest of this Update, meaning the later direction checks and the clamping,
                // still runs in the same frame after the switch is requested.
                CreditsScreen.manager.ChangeScreens(GameRef.startScreen);
            }
            else if (GameComponents.InputManager.KeyDown(Keys.Up) || GameComponents.InputManager.ButtonDown(
        LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickUp) || GameComponents.InputManager.ButtonDown(
        LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadUp))
            {
                // Holding up moves the text down the screen, bringing earlier lines back into
                // view, 10 pixels per Update, so scroll speed follows the update rate. This is an
                // else-if on the exit test, so up is ignored in a frame where exit fires, while
                // the three checks below are separate ifs and still apply.
                stringPos.Y += 10;
            }
            if (GameComponents.InputManager.KeyDown(Keys.Down) || GameComponents.InputManager.ButtonDown(
        LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickDown) || GameComponents.InputManager.ButtonDown(
        LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadDown))
            {
                // Down moves the text up to reveal later lines; if up and down are both held,
                // their changes cancel for that frame.
                stringPos.Y -= 10;
            }
            if (GameComponents.InputManager.KeyDown(Keys.Left) || GameComponents.InputManager.ButtonDown(
        LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickLeft) || GameComponents.InputManager.ButtonDown(
        LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadLeft))
            {
                // Left shifts the text right, toward the right limit set by the X clamp below.
                stringPos.X += 10;
            }
            if (GameComponents.InputManager.KeyDown(Keys.Right) || GameComponents.InputManager.ButtonDown(
        LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickRight) || GameComponents.InputManager.ButtonDown(
        LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadRight))
            {
                // Right shifts the text left, so lines wider than the screen can be read to their
                // end.
                stringPos.X -= 10;
            }
            // The horizontal range runs from -500 to a tenth of the viewport width plus 100; with
            // an 800-pixel width that is -500 to 180, so the text can move at most 100 pixels
            // right of its start.
            stringPos.X = MathHelper.Clamp(stringPos.X, -500, (int)(Engine.ViewportWidth * 0.1) + 100);
            // The bottom limit lets the text rise until its last line sits 100 pixels above the
            // bottom edge: for text measured 3000 pixels tall in a 600-pixel viewport the limit is
            // -3000 + 600 - 100 = -2500. The top limit is the start offset, so the first line can
            // never be pulled lower than where it began. The text is measured again on every
            // frame.
            stringPos.Y = MathHelper.Clamp(stringPos.Y, -spriteFont.MeasureString(entireString).Y + Engine.ViewportHeight - 100 , (int)(Engine.ViewportHeight * 0.1));

            base.Update(gameTime);
        }

                public override void Draw(GameTime gameTime)
        {
            // White text is drawn at the clamped position; the call assumes the caller has already
            // begun the shared batch.
            Game1.spriteBatch.DrawString(spriteFont, entireString, stringPos, Color.White);

            base.Draw(gameTime);
        }
    }
}
