/*
 * Shows a win panel with a counting amount: Start drops the panel in from above the screen, gives
 * it a short scale bounce, and counts the text from a base value to the final value. DoUpdate
 * steps _state through the drop (0), the bounce (1) and rest (2), while the SpriteFontText child
 * counts on its own; Stop hides everything and Abort only ends the count.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Vellalia.Core.Widgets;
using Vellalia.Core.Interfaces;
using Vellalia.Core.Animation;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.UI2;

namespace Vellalia.Objects
{
    public class WinFieldAnimation : Widget2
    {
        private Texture2D texture;
        private SpriteFontText text;
        private bool enabled;
        TimeBasedAnimation animation = new TimeBasedAnimation();

        public WinFieldAnimation(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {
            // The text child is created with this widget as parent and is scaled together with the
            // panel in DoUpdate.
            text = new SpriteFontText(manager, this, "Moon/Textures/fontwinfield");
            text.ContentName = "winanimation";
            text.TextColor = Color.White;
            text.Spacing = -3f;
            text.Alignment = TextAlignment.taCenter;
            text.Text = "";
        }

        protected override void DoLoadContent(ContentManager defaultContent)
        {
            texture = defaultContent.Load<Texture2D>("Moon/Textures/winfield");
            Width = texture.Width;
            Height = texture.Height;
        }

        protected override void AfterLoadContent()
        {
            // TopLeft is zeroed before the text is placed, so the text's offset of half the width
            // across and 58 down is taken with the panel at the origin.
            TopLeft = Vector2.Zero;
            text.TopLeft = Position + new Vector2(Width / 2, 58);
            
            // Centres the panel horizontally at y 255: a 1280-wide screen and a 400-wide panel
            // give x 440.
            TopLeft = new Vector2(manager.ScreenRect.Width / 2 - Width / 2, 255);

            base.AfterLoadContent();
        }

        public override void UnLoadContent()
        {
            texture = null;

            base.UnLoadContent();
        }
       
        private int _state = -1;
        public void Start(int basevalue, int value, TimeSpan time)
        {
            // Parks the panel at the bottom edge at zero scale; the first update of state 0 moves
            // it to its drop position.
            TopLeft = new Vector2(TopLeft.X, manager.ScreenRect.Height);
            Scale = 0f;
            text.Scale = 0f;
            enabled = true;
            text.Text = "";
            text.Text = basevalue.ToString();
            text.AnimateValue(value, time);
            _state = 0;
            animation.Start(TimeSpan.FromMilliseconds(100), 1);
            Visible = true;
            text.Visible = true;
        }

        public void Stop()
        {
            text.AbortAnimation();
            enabled = false;
            Visible = false;
            text.Visible = false;
            _state = -1;
        }

        public void Abort()
        {
            if (enabled)
            {
                text.AbortAnimation();
            }
        }

        protected override void  DoDraw(SpriteBatch spriteBatch, Color color)
        {
            if (enabled)
            {
                spriteBatch.Begin();
                try
                {
                    spriteBatch.Draw(texture, Position, null, color, 0f, Vector2.Zero, Scale, SpriteEffects.None, 0f);
                }
                finally
                {
                    spriteBatch.End();
                }
            }
        }

        protected override void DoUpdate(GameTime gameTime)
        {
            if (enabled)
            {
                switch (_state)
                {
                    case 0:
                        {
                            animation.Update(gameTime);

                            // Moves the top from -Height (just above the screen) at position 0 to
                            // 104 at position 1; with Height 150, position 0.5 gives -150 + 254 *
                            // 0.5 = -23.
                            TopLeft = new Vector2(TopLeft.X, -Height + (Height + 104) * animation.Position);
                            Scale = 1f;
                            text.Scale = Scale;
                            if (!animation.Enabled)
                            {
                                _state = 1;
                                animation.Start(TimeSpan.FromMilliseconds(50), 1);
                            }
                        }
                        break;
                    case 1:
                        {
                            animation.Update(gameTime);

                            // The first frame jumps to about 1.1 and it settles to 1.0 over 50 ms,
                            // a small bounce on landing; state 2 has no case, so the panel then
                            // rests.
                            Scale = 1.1f - 0.1f * animation.Position;
                            text.Scale = Scale;
                            if (!animation.Enabled)
                            {
                                Scale = 1f;
                                text.Scale = 1f;
                                _state = 2;
                            }
                        }
                        break;
                    case 8:
                        {
                            // State 8 waits for the running animation to end and then restarts the
                            // 100 ms drop from state 0.
                            animation.Update(gameTime);

                            if (!animation.Enabled)
                            {
                                _state = 0;
                                animation.Start(TimeSpan.FromMilliseconds(100), 1);
                            }
                        }
                        break;
                }
            }

            base.DoUpdate(gameTime);
        }
    }
}
