/*
 * Shows a touch button from a vertical strip of frames, with an optional centred caption.
 * DoLoadContent sizes the button from the texture and cuts the frame rectangles. DoHandleInput
 * tracks the pressed frame from raw touches and fires OnClick on a tap inside the scaled bounds.
 * With AllowDown set, each click also toggles Down, which keeps the pressed frame showing.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.Widgets;
using Vellalia.Core.Interfaces;

namespace Vellalia.UI.Menu
{
    public class MenuButton: Widget2
    {
        private bool isPressed;
        private bool isKeyDown ;

        private Texture2D texture;
        private SpriteFont font;

        private bool enabled = true;
        private Rectangle[] srcRects = new Rectangle[2];
        private string textureName;
        public int TextureVOffset;
        public string Caption = "";
        public int TextureCount = 2;

        /// <summary>
        /// Screen area scaled by Scale, used for hit testing.
        /// </summary>
        public Rectangle Bounds
        {
            get { return new Rectangle((int)this.Position.X, (int)this.Position.Y, (int)(this.Width * this.Scale), (int)(this.Height * this.Scale)); }
        }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    if (!enabled)
                    {
                        // Disabling clears the pressed look at once.
                        isPressed = false;
                    }
                }
            }
        }

        public bool AllowDown { get; set; }
        public bool Down { get; set; }

        public MenuButton(IWidgetManager manager, IWidget parent, string textureName)
            : base(manager, parent)
        {
            this.textureName = textureName;
        }

        public event EventHandler OnClick;

        protected void DoClick()
        {
            if (AllowDown) Down = !Down;
            if (OnClick != null) OnClick(this, EventArgs.Empty);
        }

        protected bool IntersectWith(Vector2 position)
        {
            // Tests a 2x2 box around the touch point against the button bounds.
            Rectangle pointBounds = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);            
            return Bounds.Intersects(pointBounds);
        }

        /// <summary>
        /// Builds two frames stacked downward from row TextureVOffset. With offset 1 and Height 40,
        /// they start at y=40 and y=80.
        /// </summary>
        protected void InitRects()
        {
            int y = TextureVOffset * Height;
            for ( int i = srcRects.GetLowerBound(0); i <= srcRects.GetUpperBound(0); i++)
            {
                srcRects[i] = new Rectangle(0 , y, Width, Height);
                y += Height;
            }            
        }

        /// <summary>
        /// Frame 1 shows while pressed or while toggled down; a disabled button always shows frame
        /// 0.
        /// </summary>
        protected Rectangle SrcRect
        {
            get
            {
                if ( enabled )
                {
                    if (isPressed)
                        return srcRects[1];
                    else 
                        if ( AllowDown && Down )
                            return srcRects[1];
                        else
                            return srcRects[0];
                } else
                  return srcRects[0];
            }
        }

        protected override void DoLoadContent(ContentManager content)
        {
            this.texture = content.Load<Texture2D>(textureName);
            if (Caption != "")
                this.font = content.Load<SpriteFont>("Menu/fontMenu");
            this.Width = texture.Width;
            // Frame height is the texture height divided by TextureCount. A 240 px texture with
            // count 6 gives 40 px frames.
            this.Height = texture.Height / TextureCount;
            InitRects();
        }

        public override void UnLoadContent()
        {
            this.texture = null;
            this.font = null;
            base.UnLoadContent();
        }

        protected override void  DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            if (Enabled)
            {
                if (this.texture != null)
                {
                    bool isTap = false;
                    Vector2 position = new Vector2();

                    // Only the first pressed or released touch counts, because each branch breaks
                    // out of the loop.
                    foreach (TouchLocation touchLocation in touchState)
                    {
                        if (touchLocation.State == TouchLocationState.Pressed)                        
                        {                            
                            if (IntersectWith(touchLocation.Position.Transform()))
                            {
                                isPressed = true;                                
                                break;
                            }
                            else
                            {
                                isPressed = false;                                
                                break;
                            }
                        }
                        else if (touchLocation.State == TouchLocationState.Released)
                        {                            
                            isPressed = false;
                            break;
                        }
                    }

                    if (gestures.Count > 0)
                    {
                        GestureSample gs = gestures[0];
                        if (gs.GestureType == GestureType.Tap)
                        {
                            isTap = true;
                            position = gestures[0].Position.Transform();
                        }
                    }

                    // isKeyDown blocks repeat clicks while taps keep arriving on consecutive
                    // updates. It resets on the first update without a tap.
                    if (isTap)
                    {
                        if (!isKeyDown)
                        {
                            if (this.IntersectWith(position))
                            {                            
                                  this.DoClick();
                                  isPressed = false;
                                  isKeyDown = true;                            
                            }
                        }
                    }
                    else
                        isKeyDown = false;
                }   
            }
            
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {            
            if (font != null) font.Spacing = 2;
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {                
                // Disabled buttons are drawn at half colour intensity.
                spriteBatch.Draw(texture, Position, SrcRect, !Enabled ? color * 0.5f : color, 0, Vector2.Zero,
                    Scale, SpriteEffects.None, 0);
                if (Caption != "")
                    DrawCaption(spriteBatch, color);
            }
            finally
            {
                spriteBatch.End();
            }
        }

        protected void DrawCaption(SpriteBatch batch, Color color)
        {            
            float alpha = 1.0f;
            if (!Enabled)
                alpha = 0.5f;
            // Text alpha follows the draw colour's alpha and is halved when disabled. Alpha 255 on
            // a disabled button gives 0.5.
            float factor = color.A / 255.0f * alpha;

            // Centred one pixel right of the button's middle and 11 scaled pixels below its top.
            Vector2 textPosition = new Vector2(this.Position.X + this.Width * this.Scale / 2 + 1,
                                       this.Position.Y + 11 * this.Scale);
            DrawText(batch, Caption, textPosition, Color.White * factor);
        }

        protected void DrawText(SpriteBatch batch, string text, Vector2 position, Color color)
        {
            Core.UI2.TextHelper.DrawTextEx(batch, font, text, position, Core.UI2.TextAlignment.taCenter, this.Scale, color);
        }

    }
}
