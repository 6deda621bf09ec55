using Microsoft.Xna.Framework;

namespace test.GameComponents
{
    /// <summary>
    /// One entry of the door stack: the map a door was taken from and where the player stood
    /// there, so the way back returns to it.
    /// </summary>
    public class PortalInfo
    {
        public int mapIndex;
        public Vector2 portalVector;

        public PortalInfo(int mapIndex, Vector2 portalVector)
        {
            this.mapIndex = mapIndex;
            this.portalVector = portalVector;
        }
    }
}
