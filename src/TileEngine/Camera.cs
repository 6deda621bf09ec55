using Microsoft.Xna.Framework;

namespace test.TileEngine
{
    /// <summary>
    /// Class to represent a Camera in our world
    /// </summary>
    public class Camera
    {
        private float speed = 5;
        public Vector2 Position;
        private bool isMoving;

        #region Properties

        public float Speed
        {
            get { return speed; }
            set
            {
                // Speed is always kept between 1 and 16, whatever value is assigned.
                speed = MathHelper.Clamp(value, 1, 16);
            }
        }
        public bool IsMoving
        {
            get { return isMoving; }
            set { isMoving = value; }
        }
        #endregion


        /// <summary>
        /// Constructor for the Camera.
        /// </summary>
        public Camera()
        {
            Position = Vector2.Zero;
        }

        /// <summary>
        /// Constructor for the Camera.
        /// </summary>
        public Camera(Vector2 position)
        {
            Position = position;
        }

        /// <summary>
        /// Locks the camera to the world's edges.
        /// Assumes tile-based map.
        /// </summary>
        public void LockCamera()
        {
            Position.X = MathHelper.Clamp(Position.X,
                0, TileMap.WidthInPixels - Engine.ViewportWidth );
            Position.Y = MathHelper.Clamp(Position.Y,
                0, TileMap.HeightInPixels - Engine.ViewportHeight );
        }

        /// <summary>
        /// Gets the current transformation based on our camera object.
        /// </summary>
        public Matrix TransformMatrix
        {
            // Translating by the negative position shifts the world so the camera's corner lands
            // at screen origin.
            get { return Matrix.CreateTranslation(new Vector3(-Position, 0)); }
        }
    }
}
