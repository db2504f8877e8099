/*
 * Places the player's shared symbol animations on a 5-by-3 grid of reel cells and draws them in
 * layers. Animate puts an animation from AnimationPlayer into a cell of either the main grid or
 * the overlay grid and enables it; the pay-line overload maps a winning line onto cells and also
 * flags the matching SlotLine cell. Draw makes three passes over the main grid: black blanks
 * behind symbol animations, then symbols off the current win line, then those on it with the
 * machine's win-line effect, so they end up on top. Main-grid scatter animations are drawn only by
 * DrawScatter2d, and overlay cells only by DrawOverlay. AnimationPlayer keeps one instance per
 * symbol, so cells showing the same symbol share one object and disabling one disables them all.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Vellalia.Core.Interfaces;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.Timer;
using Vellalia.Core.Widgets;
using Vellalia.Logic;
using Vellalia.Reels;

namespace Vellalia.Objects
{
	public class SlotAnimations : Widget
	{
		private AnimationPlayer   aniPlayer;
		private List<SlotLine>    slotLines;
		private Slotmachine       slotmachine;
		private bool              enabled;
		
		/// <summary>
		/// Setting true recomputes the cell positions from the current SlotLine coordinates, so
		/// each reel's latest position is used whenever the animations are switched on.
		/// </summary>
		public bool Enabled
		{
			get { return enabled;  }
			set {
				enabled = value;
				if (value) InitDrawPositions();
			}
		}
		
		protected Slotmachine Slotmachine
		{
			get { return (Slotmachine) Parent; }
		}
		
		/// <summary>
		/// Indexed [reel, row]: the first index picks a SlotLine and the second steps down the reel
		/// by ReelInfo.Height.
		/// </summary>
		private SlotAnimation[,] animations        = new SlotAnimation[5, 3];
		private SlotAnimation[,] animationsOverlay = new SlotAnimation[5, 3];
		private Vector2[,] drawPositions           = new Vector2[5, 3];

		public SlotAnimations(IWidgetManager manager, IWidget parent, AnimationPlayer aniPlayer, List<SlotLine> slotLines, Slotmachine slotmachine) : base(manager, parent)
		{
			this.aniPlayer   = aniPlayer;
			this.slotLines   = slotLines;
			this.slotmachine = slotmachine;
			InitDrawPositions();
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			if (Enabled)
			{
				for (int i = 0; i < 5; i++)
				{
					for (int j = 0; j < 3; j++)
					{
						SlotAnimation animation = animations[i, j];
						if ((animation == null) || (!animation.Enabled) || !(animation is SymbolWinAnimation)) continue;
						((SymbolWinAnimation)animation).DrawBlank(spriteBatch, drawPositions[i, j], true);
					} 
				} 
	
				for (int i = 0; i < 5; i++)
				{
					for (int j = 0; j < 3; j++)
					{
					    // This per-cell value is passed on to SymbolWinAnimation, where 0 adds the
					    // top scatter piece, a positive value the bottom piece and a negative
					    // value neither.
					    int intersect = slotmachine.ScatterIntersects(i, j);
						SlotAnimation animation = animations[i, j];
						if ((animation == null) || (!animation.Enabled)) continue;
						if (((animation is SymbolWinAnimation)) && (!slotmachine.IsCurrentWinline(j, i)))
						{
							((SymbolWinAnimation)animation).Draw(spriteBatch, drawPositions[i, j], null, null, intersect, true);
						}
 
					} 
				}
	
				for (int i = 0; i < 5; i++)
				{
					for (int j = 0; j < 3; j++)
					{
					    int intersect = slotmachine.ScatterIntersects(i, j);
						SlotAnimation animation = animations[i, j];
						if ((animation == null) || (!animation.Enabled) || (!(animation is SymbolWinAnimation))) continue;
						// Drawn last so that win-line cells sit above all others; a null
						// WinLineEffect makes SymbolWinAnimation fall back to its plain drawing.
						if (slotmachine.IsCurrentWinline(j, i))
						{
							((SymbolWinAnimation)animation).Draw(spriteBatch, drawPositions[i, j], slotmachine.WinLineEffect, slotmachine.TranslateAnimation, intersect, true);
						} 
					}
				}
			}
		}
		
        public void DrawScatter2d(SpriteBatch spriteBatch, DepthStencilState stencil)
        {
			if (Enabled)
			{
    			for (int i = 0; i < 5; i++)
				{
    				for (int j = 0; j < 3; j++)
    				{
    					SlotAnimation animation = animations[i, j];
    					if ((animation == null) || (!animation.Enabled)) continue;
    					if ((animation is SymbolScatterWinAnimation))
    					{
    						((SymbolScatterWinAnimation)animation).Draw(spriteBatch, drawPositions[i, j], stencil);
    					}
    				} 
    			}
			}
        }

		public void DrawOverlay(SpriteBatch spriteBatch)
		{
			if (Enabled)
			{
				SpriteBatchExtension.Begin(spriteBatch);
				try
				{
					for (int i = 0; i < 5; i++)
					{
						for (int j = 0; j < 3; j++)
						{
							SlotAnimation animation = animationsOverlay[i, j];
							if ((animation == null) || (!animation.Enabled)) continue;
							animation.Draw(spriteBatch, drawPositions[i, j], false);
						} 
					}
				}
				finally
				{
					spriteBatch.End();
				}
			}
		}
		
		/// <summary>
		/// The animation is enabled only when it is off, so the Enabled setter, which restarts the
		/// scatter animation's timers, does not run again on an animation that is already playing.
		/// </summary>
		public void Animate(int line, int slot, SlotSymbol symbol, bool overlay, bool winalert)
		{
			if (overlay)
			{
				animationsOverlay[line, slot] = aniPlayer.GetAnimation(symbol);
				if (!animationsOverlay[line, slot].Enabled)
				{
					animationsOverlay[line, slot].Enabled = true;
				}
			} 
			else
			{
				animations[line, slot] = aniPlayer.GetAnimation(symbol);
				if (!animations[line, slot].Enabled)
				{
					animations[line, slot].Enabled = true;
				}
			}
		}
		
		public void Animate(PayLine winLine, bool feature)
		{
			int symbolIndex = 0;
			int[,] map = new int[5, 3];
			winLine.ToSlotMap(ref map, true, feature);
			for (int i = map.GetLowerBound(0); i <= map.GetUpperBound(0); i++)
			{
				for (int j = map.GetLowerBound(1); j <= map.GetUpperBound(1); j++)
				{
					if ((map[i, j] != 0) && (map[i, j] != -2))
					{
						Animate(i, j, winLine.Symbol(symbolIndex), false, map[i, j] > 1);
						slotLines[i].SetAnimation(j, true);
						if (winLine.Line < 11)
						{
							symbolIndex++;
						}
					}
					if (winLine.Line == 11)
					{
						symbolIndex++;
					}
				}
			}
		}
		
		public void StopAnimation()
		{
			for (int i = 0; i < 5; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					SlotAnimation animation = animations[i, j];
					if (animation != null) animation.Enabled = false;
					animation = animationsOverlay[i, j];
					if (animation != null) animation.Enabled = false;
				}
			}
		}
		
		/// <summary>
		/// Uses the machine's stop values to decide, so only cells whose stopped symbol is a
		/// scatter keep animating; overlay cells are left running.
		/// </summary>
		public void StopExceptScatter()
		{
			for (int i = 0; i < 5; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					if (!SlotInfo.IsScatter(slotmachine.StopValues.GetValues(i, j)))
					{
						SlotAnimation animation = animations[i, j];
						if (animation != null) animation.Enabled = false;
					}
				}
			}
		}
		
		/// <summary>
		/// Unlike StopAnimation, this also empties both grids, so every cell is skipped until
		/// Animate fills it again; setting Enabled to false first stops all three draw methods.
		/// </summary>
		public void Reset()
		{
			Enabled = false;
			for (int i = 0; i < 5; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					SlotAnimation animation = animations[i, j];
					if (animation != null)
					{
						animation.Enabled    = false;
						animations[i, j] = null;
					}
					animation = animationsOverlay[i, j];
					if (animation != null)
					{
						animation.Enabled            = false;
						animationsOverlay[i, j] = null;
					}
				}
			}
		}
		
		/// <summary>
		/// Each reel's column starts at the Y of its first slot and steps down ReelInfo.Height per
		/// row; with SlotY(0) at 50 and a height of 100, the rows sit at 50, 150 and 250.
		/// </summary>
		protected void InitDrawPositions()
		{
			for (int i = 0; i < 5; i++)
			{
				Vector2 drawPos = new Vector2(slotLines[i].SlotX, slotLines[i].SlotY(0));
				for (int j = 0; j < 3; j++)
				{
					drawPositions[i, j] = drawPos;
					drawPos.Y += ReelInfo.Height;
				}
			}
		}

		protected Vector2 DrawPosition(Vector2 position)
		{
			return position;
		}
	}
}
