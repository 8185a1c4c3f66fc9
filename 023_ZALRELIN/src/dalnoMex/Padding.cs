/*
 * Stores four integer insets as a value type, plus a flag saying whether they were set as one
 * uniform value. While the flag is on, the side getters read the top field and All returns it. Any
 * single-side setter turns the flag off. Arithmetic and equality use only the four sides, so the
 * flag never affects comparison.
 */
#region Using directives

using System.Globalization;

#endregion

namespace dalnoMex
{
	public struct Padding
	{
		/// <summary>
		/// When false, All returns -1, even if the four sides happen to match.
		/// </summary>
		private bool	isAll;
		private int		top;
		private int		left;
		private int		right;
		private int		bottom;

		public static readonly Padding Empty = new Padding(0);

		public Padding(int all)
		{
			isAll	= true;
			top		= left = right = bottom = all;
		}

		public Padding(int left, int top, int right, int bottom)
		{
			this.top	= top;
			this.left	= left;
			this.right	= right;
			this.bottom	= bottom;
			// The flag is recomputed from the values: (3,3,3,3) gives All 3, while (1,2,3,4) gives
			// All -1.
			isAll		= this.top == this.left && this.top == this.right && this.top == this.bottom;
		}

		public int All
		{
			get
			{
				if (!isAll)
					return -1;
				return top;
			}
			set
			{
				if (!isAll || top != value)
				{
					isAll	= true;
					// All four fields are written so that each side still reads correctly after a
					// side setter later clears the flag.
					top		= left = right = bottom = value;
				}
			}
		}

		public int Bottom
		{
			get
			{
				if (isAll)
					return top;
				return bottom;
			}
			set
			{
				// The flag is cleared even when the value matches: after new Padding(5), setting
				// Bottom = 5 keeps every side at 5 but All becomes -1.
				if (isAll || bottom != value)
				{
					isAll	= false;
					bottom	= value;
				}
			}
		}

		public int Left
		{
			get
			{
				if (isAll)
					return top;
				return left;
			}
			set
			{
				if (isAll || left != value)
				{
					isAll	= false;
					left	= value;
				}
			}
		}

		public int Right
		{
			get
			{
				if (isAll)
					return top;
				return right;
			}
			set
			{
				if (isAll || right != value)
				{
					isAll	= false;
					right	= value;
				}
			}
		}

		public int Top
		{
			get
			{
				// No flag check is needed here, because every path that turns the flag on also
				// writes top.
				return top;
			}
			set
			{
				if (isAll || top != value)
				{
					isAll	= false;
					top		= value;
				}
			}
		}

		public int Horizontal
		{
			get {return Left + Right;}
		}

		public int Vertical
		{
			get {return Top + Bottom;}
		}

		public static Padding Add(Padding p1, Padding p2)
		{
			return p1 + p2;
		}

		public static Padding Subtract(Padding p1, Padding p2)
		{
			return p1 - p2;
		}

		public override bool Equals(object other)
		{
			return other is Padding && (Padding)other == this;
		}

		public static Padding operator +(Padding p1, Padding p2)
		{
			// The result is built through the four-argument constructor, so the flag is
			// recomputed: (1,2,3,4) + (3,2,1,0) gives (4,4,4,4) with All 4.
			return new Padding(p1.Left + p2.Left, p1.Top + p2.Top, p1.Right + p2.Right, p1.Bottom + p2.Bottom);
		}

		public static Padding operator -(Padding p1, Padding p2)
		{
			return new Padding(p1.Left - p2.Left, p1.Top - p2.Top, p1.Right - p2.Right, p1.Bottom - p2.Bottom);
		}

		public static bool operator ==(Padding p1, Padding p2)
		{
			return p1.Left == p2.Left && p1.Top == p2.Top && p1.Right == p2.Right && p1.Bottom == p2.Bottom;
		}

		public static bool operator !=(Padding p1, Padding p2)
		{
			return !(p1 == p2);
		}

		public override int GetHashCode()
		{
			// Each side is rotated into its own byte position, so equal values on different sides
			// don't cancel out; Padding(1) hashes to 1 ^ 256 ^ 65536 ^ 16777216 = 16843009.
			return Left ^ RotateLeft(Top, 8) ^ RotateLeft(Right, 16) ^ RotateLeft(Bottom, 24);
		}

		public static int RotateLeft(int value, int count)
		{
			count %= 32;
			return value << count | value >> (32 - count);
		}

		public override string ToString()
		{
			return "" + Left.ToString(CultureInfo.CurrentCulture)
				+ "" + Top.ToString(CultureInfo.CurrentCulture)
				+ "" + Right.ToString(CultureInfo.CurrentCulture)
				+ "" + Bottom.ToString(CultureInfo.CurrentCulture)
				+ "";
		}

		private void ResetAll()
		{
			All = 0;
		}

		private void ResetBottom()
		{
			Bottom = 0;
		}

		private void ResetLeft()
		{
			Left = 0;
		}

		private void ResetRight()
		{
			Right = 0;
		}

		private void ResetTop()
		{
			Top = 0;
		}
	}
}
