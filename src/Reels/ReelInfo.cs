/*
 * Static layout values for the reels: a 222 by 188 size and two counts, 3 and 5.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Vellalia.Reels
{
    public class ReelInfo
    {
        public ReelInfo()
        {
        }

        public static int Width = 222;

        public static int Height = 188;

		public static int ReelCount = 3;

		public static int Reels = 5;
    }
}
