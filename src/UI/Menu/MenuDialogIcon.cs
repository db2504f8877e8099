/*
 * Draws a dialog's icon from a texture holding four equal-height rows stacked vertically.
 * IconType's numeric value picks the row, and nothing is drawn for icoNone. The texture and the
 * row height are set at load time.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Vellalia.Core.Interfaces;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.Widgets;

namespace Vellalia.UI.Menu
{
    class MenuDialogIcon : Widget2
    {
        public MenuDialogIconType IconType = MenuDialogIconType.icoQuery;
        Texture2D texture;
        int itemheight;


        public MenuDialogIcon(IWidgetManager manager, IWidget parent) :
            base(manager, parent)
        {
            
        }

        public override void UnLoadContent()
        {
            texture = null;
            base.UnLoadContent();
        }

        protected override void DoLoadContent(ContentManager defaultContent)
        {
            texture = defaultContent.Load<Texture2D>("Menu/dlgIcons");
            itemheight = texture.Height/4;
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            if (IconType == MenuDialogIconType.icoNone)
            {
                return;
            }
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                // The row's y is the enum value times the row height. With a 256-pixel-tall
                // texture each row is 64 tall, so a value of 2 reads from y 128.
                spriteBatch.Draw(texture, Position, new Rectangle(0, ((int)IconType)*itemheight, texture.Width, itemheight), color);
            }
            finally
            {
                spriteBatch.End();
            }
        }


    }
}
