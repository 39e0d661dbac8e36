/*
 * Converts between integers and strings of '0' and '1' characters, most significant bit first, and
 * also to and from hex digits, signed values, bool and numeric text. Fixed-width output pads with
 * zeros on the left or drops the leftmost bits, and bit index 0 is the rightmost character. The
 * methods build on each other: hex goes through the nibble tables, two's complement inverts, adds
 * one through StringBinaryToLong and re-renders with LongToBinaryString, and AnyStringToInt routes
 * "0x" and "0b" prefixes to those parsers. Bad input mostly yields 0, -377 or "X" markers;
 * AnyStringToInt throws instead.
 */
using System;



namespace RapidHDL
	{
	/// <summary>
	/// All sorts of conversion functions.
	/// </summary>
	public class Conversion
		{
		//ctor
		public Conversion()
			{}

		//***************************************************
		//***************************************************
		/// <summary>
		/// Converts an unsigned int to a binary string.
		/// </summary>
		/// <param name="piInputInt">The integer number to convert.</param>
		/// <param name="piLength">0 to do no formating on the binary string, else 
		/// it will be out put with a fixed length by truncating the most 
		/// significant bits or padding the left with 0's.</param>
		/// <returns>String of binary 1's and 0's.</returns>
		public static string UIntToBinaryString(uint piInputInt, int piLength)
			{          //convert to binary string
			// Repeated division by 2: each remainder is the next bit and is prepended, so 6 gives
			// "0", then "10", then "110". Zero yields "0".
			string sBinStr;
			uint midresult=piInputInt/2;
			uint remainder=piInputInt%2;
			if(remainder==1) sBinStr="1";
			else sBinStr="0";

			while(midresult!=0)
				{
				remainder=midresult % 2;
				midresult=midresult/2;
				if(remainder==0) sBinStr="0"+sBinStr;
				else sBinStr="1"+sBinStr;
				}
            // With piLength 4, "110" becomes "0110". With piLength 2, the padded string is cut
            // from the right to "10".
            if(piLength!=0) 
                {
                sBinStr = sBinStr.PadLeft(piLength, '0');
                return sBinStr.Substring(sBinStr.Length - piLength, piLength);
                }
			return sBinStr;
			}

		//***************************************************
		/// <summary>
		/// Converts an integer to a binary string.
		/// </summary>
		/// <param name="piInputInt">The integer number to convert.</param>
		/// <param name="piLength">0 to do no formating on the binary string, else 
		/// it will be out put with a fixed length by truncating the most 
		/// significant bits or padding the left with 0's.</param>
		/// <returns>String of binary 1's and 0's.</returns>
		public static string IntToBinaryString(int piInputInt, int piLength)
			{          //convert to binary string
			// Negative values are reinterpreted as uint, so their 32-bit two's complement pattern
			// is formatted: -1 with piLength 4 gives "1111".
			if (piInputInt<0) return UIntToBinaryString((uint)piInputInt, piLength);
			string sBinStr;
			int midresult=piInputInt/2;
			int remainder=piInputInt%2;
			if(remainder==1) sBinStr="1";
			else sBinStr="0";

			while(midresult>0)
				{
				remainder=midresult % 2;
				midresult=midresult/2;
				if(remainder==0) sBinStr="0"+sBinStr;
				else sBinStr="1"+sBinStr;
				}

			if(piLength!=0) 
				{
				sBinStr=sBinStr.PadLeft(piLength,'0');
				return sBinStr.Substring(sBinStr.Length-piLength,piLength);
				}
			return sBinStr;
			}
		

		//***************************************************
		//***************************************************
		public static string SelectBinarySubset(string psBinary, int piStartBit, int piEndBit, bool pbPadLeft)
			{
			string s;
			int start=piStartBit;
			int end=piEndBit;
			// Start and end bits may be given in either order.
			if (start>end)
				{
				end=piStartBit;
				start=piEndBit;
				}
			// Bits are numbered from the right. For "110100" with bits 3 to 1, siglen is 3, len is
			// 5 and offset is 2, so Substring(2,3) returns "010".
			int siglen=end-start+1;
			int len=psBinary.Length-start;
			if((psBinary.Length==siglen)&&(len==1))
				return psBinary;
			int offset=len-siglen;

			// A start bit at or beyond the string length selects nothing and returns an empty
			// string.
			if(len<1)
				{
				return "";
				}
			// When the requested top bit lies past the left end, only the available bits are
			// taken: "101" with bits 4 to 1 gives "10", padded to "0010" when pbPadLeft is set.
			if(offset<0)
				{
				s=psBinary.Substring(0,siglen+offset);
				if (pbPadLeft) s=s.PadLeft(siglen,'0');
				}
			else
				{
				s=psBinary.Substring(offset,siglen);
				}
			return s;
			}
		//***************************************************
		//***************************************************
		public static bool IsNumeric(string psTest)
			{
			double d;
			// Accepts anything double.TryParse accepts under the current culture, so decimals and
			// exponents count as numeric.
			return double.TryParse(psTest,out d);
			}

		//***************************************************
		//***************************************************
		public static int MinBitWidth(int iSize)
			{
			// Length of the unpadded binary form: 5 gives "101" and so 3, 8 gives 4, and 0 gives
			// 1.
			return IntToBinaryString(iSize).Length;
			}

		//***************************************************
		//***************************************************
		public static int StringToInt(string psValue)
			{
			int i;
			try
				{
				// Trim runs inside the try, so a null string ends in the catch and returns 0, as
				// does any text that Convert.ToInt32 rejects.
				i=System.Convert.ToInt32(psValue.Trim());
				}
			catch
				{
				i=0;
				}
			return i;
			}

		//***************************************************
		//***************************************************
		public static string ReverseString(string psValue)
			{
			char[] v=psValue.ToCharArray();
			System.Array.Reverse(v);
			return new string(v);
			}

		//****************************************************
		//****************************************************
		public static string CodeOneHot(int piValue, int piWidth)
			{
			// Values past the top bit give all zeros. Otherwise a '1' is inserted into piWidth-1
			// zeros so that bit piValue, counted from the right, is set. Value 2 with width 4
			// inserts at index 1 of "000", giving "0100".
			if(piValue>piWidth-1) return new string('0',piWidth);
			string s;
			s=new string('0',piWidth-1);
			s=s.Insert(piWidth-piValue-1,"1");
			return s;
			}


		//****************************************************
		//****************************************************
		public static string Left(string psInput, int piLen)
			{
			// Both Left and Right return the whole input when it is not longer than piLen.
			if(psInput.Length<=piLen) return psInput;
			return psInput.Substring(0,piLen);
			}

		//****************************************************
		//****************************************************
		public static string Right(string psInput, int piLen)
			{
			if(psInput.Length<=piLen) return psInput;
			return psInput.Substring(psInput.Length-piLen,piLen);
			}

		//****************************************************
		//****************************************************
		public static string StringBinaryToHex(string psInput)
			{
			string sHex="";
			string sNibble="";
			string sBinary=psInput;
			do
				{
				// Walks four bits at a time from the right, so a short leading group still becomes
				// one digit. "101101" gives "D" then "2", which is "2D". An empty input yields
				// "0".
				sNibble=Right(sBinary,4);
				if(sBinary.Length>4) sBinary=Left(sBinary,sBinary.Length-4);
				else sBinary="";
				sHex=StringBinaryNibbleToHexChar(sNibble)+sHex;
				}while(sBinary.Length>0);
			return sHex;
			}

		//****************************************************
		//****************************************************
		public static string StringHexToBinary(string psInput)
			{
			string sDigit="";
			string sBin="";
			string sHex=psInput;
			do
				{
				// Takes one hex digit at a time from the right and expands each to four bits, so
				// "2D" gives "00101101".
				sDigit=Right(sHex,1);
				if(sHex.Length>1) sHex=Left(sHex,sHex.Length-1);
				else sHex="";
				sBin=StringHexNibbleToBinary(sDigit)+sBin;
				}while(sHex.Length>0);
			return sBin;
			}

		//****************************************************
		//****************************************************
		public static string StringBinaryNibbleToHexChar(string psBinary)
			{
			string sStr;
			sStr=psBinary;
			// Only the rightmost four bits are used. Shorter groups such as "10" are read as their
			// value, 2.
			if(sStr.Length>4) sStr=Right(sStr,4);
			int iValue=StringBinaryToInt(sStr);
			if(iValue<10) return iValue.ToString();
			else
				{
				switch(iValue)
					{
					case 10: return "A";
					case 11: return "B";
					case 12: return "C";
					case 13: return "D";
					case 14: return "E";
					case 15: return "F";
					}
				}
			return "X";
			}

		//****************************************************
		//****************************************************
		public static string StringHexNibbleToBinary(string psHex)
			{
			// Only upper-case digits are in the table. Anything else, including lower-case a to f,
			// maps to "XXXX".
			switch(Right(psHex,1))
				{
				case "0": return "0000";
				case "1": return "0001";
				case "2": return "0010";
				case "3": return "0011";
				case "4": return "0100";
				case "5": return "0101";
				case "6": return "0110";
				case "7": return "0111";
				case "8": return "1000";
				case "9": return "1001";
				case "A": return "1010";
				case "B": return "1011";
				case "C": return "1100";
				case "D": return "1101";
				case "E": return "1110";
				case "F": return "1111";
				}
			return "XXXX";
			}

		//****************************************************
		//****************************************************
		public static long StringBinaryToSignedLong(string psBinary)
			{
			// A leading '0' is read as positive. Otherwise the magnitude comes from the two's
			// complement: "1011" inverts and increments to "0101", so the result is -5.
			if(Left(psBinary,1)=="0")
				return StringBinaryToLong(psBinary);
			
			string sTemp=StringBinaryTwosComp(psBinary,psBinary.Length);
			return StringBinaryToLong(sTemp)*-1;
			}

		//****************************************************
		//****************************************************
		public static string SignedLongToBinaryString(long plSigned, int piLength)
			{
			// Negatives are encoded as the two's complement of their magnitude: -5 at width 4
			// becomes "0101", then "1011".
			if(plSigned>=0) return LongToBinaryString(plSigned,piLength);
			string sTemp=LongToBinaryString(plSigned*-1,piLength);
			return StringBinaryTwosComp(sTemp,piLength);
			}

		//****************************************************
		//****************************************************
		public static int StringBinaryToInt(string psBinary)
			{
			// The long is narrowed in the default unchecked context, keeping its low 32 bits, so
			// 32 ones becomes -1.
			return (int)StringBinaryToLong(psBinary);
			}

		//****************************************************
		//****************************************************
		public static long StringBinaryToLong(string psBinary)
			{
			long plLen=psBinary.Length;
			long plTemp=0;
			for(long i=0;i<plLen;i++)
				{
				// The character at position plLen-i-1 carries weight 2^i, so the rightmost
				// character is bit 0. Any character other than '0' or '1' stops the loop and
				// returns -377.
				if(psBinary.Substring((int)(plLen-i-1),1)=="1")
					plTemp+=(long)System.Math.Pow(2,i);
				else
					if (psBinary.Substring((int)(plLen-i-1),1)!="0")
					{
					return -377;
					}
				}
			return plTemp;
			}

		//****************************************************
		//****************************************************
		public static long TwosComplementLong(long plInput, int piLength)
			{
			string sTemp=LongToBinaryString(plInput,piLength);
			sTemp=StringBinaryTwosComp(sTemp,piLength);
			return StringBinaryToLong(sTemp);
			}

		//****************************************************
		//****************************************************
		public static int TwosComplement(int piInput, int piLength)
			{
			// Returns the value of the negated bit pattern at piLength bits: 5 at width 4 gives
			// "0101", then "1011", which is 11.
			string sTemp=IntToBinaryString(piInput,piLength);
			sTemp=StringBinaryTwosComp(sTemp,piLength);
			return StringBinaryToInt(sTemp);
			}

		//****************************************************
		//****************************************************
		public static string StringBinaryTwosComp(string psBinary, int piLength)
			{
			string sTemp=psBinary;
			string sNew="";
			int binlen=psBinary.Length;
			if(binlen<piLength)
				{
				sTemp=new string('0',piLength)+sTemp;
				sTemp=Right(sTemp,piLength);
				}
			// Each of the first binlen characters is inverted. Then one is added to the numeric
			// value, and the sum is re-rendered at piLength bits, dropping any carry beyond that
			// width. "0000" becomes "1111", then 16, then "0000".
			for(int i=0;i<binlen;i++)
				{
				if(sTemp.Substring(i,1)=="1")
					sNew+="0";
				else
					sNew+="1";
				}
			long plTemp=StringBinaryToLong(sNew);
			plTemp+=1;
			return LongToBinaryString(plTemp,piLength);
			}

		//***************************************************
		//***************************************************
		public static string LongToBinaryString(long plInputLong, int piLength)
			{          //convert to binary string
			string sBinStr;
			// Same division loop as IntToBinaryString, but on long, so values above the int range
			// keep all their bits.
			long midresult=plInputLong/2;
			long remainder=plInputLong%2;
			if(remainder==1) sBinStr="1";
			else sBinStr="0";

			while(midresult>0)
				{
				remainder=midresult % 2;
				midresult/=2;
				if(remainder==0) sBinStr="0"+sBinStr;
				else sBinStr="1"+sBinStr;
				}
            if(piLength!=0)
                {
                sBinStr = sBinStr.PadLeft(piLength, '0');
                return sBinStr.Substring(sBinStr.Length - piLength, piLength);
                }
			return sBinStr;
			}
		//***************************************************
		//***************************************************
		public static string IntToBinaryString(int piInputInt)
			{          //convert to binary string
			// Unformatted form: piLength 0 skips padding and truncation.
			return IntToBinaryString(piInputInt,0);
			}

		//****************************************************
		//****************************************************
		public static long StringBinaryToLong(string psBinary, int piLength)
			{
			long plLen=psBinary.Length;
			long plTemp=0;
			for(long i=0;i<plLen;i++)
				{
				if(psBinary.Substring((int)(plLen-i-1),1)=="1")
					plTemp+=(long)System.Math.Pow(2,i);
				else
					if (psBinary.Substring((int)(plLen-i-1),1)!="0")
					{
					return -377;
					}
				}
			return plTemp;
			}
        //---- BOOL Conversion
        public static bool StringBinaryToBool(string psBinary)
        {
            // False only when every character is '0'. An empty string also gives false, and any
            // other content, even non-binary text, gives true.
            string sZero = new string('0', psBinary.Length);
            if (sZero == psBinary) return false;
            return true;
        }

		//****************************************************
		//****************************************************
		public static string StringBinaryFormat(string psBinary, string psFormatCode)
			{
			// Only the first letter of the code counts, ignoring case: "s" is signed, "h" hex, "b"
			// bool and "u" unsigned. An empty or other code returns the string unchanged.
			switch(Left(psFormatCode.ToUpper(),1))
				{
				case "S": 
					return StringBinaryToSignedLong(psBinary).ToString();
				case "H":
					return StringBinaryToHex(psBinary);
                case "B":
                    return StringBinaryToBool(psBinary).ToString();
				case "U": 
					return StringBinaryToLong(psBinary).ToString();
				default: 
					return psBinary;
				}
			}


		//***************************************************
		//***************************************************
		public static long StringToLong(string psValue)
			{
			long plVal;
			try
				{
				// Trim and parse both sit in the try, so null or unparsable text gives 0.
				plVal=System.Convert.ToInt64(psValue.Trim());
				}
			catch
				{
				plVal=0;
				}
			return plVal;
			}

		//************************************************************
		//************************************************************
		public static void UIntToShorts(uint piIn, ref ushort psHigh, ref ushort psLow)
			{
			// Splits into 16-bit halves: 0x12345678 gives high 0x1234 and low 0x5678. ShortsToUInt
			// below joins them back.
			psHigh=(ushort)((piIn>>16)&0xFFFF);
			psLow=(ushort)(piIn&0xFFFF);
			}

		//************************************************************
		//************************************************************
		public static uint ShortsToUInt(ushort psHigh, ushort psLow)
			{
			return ((uint)psHigh<<16)|psLow;
			}

		//************************************************************
		//************************************************************
		public static bool IsAnyStringNumeric(string psValue)
			{
			try
				{
				// True exactly when AnyStringToInt does not throw for this text.
				int iDummy=AnyStringToInt(psValue);
				}
			catch (System.Exception)
				{
				return false;
				}
			return true;
			}


		//************************************************************
		//************************************************************
		public static int AnyStringToInt(string psValue)
			{
			string sUpperValue=psValue.Trim().ToUpper();
			// Plain numbers go through IsNumeric and StringToInt first. Only text that fails
			// double parsing is checked for a prefix.
			if (IsNumeric(psValue)) return StringToInt(psValue);
			// A prefixed value needs a two-character prefix and at least one digit, so "0x" alone
			// throws.
			if (sUpperValue.Length<3) throw new System.Exception(psValue+" is not numeric.");
			string prefix=sUpperValue.Substring(0,2);
			string sVal=sUpperValue.Substring(2,sUpperValue.Length-2);
			if (prefix=="0X")
				{//hex
				// Hex digits A to F are swapped for '1' so that IsNumeric can test the rest.
				// "0x1F" checks "11", then converts through binary "00011111" to 31.
				string test=sVal.Replace('A','1');
	            test=test.Replace('B','1');
	            test=test.Replace('C','1');
	            test=test.Replace('D','1');
	            test=test.Replace('E','1');
	            test=test.Replace('F','1');
				if (!IsNumeric(test)) throw new System.Exception(psValue+" is not numeric.");
				return StringBinaryToInt(StringHexToBinary(sVal));
				}
			else if (prefix=="0B")
				{//binary
				if (!IsNumeric(sVal)) throw new System.Exception(psValue+" is not numeric.");
				// IsNumeric alone would pass decimal digits, so 2 to 9 are rejected here. "0b101"
				// gives 5.
				if (sVal.IndexOfAny(new char[]{'2','3','4','5','6','7','8','9'})>-1)
					{
					throw new System.Exception(psValue+" is not numeric.");
					}
				return StringBinaryToInt(sVal);
				}
			else throw new System.Exception(psValue+" is not numeric.");
			}
		}
	}
