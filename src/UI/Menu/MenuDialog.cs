/*
 * A popup widget that centres itself, takes input focus and animates in. It closes on the back
 * button, on a tap on its close icon or on a tap outside it. Content is loaded up front or, when
 * ManualLoading is set, on a thread-pool thread. In that case BeginShow and BeginShowEx record the
 * pending show in callstate and showExParam, and ThreadLoad calls AfterLoaded to run it;
 * manager.InGameLoading stays true while loading. Close restores the focus saved at show time and
 * starts the out transition. With ManualLoading, DoAfterOutTransition then unloads content so the
 * next show loads it again. Subclasses set textureName, canClose and Caption, and can veto showing
 * through DoBeforeShow.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Vellalia.Core;
using Vellalia.Core.Interfaces;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.UI2;
using Vellalia.Core.Widgets;

namespace Vellalia.UI.Menu
{
    class MenuDialog : Widget2
    {
        /// <summary>
        /// -1 means no pending show; 0 runs Show and 1 runs ShowEx(showExParam) after background
        /// loading. The value is not reset after use.
        /// </summary>
        internal int callstate = -1;
        internal Vector2 showExParam = Vector2.Zero;
        /// <summary>
        /// The widget that had focus before showing; Close restores it and then clears this field.
        /// </summary>
        IWidget savedFocus;
        Texture2D textureBackground;
        Texture2D textureCloseButton;
        internal MenuDialogIcon dlgIcon;
        internal SpriteFont font;
        internal SpriteFont fontTitel;
        protected string textureName = "";
        /// <summary>
        /// When false, all close input is ignored and the close icon is not drawn. Calling Close
        /// directly still works.
        /// </summary>
        protected bool canClose = true;
        public string Caption = "";
        /// <summary>
        /// Unscaled screen rectangle fixed at show time and used for the outside-tap test; it does
        /// not follow later Scale changes.
        /// </summary>
        Rectangle bounds;

        public bool IsLoaded
        {
            get
            {
                return isLoaded;
            }
        }

        /// <summary>
        /// The dialog icon is created as a child widget of this dialog and placed at (18, 18).
        /// </summary>
        public MenuDialog(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            ContentName = "menu";
            dlgIcon = new MenuDialogIcon(manager, this);
            dlgIcon.TopLeft = new Vector2(18, 18);
        }

        /// <summary>
        /// Centres the dialog on the screen using integer arithmetic: a 400x300 dialog on an
        /// 800x480 screen gets TopLeft (200, 90). Width and Height are set from the background
        /// texture during loading, so this must run after content is loaded. Focus is saved before
        /// the dialog takes it, so Close can give it back.
        /// </summary>
        public void Show()
        {
            if (DoBeforeShow())
            {
                TopLeft = new Vector2(
                    manager.ScreenRect.Width / 2 - Width / 2,
                    manager.ScreenRect.Height / 2 - Height / 2);
                bounds = new Rectangle((int)TopLeft.X, (int)TopLeft.Y, Width, Height);
                savedFocus = manager.FocusedWidget;
                MenuDialogInTransition t = new MenuDialogInTransition();
                t.Widget = this;
                t.TransitionTime = TimeSpan.FromSeconds(1);
                ExecuteInTransition(t);
                manager.FocusWidget(this);
                manager.SoundManager.PlaySoundNew("dialogShow");
            }
        }

        /// <summary>
        /// Halves both coordinates of centerAt and then subtracts half the dialog size: centerAt
        /// (800, 480) with a 400x300 dialog gives TopLeft (200, 90). With ManualLoading set,
        /// content is loaded synchronously from the "menu" content manager before positioning.
        /// </summary>
        public void ShowEx(Vector2 centerAt)
        {
            if (DoBeforeShow())
            {
                if (ManualLoading)
                {
                    ManualLoadContent(manager.ContentByName("menu"));
                }
                TopLeft = new Vector2(
                    centerAt.X/2 - Width / 2,
                    centerAt.Y/2 - Height / 2);
                bounds = new Rectangle((int)TopLeft.X, (int)TopLeft.Y, Width, Height);
                savedFocus = manager.FocusedWidget;
                MenuDialogInTransition t = new MenuDialogInTransition();
                t.Widget = this;
                t.TransitionTime = TimeSpan.FromSeconds(1);
                ExecuteInTransition(t);
                manager.FocusWidget(this);
                manager.SoundManager.PlaySoundNew("dialogShow");
            }
        }

        /// <summary>
        /// Begin of show dialog
        /// </summary>
        public void BeginShow()
        {
            // While content still has to be loaded, showing is deferred. callstate 0 tells
            // AfterLoaded to call Show on the worker thread once ThreadLoad finishes. Otherwise
            // Show runs at once on the caller's thread.
            if (ManualLoading == true)
            {
                if (isLoaded == false)
                {
                    callstate = 0;
                    manager.InGameLoading = true;
                    isLoaded = false;
                    System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ThreadLoad));
                }
                else
                {
                    Show();
                }
            }
            else
            {
                Show();
            }

        }

        /// <summary>
        /// Begin of show dialog
        /// </summary>
        public void BeginShowEx(Vector2 centerAt)
        {
            // Works like BeginShow, but also stores centerAt so the deferred ShowEx receives it.
            if (ManualLoading == true)
            {
                if (isLoaded == false)
                {
                    callstate = 1;
                    showExParam = centerAt;
                    manager.InGameLoading = true;
                    isLoaded = false;
                    System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ThreadLoad));
                }
                else
                {
                    ShowEx(centerAt);
                }
            }
            else
            {
                ShowEx(centerAt);
            }

        }

        /// <summary>
        /// The out transition runs over 300 ms with direction -1. Focus moves back immediately, not
        /// when the transition ends.
        /// </summary>
        public void Close()
        {
            MenuDialogOutTransition t = new MenuDialogOutTransition();
            t.Widget = this;
            t.TransitionDirection = -1;
            t.TransitionTime = TimeSpan.FromMilliseconds(300);
            ExecuteOutTransition(t);
            if (savedFocus != null)
                manager.FocusWidget(savedFocus);
            savedFocus = null;
        }

        /// <summary>
        /// Preloads content in the background without showing the dialog. ManualThreadLoad does not
        /// call AfterLoaded, so a pending callstate is not acted on.
        /// </summary>
        public void BeginLoading()
        {
            if ((!isLoaded) && ManualLoading)
            {
                manager.InGameLoading = true;
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ManualThreadLoad));
            }
        }

        protected void ManualThreadLoad(Object stateInfo)
        {
            ManualLoadContent(manager.ContentByName(ContentName));
            isLoaded = true;
            manager.InGameLoading = false;
        }

        /// <summary>
        /// The dialog's size comes from the background texture, so textureName must be set, as
        /// subclass constructors do, before content is loaded.
        /// </summary>
        protected override void DoLoadContent(ContentManager defaultContent)
        {
            textureBackground = defaultContent.Load<Texture2D>(textureName);
            textureCloseButton = defaultContent.Load<Texture2D>("Menu/dlgboxclose");
            font = defaultContent.Load<SpriteFont>("Menu/fontMenu");
            fontTitel = defaultContent.Load<SpriteFont>("Menu/fontMenuTitel");
            this.Width = textureBackground.Width;
            this.Height = textureBackground.Height;
            base.DoLoadContent(defaultContent);
        }

        /// <summary>
        /// Calling Unload on the named content manager releases every asset that manager has
        /// loaded, not only this dialog's. isLoaded is cleared so the next BeginShow loads again.
        /// GC.Collect then forces a full collection.
        /// </summary>
        public override void UnLoadContent()
        {
            textureBackground = null;
            textureCloseButton = null;
            font = null;
            fontTitel = null;
            this.isLoaded = false;
            manager.ContentByName(ContentName).Unload();
            GC.Collect();
            base.UnLoadContent();
        }

        /// <summary>
        /// The close icon sits 22 units plus its own width in from the right edge and 18 down, all
        /// scaled; IntersectWithCloseButton uses the same formula. The caption offset is not
        /// scaled. Without an icon it moves 65 left, to (28, 23). The caption's alpha follows the
        /// tint's alpha.
        /// </summary>
        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                font.Spacing = 2;
                fontTitel.Spacing = 0;
                float alpha = (float)color.A / 255;
                spriteBatch.Draw(
                    textureBackground, Position, null,
                    color, 0, Vector2.Zero, Scale, SpriteEffects.None, 0);
                if (canClose)
                    spriteBatch.Draw(
                        textureCloseButton, 
                        Position + new Vector2(Width - (22 + textureCloseButton.Width), 18) * Scale, 
                        null,
                        color, 0, Vector2.Zero, Scale, SpriteEffects.None, 0);
                if (Caption != "")
                {
                    Vector2 captionOffset = new Vector2(93, 23);
                    if (dlgIcon.IconType == MenuDialogIconType.icoNone)
                    {
                        captionOffset.X -= 65;
                    }
                    TextHelper.DrawTextEx(spriteBatch, fontTitel, Caption, Position + captionOffset, TextAlignment.taLeft, Scale, Color.Yellow*alpha);
                }
            }
            finally
            {
                spriteBatch.End();
            }
        }

        /// <summary>
        /// The checks run in order, and the first two return after closing: back button, then a tap
        /// on the close icon, then a tap outside bounds. Only the first gesture is considered.
        /// </summary>
        protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            if (canClose && GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                Close();
                return;
            }
            if (canClose)
            {
                if (gestures.Count > 0)
                {
                    GestureSample gs = gestures[0];
                    if (gs.GestureType == GestureType.Tap)
                    {
                        Vector2 ptpos = gestures[0].Position.Transform();
                        if (IntersectWithCloseButton(ptpos))
                        {
                            Close();
                            return;
                        }
                    }
                }
            }
            if (canClose && gestures.Count>0)
            {
                GestureSample gs = gestures[0];
                if (gs.GestureType == GestureType.Tap)
                {
                    Vector2 ptpos = gestures[0].Position.Transform();
                    if (!IntersectsWithDialog(ptpos))
                    {
                        Close();
                    }
                }
            }
        }

        /// <summary>
        /// The close hit area uses the scaled icon position but the unscaled texture size, grown by
        /// 20 pixels on every side. A 32x32 icon therefore becomes a 72x72 target.
        /// </summary>
        protected bool IntersectWithCloseButton(Vector2 position)
        {
            Rectangle posRect = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);
            Vector2 cpos = Position + new Vector2(Width - (22 + textureCloseButton.Width), 18) * Scale;
            Rectangle cbounds = new Rectangle((int)cpos.X, (int)cpos.Y, textureCloseButton.Width, textureCloseButton.Height);
            cbounds.Inflate(20, 20);
            return cbounds.Intersects(posRect);
        }

        protected bool IntersectsWithDialog(Vector2 position)
        {
            Rectangle posRect = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);
            return bounds.Intersects(posRect);
        }

        /// <summary>
        /// With ManualLoading set, content is released once the dialog has finished animating out,
        /// so it must be loaded again before the next show.
        /// </summary>
        protected internal override void DoAfterOutTransition()
        {
            if (ManualLoading == true)
            {
                UnLoadContent();
            }
            base.DoAfterOutTransition();
        }

        /// <summary>
        /// Runs on a thread-pool thread. It loads content, clears InGameLoading and then shows the
        /// dialog through AfterLoaded on that same thread.
        /// </summary>
        protected void ThreadLoad(Object stateInfo)
        {
            ManualLoadContent(manager.ContentByName(ContentName));
            isLoaded = true;
            manager.InGameLoading = false;
            AfterLoaded();
        }

        /// <summary>
        /// Any other callstate value, including -1, does nothing.
        /// </summary>
        protected virtual void AfterLoaded()
        {
            switch (callstate)
            {
                case 0:
                    Show();
                    break;
                case 1:
                    ShowEx(showExParam);
                    break;
            }
        }
        /// <summary>
        /// Returning false cancels Show and ShowEx before any change to position, focus or
        /// transition.
        /// </summary>
        protected virtual bool DoBeforeShow()
        {
            return true;
        }
    }
}
