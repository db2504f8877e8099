/*
 * A two-state toggle widget drawn from one texture. SourceRect picks the checked or unchecked
 * region, Bounds scales that region for hit tests, and DrawCaption overlays the caption for the
 * current state. DoLoadContent must run before drawing, because texture and font stay null until
 * then; DoHandleInput skips all input while texture is null. Taps and horizontal drags both go
 * through DoClick, which flips Checked, plays a sound and then raises OnClick, so listeners always
 * see the new state.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Vellalia.Core;
using Vellalia.Core.Interfaces;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.UI2;
using Vellalia.Core.Widgets;
using Microsoft.Xna.Framework.Input;

namespace Vellalia.UI.Menu
{
    public class MenuCheckButton : Widget2
    {
        /// <summary>
        /// Set after a tap has toggled the button, so the same tap is not applied again. It is
        /// cleared on any frame whose first gesture is not a tap.
        /// </summary>
        private bool isKeyDown = false;
        private Texture2D texture = null;
        private SpriteFont font = null;
        public bool Checked = false;
        private bool enabled = true;

        /// <summary>
        /// Hit-test rectangle. Its width comes from SourceRect (190) rather than the full texture
        /// width, and its height from the texture; both are multiplied by Scale. For example, at
        /// (100, 40) with Scale 0.5 and a texture 54 tall, it is (100, 40, 95, 27).
        /// </summary>
        public Rectangle Bounds
        {
            get
            {
                return new Rectangle((int)this.Position.X, (int)this.Position.Y, (int)(SourceRect.Width * this.Scale), (int)(this.Height * this.Scale));
            }
        }


        private string textureName;
        /// <summary>
        /// When false, input is ignored and both the texture and the caption are drawn at half
        /// strength; Checked can still be assigned directly.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return (this.enabled);
            }
            set
            {
                if (this.enabled != value)
                {
                    this.enabled = value;
                }
            }
        }
        public string CaptionChecked = "";
        public string CaptionUnChecked = "";

        public MenuCheckButton(IWidgetManager manager, IWidget parent, String textureName)
            : base(manager, parent)
        {
            this.textureName = textureName;
        }

        /// <summary>
        /// Raised only after Checked has already been flipped, whether the change came from a tap
        /// or a drag.
        /// </summary>
        public event EventHandler OnClick;

        protected void DoClick()
        {
            manager.SoundManager.PlaySoundNew("click");
            Checked = !Checked;
            if (OnClick != null)
            {
                OnClick(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Turns the point into a 2x2 rectangle around it so that Rectangle.Intersects can test it
        /// against Bounds.
        /// </summary>
        protected bool IntersectWith(Vector2 position)
        {
            Rectangle posRect = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);
            return this.Bounds.Intersects(posRect);
        }

        /// <summary>
        /// Width and Height come from the whole texture, while drawing and Bounds use only the
        /// SourceRect region. The caption font is always the shared menu font.
        /// </summary>
        protected override void DoLoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>(textureName);
            font = content.Load<SpriteFont>("Menu/fontMenu");
            this.Width = texture.Width;
            this.Height = texture.Height;
        }

        public override void UnLoadContent()
        {
            texture = null;
            font = null;
            base.UnLoadContent();
        }

        protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            if ((Enabled) && (texture != null))
            {
                bool hits = false;
                Vector2 ptpos = Vector2.Zero;
                // Only the first gesture of the frame is examined; any later gestures in the list
                // are ignored.
                if (gestures.Count > 0)
                {
                    GestureSample gs = gestures[0];
                    if (gs.GestureType == GestureType.Tap)
                    {
                        hits = true;
                        ptpos = gestures[0].Position.Transform();
                    }
                }
                // A tap toggles the button only if the latch is clear and the point lies inside
                // Bounds. The latch then stays set until a frame arrives without a tap.
                if (hits)
                {
                    if (!isKeyDown)
                    {
                        if (IntersectWith(ptpos))
                        {
                            DoClick();
                            isKeyDown = true;
                        }
                    }
                }
                else
                {
                    isKeyDown = false;
                }
                // Drags act as a slide. Dragging left over the button turns it off and dragging
                // right turns it on, but each only when the state differs, so successive drag
                // frames cannot flip it back and forth. A zero horizontal delta does nothing. The
                // hit test uses the first touch location, not the gesture position.
                if (gestures.Count > 0)
                {
                    GestureSample gs = gestures[0];
                    if (gs.GestureType == GestureType.FreeDrag)
                    {
                        if (touchState.Count > 0)
                        {
                            ptpos = touchState[0].Position.Transform();
                            if (IntersectWith(ptpos))
                            {
                                if (gestures[0].Delta.X < 0)
                                {
                                    if (Checked == true)
                                    {
                                        DoClick();
                                    }
                                }
                                if (gestures[0].Delta.X > 0)
                                {
                                    if (Checked == false)
                                    {
                                        DoClick();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For a disabled button, the tint is multiplied by 0.5, which scales all four channels,
        /// including alpha.
        /// </summary>
        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            font.Spacing = 2;
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                spriteBatch.Draw(texture, Position, SourceRect, (Enabled ? color : color * 0.5f), 0, Vector2.Zero, Scale, SpriteEffects.None, 0);
                DrawCaption(spriteBatch, color);
            }
            finally
            {
                spriteBatch.End();
            }
        }

        /// <summary>
        /// The caption is placed at x offset 58 when checked or 136 when unchecked, and 10 down;
        /// all offsets are multiplied by Scale. The text is white, faded by the tint's alpha and
        /// halved when disabled. For example, tint alpha 204 on a disabled button gives 0.8 * 0.5 =
        /// 0.4.
        /// </summary>
        protected void DrawCaption(SpriteBatch batch, Color color)
        {
            Vector2 textPosition;
            if (Checked)
            {
                textPosition = new Vector2(Position.X + (58 * Scale), Position.Y + (10 * Scale));
            }
            else
            {
                textPosition = new Vector2(Position.X + (136 * Scale), Position.Y + (10 * Scale));
            }
            float alpha = 1f;
            if (!Enabled)
            {
                alpha = 0.5f;
            }
            float fade = (float)color.A / 255;
            if (Checked)
            {
                DrawText(batch, CaptionChecked, textPosition, Color.White * (fade * alpha));
            }
            else
            {
                DrawText(batch, CaptionUnChecked, textPosition, Color.White * (fade * alpha));
            }
        }

        protected void DrawText(SpriteBatch batch, string text, Vector2 position, Color color)
        {
            TextHelper.DrawTextEx(batch, font, text, position, TextAlignment.taCenter, Scale, color);
        }

        /// <summary>
        /// Checked selects the 190x54 region starting at x 190, unchecked the one starting at x 0.
        /// Bounds takes its width from here, so changing this also changes the hit area.
        /// </summary>
        protected Rectangle SourceRect
        {
            get
            {
                return new Rectangle(Checked ? (17 + 173) : 0, 0, 173 + 17, 54);
            }
        }

    }
}
