/*
 * Converts between negabinary digit strings (base -2, most significant digit first) and longs;
 * LongToNegBinary decodes its own result and throws when it differs from the input.
 */
using System;

namespace NegBinary {
	public static class Convert {
		/// <summary>
		/// Digit i from the right weighs (-2)^i, so "110" gives 4 - 2 = 2.
		/// </summary>
		public static long NegBinaryToLong(string psNegBinary) {
			int length = psNegBinary.Length;
			long value = 0;

			for (int i = 0; i < length; i++) {
				if (psNegBinary[length - i - 1] == '1')
					value += System.Convert.ToInt64(Math.Pow(-2, i));
			}

			return value;
		}

		public static string LongToNegBinary(long plValue, int piWidth) {
			string sUnsigned = RapidHDL.Conversion.LongToBinaryString(Math.Abs(plValue), piWidth);
         char[] temp = sUnsigned.ToCharArray();

			bool onOnes = false;
			bool overflow = false;

			// Starting from |plValue| in binary, a 1 at an odd position (negative weight) raises a
			// carry that flips later digits until a 0 at an even position absorbs it, e.g. 2 = 010
			// becomes 110. The else branch mirrors this for negative values.
			if (plValue >= 0) {
				for (int i = sUnsigned.Length - 1; i >= 0; i--) {
					if (overflow) {
						if (sUnsigned[i] == '1') {
							temp[i] = '0';
						}
						else
						{
							temp[i] = '1';
							if (!onOnes)
								overflow = false;
						}
					} else if (temp[i] == '1' && onOnes) {
						overflow = true;
					}
					onOnes = !onOnes;
				}
			} else {
				for (int i = sUnsigned.Length - 1; i >= 0; i--) {
					if (overflow) {
						if (sUnsigned[i] == '1') {
							temp[i] = '0';
						}
						else
						{
							temp[i] = '1';
							if (onOnes)
								overflow = false;
						}
					} else if (temp[i] == '1' && !onOnes) {
						overflow = true;
					}
					onOnes = !onOnes;
				}
			}

         string result = new string(temp);
         if (NegBinaryToLong(result) != plValue)
            throw new Exception("Neg Binary Conversion Failed");
			return result;
		}
	}
}
