/*
 * Holds one win animation per slot symbol and controls which of them are updated and when their
 * textures load. The constructor builds all eleven, indexed by the symbol's integer value, and
 * uses the scatter kind for scatter symbols and the regular kind for the rest. Callers queue
 * symbols directly or from pay lines, and Update ticks only the enabled animations in that queue.
 * Textures load all at once through LoadAll, which is skipped on low-memory devices, or one
 * animation at a time on demand. UnloadAnimations disables and empties the queue, and it releases
 * textures only on a low-memory device where LoadAll has not completed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Vellalia.Core.Interfaces;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.Widgets;
using Vellalia.Logic;
using Vellalia.Reels;

namespace Vellalia.Objects
{
	public class AnimationPlayer : Widget
	{
		private bool allLoaded;
		/// <summary>
		/// Sized 11 so every symbol value cast to int has its own slot; GetAnimation throws an
		/// IndexOutOfRangeException for any value outside 0..10.
		/// </summary>
		private SlotAnimation[] animations = new SlotAnimation[11];
		private List<SlotAnimation> updateList = new List<SlotAnimation>();
		private List<SlotAnimation> loadList = new List<SlotAnimation>();
		public int Multiplier = 1;
		/// <summary>
		/// Static, so it is shared by every player: while any instance is inside StartLoading,
		/// Update on all instances does nothing.
		/// </summary>
		private static bool isLoading = false;
		
		public AnimationPlayer(IWidgetManager manager, IWidget parent) : base(manager, parent)
		{
			CreateAnimations();
		}

		public override void Update(GameTime gameTime)
		{
			if (isLoading) return;
			
			foreach (SlotAnimation a in updateList)
			{
				if (a.Enabled)
				{
					a.Update(gameTime);
				}
			}
		}
		
		public override void UnLoadContent()
		{
			UnloadAnimations();
			base.UnLoadContent();
		}
		
		/// <summary>
		/// Queuing the same symbol twice leaves one entry, because the shared instance is checked
		/// before it is added.
		/// </summary>
		public void AddAnimation(SlotSymbol symbol)
		{
			SlotAnimation a = GetAnimation(symbol);
			if (!updateList.Contains(a))
			{
				updateList.Add(a);
			}
		}
		
		public void AddFromPayLines(PayLines lines, Slotmachine slotmachine)
		{
			List<SlotSymbol> symList = new List<SlotSymbol>();
			lines.ToAnimationList(symList, slotmachine);
			foreach (SlotSymbol symbol in symList)
			{
				AddAnimation(symbol);
			}
		}
		
		public SlotAnimation GetAnimation(SlotSymbol symbol)
		{
			return animations[(int)symbol];
		}
		
		/// <summary>
		/// Does nothing after LoadAll has finished or when the queue is empty; otherwise it loads
		/// each queued animation that is not yet loaded.
		/// </summary>
		public void StartLoading()
		{
			if (!allLoaded)
			{
				if (updateList.Count > 0)
				{
					isLoading = true;
					foreach (SlotAnimation a in updateList)
					{
						if (!a.isLoaded)
						{
							a.LoadContent(manager.ContentByName("winanimation"));
							RemoveFromLoadList(a);
						}
					}
					isLoading = false;
				}
			}
		}
		
		public void LoadAnimationDirect(SlotSymbol symbol)
		{
			SlotAnimation a = GetAnimation(symbol);
			if (!a.isLoaded)
			{
				a.LoadContent(manager.ContentByName("winanimation"));
				RemoveFromLoadList(a);
			}
		}
		
		public void LoadAll()
		{
			// Low-memory devices never preload, so allLoaded stays false there and animations load
			// on demand and are released again by UnloadAnimations.
			if (manager.IsLowMemoryDevice) return;
			
			for (int i = animations.GetLowerBound(0); i <= animations.GetUpperBound(0); i++)
			{
				animations[i].LoadContent(manager.ContentByName("winanimation"));
			}
			allLoaded = true;
		}
		
		/// <summary>
		/// Loads at most one pending animation per call and removes it from the list, whether or
		/// not it was already loaded.
		/// </summary>
		public void LoadNextFromLoadList()
		{
			if (loadList.Count > 0)
			{
				int index = 0;
				SlotAnimation item = loadList[index];
				if (!item.IsLoaded) item.LoadContent(manager.ContentByName("winanimation"));
				loadList.RemoveAt(index);
			}
		}
		
		public void UnloadAnimations()
		{
			foreach (SlotAnimation a in updateList)
			{
				a.Enabled = false;
				if (manager.IsLowMemoryDevice && !allLoaded) a.ReleaseContent();
			}
			updateList.Clear();
		}
		
		protected void CreateAnimations()
		{
			for (int i = animations.GetLowerBound(0); i <= animations.GetUpperBound(0); i++)
			{
				if (SlotInfo.IsScatter((SlotSymbol) i))
				{
					animations[i] = new SymbolScatterWinAnimation((Slotmachine)Parent);
				}
				else
				{
					animations[i] = new SymbolWinAnimation((Slotmachine)Parent, (SlotSymbol)i);
				}
			}
		}
		
		protected void RemoveFromLoadList(SlotAnimation animation)
		{
			if (loadList.Contains(animation))
			{
				loadList.Remove(animation);
			}
		}
	}
}
