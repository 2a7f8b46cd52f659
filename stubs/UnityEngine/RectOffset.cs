// Stand-in for the Unity engine (UnityEngine.RectOffset): padding or margins of a rectangle (left, right, top, bottom).
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Here RectOffset holds plain integer properties with nothing native behind them. Add grows a
	/// rect by the offsets and Remove shrinks it.
	/// </summary>
	public class RectOffset
	{
		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }

		public RectOffset()
		{
		}

		public RectOffset(int left, int right, int top, int bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}

		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }

		public Rect Add(Rect rect)
		{
			return new Rect(rect.x - left, rect.y - top, rect.width + horizontal, rect.height + vertical);
		}

		public Rect Remove(Rect rect)
		{
			return new Rect(rect.x + left, rect.y + top, rect.width - horizontal, rect.height - vertical);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "RectOffset (l:{0} r:{1} t:{2} b:{3})", left, right, top, bottom);
		}
	}
}
