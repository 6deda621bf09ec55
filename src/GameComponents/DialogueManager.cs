using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using test.GameScreens;
using test.SpriteClasses;
using test.TileEngine;

namespace test.GameComponents
{
    /// <summary>
    /// Shows NPC and event dialogue in a box along the bottom of the screen. Each text is
    /// word-wrapped to the box and cut into pages; DialogueList holds the pages still to read,
    /// the first being the one shown.
    /// </summary>
    public class DialogueManager
    {
        // Space between the box edge and the text
        private const int PADDING = 20;
        // Width of the portrait frame left around the dark window
        private const int BORDER = 6;

        private Game game;
        private SpriteFont spriteFont;
        private Texture2D borderTexture;
        private Texture2D windowTexture;
        private Rectangle dialogueWindow;
        private int linesPerPage;
        private List<string> dialogueList;
        private AnimatedSprite speaker;

        public DialogueManager(Game game)
        {
            this.game = game;
            dialogueList = new List<string>();
        }

        /// <summary>
        /// A box is showing; the player can't move until it closes.
        /// </summary>
        public bool DrawDialogue
        {
            get { return dialogueList.Count != 0; }
        }

        /// <summary>
        /// The pages still to read; empty once the last one is closed.
        /// </summary>
        public List<string> DialogueList
        {
            get { return dialogueList; }
        }

        public void LoadContent()
        {
            spriteFont = game.Content.Load<SpriteFont>(@"Fonts\dialogueFont");
            borderTexture = game.Content.Load<Texture2D>(@"Backgrounds\portrait");
            windowTexture = new Texture2D(game.GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
            windowTexture.SetData(new[] { new Color(0, 0, 0, 125) });

            // A quarter of the screen high, 90% wide, a little above the bottom edge.
            dialogueWindow = new Rectangle(Engine.ViewportWidth / 20, 0, Engine.ViewportWidth * 9 / 10, Engine.ViewportHeight / 4);
            dialogueWindow.Y = Engine.ViewportHeight - dialogueWindow.Height - Engine.ViewportHeight / 20;
            linesPerPage = Math.Max(1, (dialogueWindow.Height - 2 * PADDING) / spriteFont.LineSpacing);
        }

        /// <summary>
        /// Paging is driven by the talk presses that reach ShowNPCDialogue and ShowEventDialogue,
        /// so nothing moves on by itself.
        /// </summary>
        public void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// Called on each talk press beside an NPC without an event. The first press opens the
        /// NPC's Dialogue, later ones page on and close it; once closed the NPC (stopped by the
        /// caller, which also turned it toward the player) may walk again.
        /// </summary>
        public void ShowNPCDialogue(AnimatedSprite sprite)
        {
            if (dialogueList.Count == 0)
            {
                speaker = sprite;
                AddPages(sprite.Dialogue);
            }
            else
                dialogueList.RemoveAt(0);

            if (dialogueList.Count == 0)
                speaker.AllowRandomWalk = true;
        }

        /// <summary>
        /// Called every frame while an event's dialogue command runs. With helper 0 (its first
        /// frame) the pages are taken from the command: only field 1 for item messages, every
        /// field after the command name otherwise, each starting a new page. Later frames page on
        /// with the talk key, the same one GamePlayScreen reads to talk.
        /// </summary>
        public void ShowEventDialogue(string[] command, int helper, bool itemDialogue)
        {
            if (helper == 0)
            {
                dialogueList.Clear();
                if (itemDialogue)
                    AddPages(command[1]);
                else
                    for (int i = 1; i < command.Length; i++)
                        AddPages(command[i]);
            }
            else if (InputManager.KeyReleased(Keys.B) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.A))
            {
                dialogueList.RemoveAt(0);
            }
        }

        /// <summary>
        /// Wraps the text at spaces to the box's width and adds it as pages of linesPerPage lines.
        /// The stored hero name "Alan" shows as the name the player chose.
        /// </summary>
        private void AddPages(string text)
        {
            float width = dialogueWindow.Width - 2 * PADDING;
            List<string> lines = new List<string>();
            string line = "";

            foreach (string word in text.Replace("Alan", GamePlayScreen.HERO_NAME).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string longer = line == "" ? word : line + " " + word;
                if (line != "" && spriteFont.MeasureString(longer).X > width)
                {
                    lines.Add(line);
                    line = word;
                }
                else
                    line = longer;
            }
            if (line != "")
                lines.Add(line);

            for (int i = 0; i < lines.Count; i += linesPerPage)
                dialogueList.Add(String.Join("\n", lines.GetRange(i, Math.Min(linesPerPage, lines.Count - i))));
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (dialogueList.Count != 0)
            {
                spriteBatch.Draw(borderTexture, dialogueWindow, Color.White);
                Rectangle inner = dialogueWindow;
                inner.Inflate(-BORDER, -BORDER);
                spriteBatch.Draw(windowTexture, inner, Color.White);
                spriteBatch.DrawString(spriteFont, dialogueList[0],
                    new Vector2(dialogueWindow.X + PADDING, dialogueWindow.Y + PADDING), Color.White);
            }
        }
    }
}
