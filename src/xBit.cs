/*
 * Counts set bits and measures how many bits a value's magnitude needs, for each integer width and
 * for scaled floating-point values. BitCount repeatedly clears the lowest set bit. BitSize shifts
 * the absolute value right until it reaches zero and reports at least 1.
 */
using UnityEngine;

namespace AlsaVik {
	public class xBit {

		/// <summary>
		/// n &amp; (n-1) clears the lowest set bit, so the loop runs once per set bit. For example,
		/// 12 (1100) becomes 8 and then 0, giving 2. Negative values count their two's-complement
		/// bits, so -1 gives 8.
		/// </summary>
		public static int BitCount (sbyte n) {
			int count = 0;
			while (n != 0) {
				count++;
				n = (sbyte)(n & (n-1));
			}
			return count;
		}

		public static int BitCount (byte n) {
			int count = 0;
			while (n != 0) {
				count++;
				n = (byte)(n & (n-1));
			}
			return count;
		}

		public static int BitCount (short n) {
			int count = 0;
			while (n != 0) {
				count++;
				n = (short)(n & (n-1));
			}
			return count;
		}

		public static int BitCount (ushort n) {
			int count = 0;
			while (n != 0) {
				count++;
				n = (ushort)(n & (n-1));
			}
			return count;
		}

		public static int BitCount (int n) {
			int count = 0;
			while (n != 0) {
				count++;
				n = n & (n-1);
			}
			return count;
		}

		public static int BitCount (uint n) {
			int count = 0;
			while (n != 0) {
				count++;
				n = n & (n-1);
			}
			return count;
		}

		public static int BitCount (long n) {
			int count = 0;
			while (n != 0) {
				count++;
				n = n & (n-1);
			}
			return count;
		}

		public static int BitCount (ulong n) {
			int count = 0;
			while (n != 0) {
				count++;
				n = n & (n-1);
			}
			return count;
		}

		/// <summary>
		/// The sign is not counted, so 5 and -5 both give 3. The minimum value is answered directly
		/// because Math.Abs throws OverflowException for it; its magnitude, 128, needs 8 bits.
		/// </summary>
		public static int BitSize (sbyte n) {
			if (n == 0) {
				return 1;
			} else if (sbyte.MinValue == n) {
				return 8;
			}

			n = System.Math.Abs(n);
			int count = 0;
			while (n != 0)
			{
				count++;
				n = (sbyte)(n >> 1);
			}

			return count;
		}

		/// <summary>
		/// Zero gives 1, not 0, because otherwise the loop would never run and the result would be
		/// 0.
		/// </summary>
		public static int BitSize (byte n) {
			if (n == 0) {
				return 1;
			}

			int count = 0;
			while (n != 0)
			{
				count++;
				n = (byte)(n >> 1);
			}

			return count;
		}

		public static int BitSize (short n) {
			if (n == 0) {
				return 1;
			} else if (short.MinValue == n) {
				return 16;
			}

			n = System.Math.Abs(n);
			int count = 0;
			while (n != 0)
			{
				count++;
				n = (short)(n >> 1);
			}

			return count;
		}

		public static int BitSize (ushort n) {
			if (n == 0) {
				return 1;
			}

			int count = 0;
			while (n != 0)
			{
				count++;
				n = (ushort)(n >> 1);
			}

			return count;
		}

		public static int BitSize (int n) {
			if (n == 0) {
				return 1;
			} else if (int.MinValue == n) {
				return 32;
			}

			n = System.Math.Abs(n);
			int count = 0;
			while (n != 0)
			{
				count++;
				n = n >> 1;
			}

			return count;
		}

		public static int BitSize (uint n) {
			if (n == 0) {
				return 1;
			}


			int count = 0;
			while (n != 0)
			{
				count++;
				n = n >> 1;
			}

			return count;
		}

		public static int BitSize (long n) {
			if (n == 0) {
				return 1;
			} else if (long.MinValue == n) {
				return 64;
			}

			n = System.Math.Abs(n);
			int count = 0;
			while (n != 0)
			{
				count++;
				n = n >> 1;
			}

			return count;
		}

		public static int BitSize (ulong n) {
			if (n == 0) {
				return 1;
			}

			int count = 0;
			while (n != 0)
			{
				count++;
				n = n >> 1;
			}

			return count;
		}

		/// <summary>
		/// Scales the magnitude by 10 to the power point and truncates it to an integer first. For
		/// example, 1.25 with point 2 becomes 125, which needs 7 bits; any digits beyond point are
		/// dropped.
		/// </summary>
		public static int BitSize (float n, int point) {
			ulong number = (ulong)(System.Math.Abs(n) * System.Math.Pow(10, point));

			if (0 == number) {
				return 1;
			}

			int count = 0;
			while (number != 0)
			{
				count++;
				number = number >> 1;
			}

			return count;
		}

		public static int BitSize (double n, int point) {
			ulong number = (ulong)(System.Math.Abs(n) * System.Math.Pow(10, point));

			if (0 == number) {
				return 1;
			}

			int count = 0;
			while (number != 0)
			{
				count++;
				number = number >> 1;
			}

			return count;
		}


	}
}
