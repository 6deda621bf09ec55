using System;
using Microsoft.Xna.Framework;

namespace test.SpriteClasses
{
    /// <summary>
    /// A row of equal frames in a sprite sheet, starting at (xOffset, yOffset) and running to the
    /// right. Update steps through them at a fixed rate and starts over after the last one.
    /// </summary>
    public class Animation
    {
        private const int FRAMES_PER_SECOND = 8;

        private int frameCount, frameWidth, frameHeight;
        private int xOffset, yOffset;
        private int currentFrame;
        private TimeSpan frameLength;
        private TimeSpan frameTimer;

        public Animation(int frameCount, int frameWidth, int frameHeight, int xOffset, int yOffset)
        {
            this.frameCount = frameCount;
            this.frameWidth = frameWidth;
            this.frameHeight = frameHeight;
            this.xOffset = xOffset;
            this.yOffset = yOffset;
            frameLength = TimeSpan.FromSeconds(1.0 / FRAMES_PER_SECOND);
            frameTimer = TimeSpan.Zero;
            currentFrame = 0;
        }

        public int FrameCount
        {
            get { return frameCount; }
        }

        public int FrameWidth
        {
            get { return frameWidth; }
        }

        public int FrameHeight
        {
            get { return frameHeight; }
        }

        public int CurrentFrame
        {
            get { return currentFrame; }
            set { currentFrame = value; }
        }

        /// <summary>
        /// Where the current frame lies in the sheet.
        /// </summary>
        public Rectangle CurrentFrameRect
        {
            get { return new Rectangle(xOffset + currentFrame * frameWidth, yOffset, frameWidth, frameHeight); }
        }

        public void Update(GameTime gameTime)
        {
            frameTimer += gameTime.ElapsedGameTime;
            if (frameTimer >= frameLength)
            {
                frameTimer = TimeSpan.Zero;
                currentFrame = (currentFrame + 1) % frameCount;
            }
        }
    }
}
