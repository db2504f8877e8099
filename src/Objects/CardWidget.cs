/*
 * Draws one small card at its Position, showing its face when Front is set and the back frame
 * otherwise; nothing is drawn until Card is assigned.
 */
using Vellalia.Core.Interfaces;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.Widgets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Vellalia.Objects
{
    public class CardWidget : Widget2
    {
        private CardGame cardGame;
        private Texture2D texture;

        public Card Card { get; set; }
        public bool Front { get; set; }

        public CardWidget(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {
            // The parent must be the CardGame, since the small card texture is taken from it in
            // DoLoadContent.
            cardGame = (CardGame)parent;
        }

        protected override void DoLoadContent(ContentManager content)
        {
            texture = cardGame.textureCardTiny;
            // The small texture holds six frames in a row, so each frame is one sixth of its
            // width.
            Width = texture.Width / 6;
            Height = texture.Height;
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            if (Card != null)
            {
                spriteBatch.Begin();
                try
                {
                    if (Front)
                    {
                        spriteBatch.Draw(texture, Position, CardSrcRect((CardFrame)Card.Type), color);
                    }
                    else
                    {
                        spriteBatch.Draw(texture, Position, CardSrcRect(CardFrame.DeckRot), color);
                    }                    
                }
                finally
                {
                    spriteBatch.End();
                }
            }
        }

        protected Rectangle CardSrcRect(CardFrame frame)
        {
            // Frame index times frame width selects the column; Card.Type is cast to CardFrame for
            // the face.
            int x = (int)frame * Width;
            int y = 0;
            return new Rectangle(x, y, Width, Height);
        }
    }
}
