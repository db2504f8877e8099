/*
 * Shows a dialog that offers to unlock one product for a coin price. Show stores the product ID,
 * price and display name and then starts the show transition. DoBeforeShow copies the name and the
 * formatted price into the two labels. Pressing the unlock button closes the dialog and raises
 * OnExecuteUnlock with the stored ID and price. OnClose is raised only after the out transition
 * has finished.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Vellalia.Core.Interfaces;
using Vellalia.Core.Localization;
using Vellalia.Core.Sound;
using Vellalia.Core.UI;
using Vellalia.Core.UI2;
using Vellalia.Core.Widgets;
using TextAlignment = Vellalia.Core.UI2.TextAlignment;

namespace Vellalia.UI.Menu
{
    internal class MenuDialogUnlock : MenuDialog
    {
        private MenuButton btnUnlock;
        private SimpleText lblItem;
        private SimpleText lblCoins;
        private string productID;
        private string displayName;
        private int price;

        public event EventHandler<MenuDialogUnlockEventArgs> OnExecuteUnlock;
        public event EventHandler OnClose;

        public MenuDialogUnlock(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {
            ContentName = "menu_unlock";
            this.textureName = MultiLanguageSupport.FormatLocalizedTexture("Menu", "dlgbox_unlock");
            Caption = "";

            // No icon is drawn in this dialog.
            dlgIcon.IconType = MenuDialogIconType.icoNone;

            btnUnlock = new MenuButton(manager, this, MultiLanguageSupport.FormatLocalizedTexture("Menu", "btnUnlock"));
            btnUnlock.TopLeft = new Vector2(322, 164);
            btnUnlock.TextureCount = 2;
            btnUnlock.OnClick += new EventHandler(btnUnlock_OnClick);

			lblItem = new SimpleText(manager, this);
			lblItem.TopLeft = new Vector2(280, 93);
			lblItem.FontName = "Menu/fontMenu";
			lblItem.Alignment = TextAlignment.taCenter;
			lblItem.TextColor = Color.Yellow;
			lblItem.Spacing = 2;
			lblItem.Text = "10 Gewinnlinien";

			lblCoins = new SimpleText(manager, this);
			lblCoins.TopLeft = new Vector2(282, 178);
			lblCoins.FontName = "Menu/fontMenu";
			lblCoins.TextColor = Color.White;
			lblCoins.Spacing = 1;
			lblCoins.Alignment = TextAlignment.taRight;
			lblCoins.Text = "100.000";
        }

        /// <summary>
        /// Close runs before OnExecuteUnlock is raised, so handlers see a dialog that is already
        /// closing. The product ID and price come from the fields set by the most recent Show call.
        /// </summary>
        void btnUnlock_OnClick(object sender, EventArgs e)
        {
            Close();

            if (OnExecuteUnlock != null)
                OnExecuteUnlock(this, new MenuDialogUnlockEventArgs(productID, price));
        }

        /// <summary>
        /// DoBeforeShow reads these three fields into the labels, so they are stored before the
        /// show is started.
        /// </summary>
        public void Show(string productID, int price, string displayName, Vector2 centerAt)
        {
            this.productID = productID;
            this.price = price;
            this.displayName = displayName;
            BeginShowEx(centerAt);
        }

        protected override bool DoBeforeShow()
        {
            lblItem.Text = displayName;
            // "N0" is the standard .NET format for a digit-grouped whole number with no decimals,
            // so a price of 100000 is shown with group separators.
            lblCoins.Text = MultiLanguageSupport.FormatNumber(price, lblCoins.Font, "N0");
            return base.DoBeforeShow();
        }

        protected internal override void DoAfterOutTransition()
        {
            // This event is tied to the end of the out transition rather than to Close, so
            // listeners run once the dialog has finished hiding.
            if (OnClose != null)
                OnClose(this, EventArgs.Empty);

            base.DoAfterOutTransition();
        }      
    }
}
