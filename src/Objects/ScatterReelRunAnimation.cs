/*
 * A widget that shows a texture with a pulsing additive glow while enabled. Turning Enabled on
 * starts a 100 ms timer and a 100 ms fade-in. Update restarts the timer in the opposite direction
 * each time it ends. Draw layers a second, additive copy whose color is scaled by the timer
 * position. Turning Enabled off hides the widget and stops both the drawing and the timer updates.
 */
using System;
using Microsoft.Xna.Framework;
using Vellalia.Core.Animation;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Vellalia.Core.SpriteBatchExt;

namespace Vellalia.Objects
{
    public class ScatterReelRunAnimation : Core.Widgets.Widget
    {
        
        private Texture2D texture;
        private TimeBasedAnimation animation = new TimeBasedAnimation();

        public ScatterReelRunAnimation(Core.Interfaces.IWidgetManager manager, Core.Interfaces.IWidget parent)
            : base(manager, parent)
        {

        }
        private bool enabled;
        private TimeSpan interval = TimeSpan.FromMilliseconds(100);
        private Vector2 position = Vector2.Zero;
        public override Microsoft.Xna.Framework.Vector2 Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
            }
        }

        public bool Enabled
        {
            get
            {
                return this.enabled;
            }
            set
            {
                // Only changes act, so setting the same value twice does not restart the pulse or
                // the fade.
                if (this.enabled != value)
                { 
                    this.enabled = value;
                    if (this.enabled)
                    {
                        this.animation.Start(this.interval, 1);
                        this.FadeInTransition(TimeSpan.FromMilliseconds(100));
                    }
                    else
                        this.Visible = false;
                }
            }
        }

        public override void LoadContent(ContentManager content)
        {
            this.texture = content.Load<Texture2D>("Moon/Textures/scatterreelrun");
        }

        public override void UnLoadContent()
        {
            this.texture = null;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (this.enabled)
            {
                // Two batches are needed because the plain copy and the glow use different blend
                // states; each End sits in finally so the batch is closed even if Draw throws.
                SpriteBatchExtension.Begin(spriteBatch);
                try
                {
                    spriteBatch.Draw(this.texture, this.Position, this.FadeColor);
                }
                finally
                {
                    spriteBatch.End();
                }

                SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, BlendState.Additive);
                try
                {
                    // Glow strength follows the timer position, so the glow adds nothing at 0 and
                    // a full copy at 1.
                    spriteBatch.Draw(this.texture, this.Position, this.FadeColor * this.animation.Position);
                }
                finally
                {
                    spriteBatch.End();
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (enabled)
            {
                if (this.animation.Enabled)
                {
                    this.animation.Update(gameTime);
                    // Restarting on the frame the timer ends keeps it enabled, so the pulse never
                    // stops while the widget is enabled.
                    if(!this.animation.Enabled)
                        this.animation.Start(this.interval, this.animation.Direction * -1);
                }
            }
            base.Update(gameTime);
        }
    }
}
