#region File Description
//-----------------------------------------------------------------------------
// GameInfo.cs
// 
// Holds global, persistent game information such as number of gold pieces
// accumulated, the time played, and the party's members.
//-----------------------------------------------------------------------------
#endregion

using System.Collections.Generic;
using Microsoft.Xna.Framework;
using test.GameComponents;
using System.Diagnostics;

namespace test.GameInformation
{
    /// <summary>
    /// This class holds game information that persists while a player is playing
    /// the game (ex: gold, running time, party members, etc.).
    /// </summary>
    public class GameInfo
    {
        #region Fields
        public const int SHOPSELLVALUE = 2;
        /// <summary>
        /// Party members that fit in the active party; the switch menu pads its list up to this
        /// same count with a blank slot.
        /// </summary>
        public const int PARTY_SIZE = 3;        // The size of the party
        public const int INITIALGOLD = 2000;    // Inital gold...for use at beginning of game.
        private int gold;                       // The party's current gold.
        private double previousTotalTime;       // The total time played in all previous situations.
        private double totalTime;               // The total time the player has played the game.
        /// <summary>
        /// Static so the static RevivalFraction and other screens share them; each new GameInfo
        /// replaces all three dictionaries.
        /// </summary>
        public static Dictionary<string, Player> party; // The party.
        public static Dictionary<string, Player> reserve; // Reserve party.
        public static Dictionary<string, Player> inactive; // The inactive characters.
        /// <summary>
        /// Maps a revival item name to a fraction; names not in this table count as 0.
        /// </summary>
        private static Dictionary<string, double> revivalItems;
        public Stopwatch watch;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates a new GameInfo instance.
        /// </summary>
        public GameInfo()
        {
            gold = INITIALGOLD;
            party = new Dictionary<string, Player>();
            reserve = new Dictionary<string, Player>();
            inactive = new Dictionary<string, Player>();
            revivalItems = new Dictionary<string, double>();
            revivalItems.Add("Revive", 0.25);
            revivalItems.Add("Full Revive", 1);
            revivalItems.Add("Life Seed", .1);
            
            // Play time is measured from this stopwatch, not from frame time, so the session count
            // keeps running while menus are open.
            watch = new Stopwatch();
            watch.Start();
            previousTotalTime = 0;
            totalTime = 0;
            //the party is loaded here when the game is started
            LoadAllPlayers();
        }

        /// <summary>
        /// Creates the players used throughout the game.
        /// </summary>
        public void LoadAllPlayers()
        {
            //load the party with default players
            party.Clear();
            Player alan = new Player("Alan");
            Player jas = new Player("Jas");
            Player rondeau = new Player("Rondeau");
            Player kyri = new Player("Kyri");
            Player lin = new Player("Lin");
            party.Add("Alan", alan);
            // Only Alan starts in the active party; the other four start inactive and the reserve
            // starts empty.
            reserve.Clear();
            inactive.Clear();
            inactive.Add("Kyri", kyri);
            inactive.Add("Lin", lin);
            inactive.Add("Jas", jas);
            inactive.Add("Rondeau", rondeau);
        }

        /// <summary>
        /// Covers all three groups, so every character has skills whether or not they are in the
        /// active party.
        /// </summary>
        public void LoadAllSkills()
        {
            foreach (KeyValuePair<string, Player> pair in Party)
            {
                pair.Value.LoadSkills();
            }
            foreach (KeyValuePair<string, Player> pair in Reserve)
            {
                pair.Value.LoadSkills();
            }
            foreach (KeyValuePair<string, Player> pair in Inactive)
            {
                pair.Value.LoadSkills();
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gets or sets the total game time played by the player.
        /// </summary>
        public double GameTime
        {
            get { return totalTime; }
            set { totalTime = value; }
        }

        /// <summary>
        /// Seconds played in earlier sessions; Update adds the current stopwatch time to it.
        /// </summary>
        public double PreviousTime
        {
            get { return previousTotalTime; }
            set { previousTotalTime = value; }
        }


        /// <summary>
        /// Gets or sets the total amount of gold in the users posession.
        /// </summary>
        public int Gold
        {
            get { return gold; }
            set { gold = value; }
        }

        
        /// <summary>
        /// Increases that amount of gold the party has.
        /// </summary>
        /// <param name="amount">Amount to increase by (can be negative).</param>
        public void AddGold(int amount)
        {
            gold += amount;
        }

        /// <summary>
        /// Lowers that amount of gold the party has.
        /// </summary>
        public void RemoveGold(int amount)
        {
            // No floor here; a negative total lasts until the next Update clamps it to 0.
            gold -= amount;
        }

        public Dictionary<string, Player> Party
        {
            get { return party; }
        }

        public Dictionary<string, Player> Reserve
        {
            get { return reserve; }
        }

        public Dictionary<string, Player> Inactive
        {
            get { return inactive; }
        }
        #endregion

        /// <summary>
        /// Allows the game to run logic.
        /// </summary>
        /// <param name="gameTime">GameTime.</param>
        public void Update(GameTime gameTime)
        {
            // Gold may leave range through Gold, AddGold or RemoveGold; it is clamped once per
            // frame to 0..9999999.
            gold = (int)MathHelper.Clamp(gold, 0, 9999999);
            // Recomputed every frame from the stopwatch, so a value set through GameTime lasts
            // only until the next Update.
            totalTime = previousTotalTime + watch.Elapsed.TotalSeconds;
            // The cap is 99*3600 + 99*60 + 99 = 362439 seconds; formatGameTime turns this into
            // 100:40:39, not 99:99:99.
            if (totalTime > 99 * 3600 + 99 * 60 + 99)
                totalTime = 99 * 3600 + 99 * 60 + 99;
        }

        /// <summary>
        /// Returns the fraction for a revival item, or 0 when the name is not a revival item.
        /// </summary>
        public static double RevivalFraction(string item)
        {
            double returnVal = 0;
            if (revivalItems.ContainsKey(item))
            {
                returnVal = revivalItems[item];
            }
            return returnVal;
        }
    }

}
