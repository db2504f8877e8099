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
						SlotAnimation localSlotAnimation1 = animations[i, j];
						if ((localSlotAnimation1 == null) || (!localSlotAnimation1.Enabled) || !(localSlotAnimation1 is SymbolWinAnimation)) continue;
						((SymbolWinAnimation)localSlotAnimation1).DrawBlank(spriteBatch, drawPositions[i, j], true);
					} 
				} 
	
				for (int i = 0; i < 5; i++)
				{
					for (int j = 0; j < 3; j++)
					{
					    int intersect = slotmachine.ScatterIntersects(i, j);
						SlotAnimation localSlotAnimation2 = animations[i, j];
						if ((localSlotAnimation2 == null) || (!localSlotAnimation2.Enabled)) continue;
						Vector2 localVector = drawPositions[i, j];
						if (((localSlotAnimation2 is SymbolWinAnimation)) && (!slotmachine.IsCurrentWinline(j, i)))
						{
							((SymbolWinAnimation)localSlotAnimation2).Draw(spriteBatch, localVector, null, null, intersect, true);
						}
 
					} 
				}
	
				for (int i = 0; i < 5; i++)
				{
					for (int j = 0; j < 3; j++)
					{
					    int intersect = slotmachine.ScatterIntersects(i, j);
						SlotAnimation localSlotAnimation3 = animations[i, j];
						if ((localSlotAnimation3 == null) || (!localSlotAnimation3.Enabled) || (!(localSlotAnimation3 is SymbolWinAnimation))) continue;
						if (slotmachine.IsCurrentWinline(j, i))
						{
							Vector2 localVector = drawPositions[i, j];
							((SymbolWinAnimation)localSlotAnimation3).Draw(spriteBatch, localVector, slotmachine.WinLineEffect, slotmachine.TranslateAnimation, intersect, true);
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
    					SlotAnimation localObject = animations[i, j];
    					if ((localObject == null) || (!localObject.Enabled)) continue;
    					Vector2 localVector = drawPositions[i, j];
    					if ((localObject is SymbolScatterWinAnimation))
    					{
    						((SymbolScatterWinAnimation)localObject).Draw(spriteBatch, localVector, stencil);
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
							SlotAnimation localObject = animationsOverlay[i, j];
							if ((localObject == null) || (!localObject.Enabled)) continue;
							Vector2 localVector = drawPositions[i, j];
							localObject.Draw(spriteBatch, localVector, false);
						} 
					}
				}
				finally
				{
					spriteBatch.End();
				}
			}
		}
		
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
			int num1 = 0;
			int[,] map = new int[5, 3];
			winLine.ToSlotMap(ref map, true, feature);
			for (int i = map.GetLowerBound(0); i <= map.GetUpperBound(0); i++)
			{
				for (int j = map.GetLowerBound(1); j <= map.GetUpperBound(1); j++)
				{
					if ((map[i, j] != 0) && (map[i, j] != -2))
					{
						Animate(i, j, winLine.Symbol(num1), false, map[i, j] > 1);
						slotLines[i].SetAnimation(j, true);
						if (winLine.Line < 11)
						{
							num1++;
						}
					}
					if (winLine.Line == 11)
					{
						num1++;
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
					SlotAnimation localObject = animations[i, j];
					if (localObject != null) localObject.Enabled = false;
					localObject = animationsOverlay[i, j];
					if (localObject != null) localObject.Enabled = false;
				}
			}
		}
		
		public void StopExceptScatter()
		{
			for (int i = 0; i < 5; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					if (!SlotInfo.IsScatter((SlotSymbol)slotmachine.StopValues.GetValues(i, j)))
					{
						SlotAnimation localObject = animations[i, j];
						if (localObject != null) localObject.Enabled = false;
					}
				}
			}
		}
		
		public void Reset()
		{
			Enabled = false;
			for (int i = 0; i < 5; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					SlotAnimation localObject = animations[i, j];
					if (localObject != null)
					{
						localObject.Enabled    = false;
						animations[i, j] = null;
					}
					localObject = animationsOverlay[i, j];
					if (localObject != null)
					{
						localObject.Enabled            = false;
						animationsOverlay[i, j] = null;
					}
				}
			}
		}
		
		protected void InitDrawPositions()
		{
			for (int i = 0; i < 5; i++)
			{
				Vector2 drawPos = new Vector2(slotLines[i].SlotX, slotLines[i].SlotY(0));
				for (int j = 0; j < 3; j++)
				{
					ref Vector2 local = ref drawPositions[i, j];
					local = drawPos;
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
