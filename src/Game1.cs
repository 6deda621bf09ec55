using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using test.GameComponents;
using test.GameInformation;
using test.GameScreens;

namespace test
{
    /// <summary>
    /// The game: owns the screens, the shared SpriteBatch, the audio and the game information.
    /// Every screen is a component from the start (so each has loaded its content before it is
    /// first shown), and the ScreenManager decides which single one updates and draws.
    /// </summary>
    public class Game1 : Game
    {
        GraphicsDeviceManager graphics;
        ScreenManager screenManager;

        /// <summary>
        /// Screens draw between the Begin and End that Game1.Draw calls on this batch.
        /// </summary>
        public static SpriteBatch spriteBatch;
        public static AudioManager audioManager;
        public static Texture2D pointerTexture;

        public GameInfo gameInfo;

        public StartScreen startScreen;
        public CreditsScreen creditsScreen;
        public NameHeroScreen nameHeroScreen;
        public SaveLoadScreen saveLoadScreen;
        public GamePlayScreen gamePlayScreen;
        public GameMenuScreen itemScreen;
        public BattleScreen battleScreen;
        public ShopMenuScreen shopScreen;
        public EndOfGameScreen endOfGameScreen;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";

            audioManager = new AudioManager(this);
            gameInfo = new GameInfo();
            Components.Add(new VirtualController(this));

            screenManager = new ScreenManager();
            startScreen = new StartScreen(this, screenManager);
            creditsScreen = new CreditsScreen(this, screenManager);
            nameHeroScreen = new NameHeroScreen(this, screenManager);
            saveLoadScreen = new SaveLoadScreen(this, screenManager);
            gamePlayScreen = new GamePlayScreen(this, screenManager);
            itemScreen = new GameMenuScreen(this, screenManager);
            battleScreen = new BattleScreen(this, screenManager);
            shopScreen = new ShopMenuScreen(this, screenManager);
            endOfGameScreen = new EndOfGameScreen(this, screenManager);

            // Components load in this order: the menu, battle and shop screens read the items and
            // data that the gameplay screen loads.
            Components.Add(startScreen);
            Components.Add(creditsScreen);
            Components.Add(nameHeroScreen);
            Components.Add(saveLoadScreen);
            Components.Add(gamePlayScreen);
            Components.Add(itemScreen);
            Components.Add(battleScreen);
            Components.Add(shopScreen);
            Components.Add(endOfGameScreen);

            screenManager.ChangeScreens(startScreen);
        }

        /// <summary>
        /// The components' LoadContent runs inside base.Initialize, before Game1.LoadContent, so
        /// what the screens use while loading is made here first.
        /// </summary>
        protected override void Initialize()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            Services.AddService(typeof(SpriteBatch), spriteBatch);
            pointerTexture = Content.Load<Texture2D>(@"Sprites/UI/pointer");
            audioManager.LoadContent();

            base.Initialize();
        }

        protected override void Update(GameTime gameTime)
        {
            InputManager.Update();
            screenManager.Update();
            gameInfo.Update(gameTime);

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin();
            base.Draw(gameTime);
            spriteBatch.End();
        }
    }
}
