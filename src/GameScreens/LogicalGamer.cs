using Microsoft.Xna.Framework;

namespace test.GameScreens
{
    /// <summary>
    /// Maps logical gamers to the controller indices they are playing on.
    /// </summary>
    public static class LogicalGamer
    {
        /// <summary>
        /// The default is a one-to-one mapping of logical gamer to controller index; SetPlayerIndex
        /// changes the mapping for every later lookup.
        /// </summary>
        private static readonly PlayerIndex[] playerIndices = new PlayerIndex[]
        {
            PlayerIndex.One,
            PlayerIndex.Two,
            PlayerIndex.Three,
            PlayerIndex.Four
        };

        /// <summary>
        /// Gets the controller index for a logical gamer.
        /// </summary>
        public static PlayerIndex GetPlayerIndex(LogicalGamerIndex index)
        {
            // The enum value is used as the array index, so only values 0 to 3 are valid.
            return playerIndices[(int)index];
        }

        /// <summary>
        /// Sets the controller index for a logical gamer.
        /// </summary>
        public static void SetPlayerIndex(LogicalGamerIndex gamerIndex, PlayerIndex playerIndex)
        {
            playerIndices[(int)gamerIndex] = playerIndex;
        }
    }
}
