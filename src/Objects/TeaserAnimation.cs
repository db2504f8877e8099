/*
 * Shows the scatter_teaser texture in a two-step effect: after Start it is drawn at full color for
 * a 200 ms animation, then its color is scaled by the position of a 500 ms animation, after which
 * it disables itself. Update drives the steps through state, and the owner draws it through one of
 * the two Draw overloads with its own position and color.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;

using Vellalia.Core.Animation;
using Vellalia.Core.Interfaces;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.Widgets;
using Vellalia.Reels;

namespace Vellalia.Objects
{
    public class TeaserAnimation : Widget
    {
        public bool Enabled { get { return enabled; } }

        private Texture2D texture;
        private TimeBasedAnimation animation = new TimeBasedAnimation();
        private int state;
        private bool enabled;
       
        public TeaserAnimation(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {

        }

        public override void LoadContent(ContentManager content)
        {      
            texture = content.Load<Texture2D>("Moon/Symbols/Low/scatter_teaser");

            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            texture = null;

            base.UnLoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            if (enabled)
            {
                animation.Update(gameTime);
                // A finished step either starts the second, 500 ms step (state 0 to 1) or, after
                // state 1, turns the teaser off.
                if (!animation.Enabled)
                {
                    if (state == 0)
                    {
                        state = 1;

                        animation.Start(TimeSpan.FromMilliseconds(500), -1);
                    }
                    else
                    {
                        enabled = false;
                    }
                }

            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Draws nothing itself; the overloads below need a caller-supplied position and color.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {


            base.Draw(spriteBatch);
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, Rectangle srcRect, Color fadeColor, bool batch)
        {

            if (enabled)
            {
                // With batch false the caller must already have begun the SpriteBatch and ends it
                // itself.
                if (batch)
                {
                    spriteBatch.Begin();
                }

                try
                {
                    // Takes a band of rows from the texture: srcRect.Y 20 and Height 100 give (0,
                    // 20, ReelInfo.Width, 100), so only the rows the caller passes are drawn.
                    Rectangle r = new Rectangle(0, 0, ReelInfo.Width, ReelInfo.Height);
                    r.Y += srcRect.Y;
                    r.Height = srcRect.Height;

                    if (state == 0)
                    {
                        spriteBatch.Draw(texture, drawPosition, r, fadeColor);
                    }
                    else
                    {
                        // In state 1 the color, alpha included, is multiplied by
                        // animation.Position.
                        spriteBatch.Draw(texture, drawPosition, r, fadeColor * animation.Position);
                    }
                }
                finally
                {
                    if (batch)
                    {
                        spriteBatch.End();
                    }
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, Color fadeColor, bool batch)
        {

            if (enabled)
            {
                if (batch)
                {
                    spriteBatch.Begin();
                }

                try
                {
                    if (state == 0)
                    {
                        // A null source rectangle draws the whole texture.
                        spriteBatch.Draw(texture, drawPosition, null, fadeColor);
                    }
                    else
                    {
                        spriteBatch.Draw(texture, drawPosition, null, fadeColor * animation.Position);
                    }
                }
                finally
                {
                    if (batch)
                    {
                        spriteBatch.End();
                    }
                }
            }
        }


        public void Start()
        {
            // Direction -1 is passed for both steps; state and enabled are reset so Start can
            // restart a running teaser.
            animation.Start(TimeSpan.FromMilliseconds(200), -1);
            state = 0;
            enabled = true;
        }
    }
}
