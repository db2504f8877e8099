using Microsoft.Xna.Framework;

namespace Vellalia.Objects
{
	/// <summary>
	/// A reel animation: the matrix the reels are drawn with
	/// </summary>
	public interface IMatrixObject
	{
		Matrix Matrix { get; }
		bool Is3D { get; }
	}
}
