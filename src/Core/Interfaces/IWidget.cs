/*
 * Contract a manager uses to drive a screen element: a registry of children, a lifecycle of
 * Initialize and LoadContent followed by per-frame Update, HandleInput, Draw and PostRender, hooks
 * for being added to or removed from a manager, and gaining or losing the focus.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Vellalia.Core.Interfaces
{
	public interface IWidget
	{
		Vector2 Position { get; }
		string ContentName { get; }
		bool HasFocus { get; }
		bool ThreadedLoading { get; }
		Color Color { get; }
		bool Visible { get; set; }
		bool NeedUpdate { get; }
		bool IsActive { get; }
		bool InTransition { get; }

		void RegisterChild(IWidget child);
		void UnregisterChild(IWidget child);

		void Initialize();
		void LoadContent(ContentManager content);
		void Update(GameTime gameTime);
		void Draw(SpriteBatch spriteBatch);
		void PostRender(SpriteBatch spriteBatch);
		void HandleInput(TouchCollection touchState, List<GestureSample> gestures);

		void AddedToManager();
		void RemovedFromManager();
		void SetFocus();
		void KillFocus();
	}
}
