/*
 * Draws a combatant as one whole texture and places its damage number just above it when it is
 * hit.
 */
namespace test.SpriteClasses
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using GameComponents;

    public class StillSprite : Sprite
    {
        /// <summary>
        /// Constructor for the StillSprite.
        /// </summary>
        public StillSprite(Game game, Texture2D texture, String monsterName) : base(game, texture)
        {
            SpriteName = monsterName;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // The texture is drawn first so that the damage number from base.Draw appears on top.
            Game1.spriteBatch.Draw(
                texture, Position, Tint);

            base.Draw(gameTime);
        }

        public override void TriggerHit(Sprite hitter)
        {
            // DamagePosition is set before the base handling so DrawDamage places the number over
            // the texture's horizontal middle, 24 pixels above its top.
            DamagePosition = new Vector2(
                Position.X + (texture.Width / 2), Position.Y - 24);
            base.TriggerHit(hitter);
        }
    }
}
