/*
 * A settings dialog with two on/off check buttons tied to the sound manager's sound and music
 * flags. DoUpdate copies both flags into the buttons every frame, so the buttons mirror the
 * manager even when it is changed elsewhere. DoButtonClick writes a button's new state back when
 * the user toggles it. The background is a localized texture, and the dialog shows no icon or
 * caption.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Vellalia.Core;
using Vellalia.Core.Interfaces;
using Vellalia.Core.Localization;
using Vellalia.Core.UI2;

namespace Vellalia.UI.Menu
{
    class MenuDialogSettings : MenuDialog
    {
        MenuCheckButton btnSound;
        MenuCheckButton btnMusic;

        public MenuDialogSettings(IWidgetManager manager, IWidget parent)
            : base ( manager, parent )
        {
            dlgIcon.IconType = MenuDialogIconType.icoNone;
            textureName = MultiLanguageSupport.FormatLocalizedTexture("Menu", "dlgbox_settings");
            Caption = "";

            btnSound = CreateCheckButton(new Vector2(301, 107));
            btnMusic = CreateCheckButton(new Vector2(301, 198));

            btnSound.OnClick += DoButtonClick;
            btnMusic.OnClick += DoButtonClick;
               
        }

        protected SimpleText CreateLabel(Vector2 topLeft, string caption)
        {
            return new SimpleText(manager, this)
            {
                FontName = "Menu/fontMenu",
                Spacing = 1,
                Text = caption,
                TextColor = Color.White,
                TopLeft = topLeft
            };
        }

        /// <summary>
        /// Both buttons use the same texture and the same localized on/off captions.
        /// </summary>
        protected MenuCheckButton CreateCheckButton(Vector2 topLeft)
        {
            return new MenuCheckButton(manager, this, "Menu/chkBtnMenu")
            {
                CaptionChecked = MultiLanguageSupport.GetLocalizedString("menu_on"),
                CaptionUnChecked = MultiLanguageSupport.GetLocalizedString("menu_off"),
                TopLeft = topLeft
            };
        }

        protected override void DoUpdate(GameTime gameTime)
        {
            // Checked is overwritten every frame. A user's toggle survives only because
            // DoButtonClick has already stored it in the manager.
            btnMusic.Checked = manager.SoundManager.MusicOn;
            btnSound.Checked = manager.SoundManager.SoundOn;
            base.DoUpdate(gameTime);
        }

        /// <summary>
        /// MenuCheckButton flips Checked before OnClick fires, so the value written here is already
        /// the new state.
        /// </summary>
        protected void DoButtonClick(object sender, EventArgs e)
        {
            if (sender == btnMusic)
            {
                manager.SoundManager.MusicOn = ((MenuCheckButton)sender).Checked;
            }
            if (sender == btnSound)
            {
                manager.SoundManager.SoundOn = ((MenuCheckButton)sender).Checked;
            }
        }



    }
}
