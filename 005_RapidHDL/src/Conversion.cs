/*
 * Static conversions between numbers and strings of '0' and '1' characters, where bit 0 is the
 * rightmost character, plus hex text and the text forms of signal formats. StringFormatToBinary
 * turns user text into a bit string of a signal's width, and StringBinaryFormat turns a bit string
 * back into text. Both choose their branch by the first letter of a format code, which
 * SignalFormatToCode supplies. Many helpers build on LongToBinaryString, StringBinaryToLong and
 * StringBinaryTwosComp. Bad input mostly yields a marker value or 0, while AnyStringToInt throws
 * on text it cannot read. No state is shared between calls.
 */
using System;
using System.Diagnostics;
using System.Collections;

namespace RapidHDL
{
    public class Conversion
    {
        /// <summary>
        /// Tag in bits 15:14 of a word read from the card: the low and high data words, then the
        /// word that completes the packet.
        /// </summary>
        public enum PacketIdTypes
        {
            DataLow = 1,
            Data = 3
        }

        public Conversion()
        {
        }

        /// <summary>
        /// Builds the string from the lowest bit upward by repeated division by 2. With a nonzero
        /// piLength it pads with zeros on the left and keeps only the rightmost piLength
        /// characters. Example: 5 with length 4 gives "0101", with length 2 gives "01", and with
        /// length 0 gives "101". Zero gives "0".
        /// </summary>
        public static string UIntToBinaryString(UInt32 piInputInt, int piLength)
        {
            string sResult;

            UInt32 iQuot,iReminder;
            iQuot=piInputInt / 2;
            iReminder=piInputInt % 2;
            if(iReminder==1)
                sResult="1";
            else
                sResult="0";

            while(iQuot!=0)
            {
                iReminder=iQuot%2;
                iQuot=iQuot/2;
                if(iReminder==0)
                    sResult="0"+sResult;
                else
                    sResult="1"+sResult;
            }
            if(piLength!=0)
            {
                sResult=sResult.PadLeft(piLength,'0');
                return(sResult.Substring(sResult.Length-piLength,piLength));
            }
            else
                return(sResult);

        }

        public static string IntToBinaryString(int piInputInt, int piLength)
        {
            // A negative value is reinterpreted as its 32-bit two's complement pattern, so -1 with
            // length 4 gives "1111", and with length 0 it gives 32 ones.
            if (piInputInt < 0) return UIntToBinaryString((UInt32)piInputInt,piLength);

            string sResult;
            int iQuot, iReminder;
            iQuot = piInputInt / 2;
            iReminder = piInputInt % 2;
            if (iReminder == 1)
                sResult = "1";
            else
                sResult = "0";

            while (iQuot > 0)
            {
                iReminder = iQuot % 2;
                iQuot = iQuot / 2;
                if (iReminder == 0)
                    sResult = "0" + sResult;
                else
                    sResult = "1" + sResult;
            }
            if (piLength != 0)
            {
                sResult = sResult.PadLeft(piLength, '0');
                return (sResult.Substring(sResult.Length - piLength, piLength));
            }
            else
                return (sResult);

        }

        /// <summary>
        /// Concatenates each vector's bit string in the Hashtable's enumeration order.
        /// AssignNodeVectorsFromString walks the same order, so a string from here lines up with it
        /// only for the same unchanged table.
        /// </summary>
        public static string NodeVectorsToString(Hashtable poNodeVectors)
        {
            string sResult = "";

            foreach (NodeVector nv in poNodeVectors.Values)
            {
                sResult += nv.NodeVectorAsString;
            }
            return sResult;
        }


        /// <summary>
        /// Each vector takes the next nv.Size characters. Example: vectors of size 3 and 2, in
        /// table order, given "10110" receive "101" and "10". A length mismatch is reported through
        /// Debug.Fail before any assignment.
        /// </summary>
        public static void AssignNodeVectorsFromString(Hashtable poNodeVectors, string psValue)
        {
            int iChar = 0;

            if (NodeVectorsCountNodes(poNodeVectors) != psValue.Length)
                Debug.Fail("NodeVectors size doesn't match string size");

            foreach (NodeVector nv in poNodeVectors.Values)
            {
                nv.NodeVectorAsString = psValue.Substring(iChar, nv.Size);
                iChar += nv.Size;
            }
        }

        public static int NodeVectorsCountNodes(Hashtable poNodeVectors)
        {
            int iCount = 0;

            foreach (NodeVector nv in poNodeVectors.Values)
            {
                iCount += nv.Nodes.Count;
            }
            return iCount;
        }

        /// <summary>
        /// Bit 0 is the rightmost character, and the start and end bits may be given in either
        /// order. Example: "110101" with bits 1 to 3 gives "010". A range starting beyond the width
        /// gives "". A range running past the left end returns the bits that exist, zero-padded to
        /// the full range when pbPadLeft is set: "101" with bits 1 to 4 gives "10", or "0010" with
        /// padding.
        /// </summary>
        public static string SelectBinarySubset(string psBinary, int piStartBit, int piEndBit, bool pbPadLeft)
        {
            string sResult;
            int iStart = piStartBit;
            int iEnd = piEndBit;

            if (iStart > iEnd)
            {
                iEnd = piStartBit;
                iStart = piEndBit;
            }

            int iLength = (iEnd - iStart) + 1;
            // iFromStartBit counts the characters from the left end through the start bit, and the
            // slice ends there.
            int iFromStartBit = psBinary.Length - iStart;

            if (psBinary.Length == iLength && iFromStartBit == 1)
                return psBinary;		// just return one bit

            int iEndTrim = iFromStartBit - iLength;

            if (iFromStartBit < 1)
            {
                return "";		// start bit is greater than width, return ""
            }
            else if (iEndTrim < 0)
            {	// start bit selects extra bits at end, return just existing bits
                sResult = psBinary.Substring(0, iLength + iEndTrim);
                if (pbPadLeft)
                    sResult = sResult.PadLeft(iLength, '0');
            }
            else
            {
                sResult = psBinary.Substring(iEndTrim, iLength);
            }

            return sResult;
        }

        /// <summary>
        /// Accepts anything double.TryParse accepts for the current culture, such as "1.5", so a
        /// true result does not promise that an integer conversion will succeed.
        /// </summary>
        public static bool IsNumeric(string psTest)
        {
            double pdTemp;
            return double.TryParse(psTest, out pdTemp);
        }

        /// <summary>
        /// Returns the number of bits needed to write iSize: 8 gives "1000", so 4. Zero gives 1,
        /// and a negative value gives 32 through the unsigned path.
        /// </summary>
        public static int MinBitWidth(int iSize)
        {
            return IntToBinaryString(iSize).Length;
        }

        // =======================================================================================
        // convert a string to an int32 safely
        // =======================================================================================
        public static int StringToInt(string psValue)
        {
            int piReturn;
            // Any exception from trimming or conversion gives 0; this covers null input, text that
            // is not an integer and values outside the int range.
            try
            {
                piReturn = Convert.ToInt32(psValue.Trim());
            }
            catch
            {
                piReturn = 0;
            }

            return piReturn;
        }

        // =======================================================================================
        // build a string with the characters from psValue in reverse order
        // =======================================================================================
        public static string ReverseString(string psValue)
        {
            char[] acArray = psValue.ToCharArray();
            Array.Reverse(acArray);
            return new string(acArray);
        }

        // =======================================================================================
        // convert an int to a one hot binary string of a specified width
        // =======================================================================================
        public static string CodeOneHot(int piValue, int piWidth)
        {
            // The single '1' sits at bit piValue counted from the right: value 2 with width 4
            // gives "0100". A value past the top bit gives all zeros. A negative value puts the
            // insert index past the end, and Insert throws.
            if (piValue > piWidth - 1)
                return new string('0', piWidth);

            string sResult = new string('0', piWidth - 1);
            // Inserting one character into piWidth - 1 zeros gives exactly piWidth characters.
            sResult = sResult.Insert(piWidth - piValue - 1, "1");
            return sResult;
        }

        // =======================================================================================
        // Left - Return the left part of a string.
        // =======================================================================================
        public static string Left(string psInput, int piLen)
        {
            // A string no longer than piLen is returned whole, so asking for more characters than
            // exist does not throw.
            if (psInput.Length <= piLen)
                return psInput;
            else
                return psInput.Substring(0, piLen);
        }

        // =======================================================================================
        // Right - Return the right part of a string.
        // =======================================================================================
        public static string Right(string psInput, int piLen)
        {
            if (psInput.Length <= piLen)
                return psInput;
            else
                return psInput.Substring(psInput.Length - piLen, piLen);
        }

        // =======================================================================================
        // convert binary to hex
        // =======================================================================================
        public static string StringBinaryToHex(string psInput)
        {
            string sResult = "";
            string sNibble = "";
            string sInput = psInput;

            do
            {
                // Takes four bits at a time from the right, so a length that is not a multiple of
                // four leaves a short leftmost group that is read as its own value. Example:
                // "101101" splits into "1101" and "10", giving "2D". Empty input gives "0".
                sNibble = Right(sInput, 4);
                if (sInput.Length > 4)
                    sInput = Left(sInput, sInput.Length - 4);
                else
                    sInput = "";
                sResult = StringBinaryNibbleToHexChar(sNibble) + sResult;

            } while (sInput.Length > 0);

            return sResult;
        }

        // =======================================================================================
        // convert Hex to binary
        // =======================================================================================
        public static string StringHexToBinary(string psInput)
        {
            string sResult = "";
            string sNibble = "";
            string sInput = psInput;

            do
            {
                // Works one character at a time from the right, each becoming four bits, so "2F"
                // gives "00101111". A character that is not a hex digit becomes "XXXX", and empty
                // input also gives "XXXX".
                sNibble = Right(sInput, 1);
                if (sInput.Length > 1)
                    sInput = Left(sInput, sInput.Length - 1);
                else
                    sInput = "";
                sResult = StringHexNibbleToBinary(sNibble) + sResult;

            } while (sInput.Length > 0);

            return sResult;
        }

        // convert a 4 bit string to a hex char
        public static string StringBinaryNibbleToHexChar(string psBinary)
        {
            string sNibble = psBinary;
            if (sNibble.Length > 4)
                sNibble = Right(sNibble, 4);

            // Values 0 to 9 are printed as digits, and 10 to 15 map to A to F below.
            int iNibble = StringBinaryToInt(sNibble);

            if (iNibble < 10)
                return iNibble.ToString();

            switch (iNibble)
            {
                case 10:
                    return "A";
                case 11:
                    return "B";
                case 12:
                    return "C";
                case 13:
                    return "D";
                case 14:
                    return "E";
                case 15:
                    return "F";
            }

            return "X";
        }

        // convert a hex char to a 4 bit string
        public static string StringHexNibbleToBinary(string psHex)
        {
            // Only the last character is examined, upper-cased, so "a" and "A" both give "1010".
            switch (Right(psHex, 1).ToUpper())
            {
                case "0":
                    return "0000";
                case "1":
                    return "0001";
                case "2":
                    return "0010";
                case "3":
                    return "0011";
                case "4":
                    return "0100";
                case "5":
                    return "0101";
                case "6":
                    return "0110";
                case "7":
                    return "0111";
                case "8":
                    return "1000";
                case "9":
                    return "1001";
                case "A":
                    return "1010";
                case "B":
                    return "1011";
                case "C":
                    return "1100";
                case "D":
                    return "1101";
                case "E":
                    return "1110";
                case "F":
                    return "1111";
                default:
                    return "XXXX";
            }
        }


        // =======================================================================================
        // Convert a binary string to a signed long
        // =======================================================================================
        public static long StringBinaryToSignedLong(string psBinary)
        {
            // A leading '0' is read as positive. Anything else is treated as negative and read as
            // minus its two's complement. Example: "1110" complements to "0010", giving -2.
            if (Left(psBinary, 1) == "0")
                return StringBinaryToLong(psBinary);		// positive
            else
            {
                string sTemp;
                sTemp = StringBinaryTwosComp(psBinary, psBinary.Length);
                return StringBinaryToLong(sTemp) * -1;		// negative
            }
        }

        // =======================================================================================
        // Convert a signed long to a twos complement binary string
        // =======================================================================================
        public static string SignedLongToBinaryString(long plSigned, int piLength)
        {
            // A negative value is written as its magnitude and then complemented: -3 with length 4
            // becomes "0011" and then "1101".
            if (plSigned >= 0)
                return LongToBinaryString(plSigned, piLength);		// positive

            string sTemp = LongToBinaryString(plSigned * -1, piLength);		// negative
            return StringBinaryTwosComp(sTemp, piLength);
        }

        // =======================================================================================
        // Convert a 32 bit binary string to a 32 bit  unsigned int
        // =======================================================================================
        public static int StringBinaryToInt(string psBinary)
        {
            // The long result is cast to int, so a 32-character string of ones comes back as -1.
            return (int)StringBinaryToLong(psBinary);
        }

        // =======================================================================================
        // Convert a binary string to a long
        // =======================================================================================
        public static long StringBinaryToLong(string psBinary)
        {
            long iLength = psBinary.Length;
            long iSum = 0;
            long i;

            // Weights come from the right: "1011" gives 1 + 2 + 8 = 11. Reading stops at the first
            // character other than '0' or '1' and returns -377. Empty input gives 0.
            for (i = 0; i < iLength; i++)
            {
                if (psBinary.Substring((int)(iLength - i - 1), 1) == "1")
                    iSum += (long)System.Math.Pow(2, i);
                else if (psBinary.Substring((int)(iLength - i - 1), 1) != "0")
                {
                    return -377;
                }
            }

            return iSum;
        }


        // =======================================================================================
        // create twos compliment long of a signed long
        // =======================================================================================
        public static long TwosComplementLong(long plInput, int piLength)
        {
            // Returns the two's complement pattern read back as an unsigned value: 3 with length 4
            // becomes "0011", then "1101", giving 13.
            string sDummy = LongToBinaryString(plInput, piLength);
            sDummy = StringBinaryTwosComp(sDummy, piLength);
            return StringBinaryToLong(sDummy);
        }

        // =======================================================================================
        // create twos compliment long of a signed int
        // =======================================================================================
        public static int TwosComplement(int piInput, int piLength)
        {
            // For a negative input the 32-bit pattern is first cut to piLength: -3 with length 4
            // gives "1101", which complements to "0011", so the result is 3.
            string sDummy = IntToBinaryString(piInput, piLength);
            sDummy = StringBinaryTwosComp(sDummy, piLength);
            return StringBinaryToInt(sDummy);
        }

        // =======================================================================================
        // Convert any binary to twos compliment binary string
        // =======================================================================================
        public static string StringBinaryTwosComp(string psBinary, int piLength)
        {
            string sInvert = psBinary;
            string sOutput = "";

            int iInLength = psBinary.Length;
            // Shorter input is zero-extended to piLength. Longer input is inverted whole and cut
            // to piLength only at the end.
            if (iInLength < piLength)
            {
                sInvert = "".PadLeft(piLength, '0') + sInvert;
                sInvert = Conversion.Right(sInvert, piLength);
            }

            for (int i = 0; i < sInvert.Length; i++)
            {
                // Every character other than '1' becomes '1' in the inverted string.
                if (sInvert.Substring(i, 1) == "1")
                    sOutput += "0";
                else
                    sOutput += "1";
            }
            long lVal = StringBinaryToLong(sOutput);
            lVal++;

            // The one is added to the number, which is then written back at piLength bits, so a
            // carry out of the top is dropped. Example: "0000" inverts to "1111", plus one is 16,
            // and the result is "0000".
            return LongToBinaryString(lVal, piLength);
        }

        // =======================================================================================
        // Convert a 64 bit unsigned long to a binary String
        // =======================================================================================
        public static string LongToBinaryString(long plInputLong, int piLength)
        {
            string sResult;
            long iQuot, iReminder;
            iQuot = plInputLong / 2;
            iReminder = plInputLong % 2;
            if (iReminder == 1)
                sResult = "1";
            else
                sResult = "0";

            // Negative input skips this loop and yields "0", padded to piLength, which is why
            // SignedLongToBinaryString negates a value before calling here.
            while (iQuot > 0)
            {
                iReminder = iQuot % 2;
                iQuot = iQuot / 2;
                if (iReminder == 0)
                    sResult = "0" + sResult;
                else
                    sResult = "1" + sResult;
            }
            // A nonzero piLength pads the string and keeps only the low piLength bits: 10 with
            // length 3 gives "010".
            if (piLength != 0)
            {
                sResult = sResult.PadLeft(piLength, '0');
                return (sResult.Substring(sResult.Length - piLength, piLength));
            }
            else
                return (sResult);
        }

        // =======================================================================================
        //  Convert a 32 bit unsigned int to a binary String
        // =======================================================================================
        public static string IntToBinaryString(int piInputInt)
        {
            return IntToBinaryString(piInputInt, 0);
        }

        // =======================================================================================
        // Convert a binary string to a long only a fixed number of bits
        // =======================================================================================
        public static long StringBinaryToLong(string psBinary, int piLength)
        {
            long iLength = psBinary.Length;
            long iSum = 0;
            long i;

            // Only the rightmost piLength characters are read: "110101" with 3 reads "101", giving
            // 5.
            for (i = 0; i < iLength && i < piLength; i++)
            {
                if (psBinary.Substring((int)(iLength - i - 1), 1) == "1")
                    iSum += (long)System.Math.Pow(2, i);
                else if (psBinary.Substring((int)(iLength - i - 1), 1) != "0")
                {
                    return -377;
                }
            }

            return iSum;
        }

        // =======================================================================================
        // Convert a binary string to a bool by checking if all bits are zero
        // =======================================================================================
        public static bool StringBinaryToBool(string psBinary)
        {
            // Any character other than '0' counts as set, so only an all-zero or empty string is
            // false.
            string sZero = "".PadLeft(psBinary.Length, '0');

            if (sZero == psBinary)
                return false;
            else
                return true;
        }

        // =======================================================================================
        // Convert a binary string to a string of the correct format
        // =======================================================================================
        public static string StringBinaryFormat(string psBinary, SignalFormat psfFormat)
        {
            return StringBinaryFormat(psBinary, SignalFormatToCode(psfFormat));
        }

        public static string StringBinaryFormat(string psBinary, string psFormatCode)
        {
            // Only the first letter of the code matters and case is ignored, so "hex" works like
            // "H". "D", unknown codes and an empty code return the bits unchanged.
            string sTemp = Left(psFormatCode.ToUpper(), 1);

            switch (sTemp)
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

        public static long StringToLong(string psValue)
        {
            long ldReturn;
            try
            {
                ldReturn = Convert.ToInt64(psValue.Trim());
            }
            catch
            {
                ldReturn = 0;
            }

            return ldReturn;
        }

        public static string SignalFormatToCode(SignalFormat psFormat)
        {
            switch (psFormat)
            {
                case SignalFormat.Unsigned:
                    return "U";
                case SignalFormat.Signed:
                    return "S";
                case SignalFormat.Boolean:
                    return "B";
                case SignalFormat.Hex:
                    return "H";
                // Any other format maps to "D", which both format methods treat as raw bits.
                default:
                    return "D";
            }
        }

        /// <summary>
        /// Convert a SignalFormat and String to a Signal in a component where piLength is the length of the SIGNAL
        /// </summary>
        public static string StringFormatToBinary(string psFormat, SignalFormat psfFormat, int piLength)
        {
            return StringFormatToBinary(psFormat, SignalFormatToCode(psfFormat), piLength);
        }

        /// <summary>
        /// Convert a SignalFormat and String to a Signal in a component where piLength is the length of the SIGNAL
        /// </summary>
        public static string StringFormatToBinary(string psFormat, string psFormatCode, int piLength)
        {
            // With a nonzero piLength every branch returns exactly piLength characters. Signed or
            // unsigned text that IsNumeric accepts but that is not an integer, such as "1.5",
            // fails in StringToLong and becomes 0. Example: signed "-3" with length 4 gives
            // "1101".
            long ldLongValue = 0;
            string sRawBinary;
            string sNumericCode = Left(psFormatCode.ToUpper(), 1);

            switch (sNumericCode)
            {
                case "S":
                    if (IsNumeric(psFormat))
                        ldLongValue = StringToLong(psFormat);
                    else
                        ldLongValue = 0;

                    return SignedLongToBinaryString(ldLongValue, piLength);

                case "H":
                    // Hex digits are zero-extended to the signal width or cut to its low bits: "F"
                    // at width 6 gives "001111".
                    sRawBinary = StringHexToBinary(psFormat);
                    sRawBinary = "".PadLeft(piLength, '0') + sRawBinary;
                    return Right(sRawBinary, piLength);

                case "B":
                    // Text starting with "true", in any case, gives 1 and anything else gives 0,
                    // zero-extended to the width.
                    if (Left(psFormat.ToUpper(), 4) == "TRUE")
                        sRawBinary = "1";
                    else
                        sRawBinary = "0";

                    sRawBinary = "".PadLeft(piLength, '0') + sRawBinary;
                    return Right(sRawBinary, piLength);

                case "U":

                    if (IsNumeric(psFormat))
                        ldLongValue = StringToLong(psFormat);
                    else
                        ldLongValue = 0;

                    return LongToBinaryString(ldLongValue, piLength);
                default:		// format as Literal value
                    // A literal is extended with copies of its own first character, so "10" at
                    // width 4 gives "1110". Empty text is taken as "0".
                    sRawBinary = psFormat;
                    if (sRawBinary.Length == 0)
                        sRawBinary = "0";
                    sRawBinary = ("".PadLeft(piLength, sRawBinary[0])) + sRawBinary;
                    return Right(sRawBinary, piLength);
            }
        }

        // =======================================================================================
        // Converts a 32 bit unsigned in to 2 unsigned shorts
        // =======================================================================================
        public static void UIntToShorts(UInt32 piIn, ref UInt16 psHigh, ref UInt16 psLow)
        {
            // Example: 0x12345678 splits into high 0x1234 and low 0x5678, and ShortsToUInt puts
            // them back together.
            psHigh = (ushort)(piIn >> 16 & 0xFFFF);
            psLow = (ushort)(piIn & 0xFFFF);
        }

        // =======================================================================================
        // Converts 2 unsigned shorts in to a 32 bit unsigned int
        // =======================================================================================
        public static UInt32 ShortsToUInt(UInt16 psHigh, UInt16 psLow)
        {
            unchecked
            {
                return (((UInt32)psHigh) << 16) | psLow;
            }
        }

        public static bool IsAnyStringNumeric(string psValue)
        {
            try
            {
                // Returns true exactly when AnyStringToInt returns without throwing.
                int iDummy = AnyStringToInt(psValue);
            }
            catch
            {
                return false;
            }
            return true;

        }
        // if the passed in value is a number it returns an int for the string
        // if the value is a hex "0x03" or binary 0b1001 string value then an int value is returned
        public static int AnyStringToInt(string psValue)
        {
            string sUpperValue = psValue.Trim().ToUpper();

            // Plain numbers go straight to Convert.ToInt32, which throws for text such as "1.5"
            // even though IsNumeric accepts it. Prefixed text needs at least three characters,
            // with "0x" for hex and "0b" for binary, both case-insensitive. Example: "0x1F" gives
            // 31 and "0b101" gives 5; any other text throws.
            if (IsNumeric(psValue))
                return Convert.ToInt32(psValue.Trim());
            else if (sUpperValue.Length >= 3)
            {
                string sTest = sUpperValue.Substring(0, 2);
                string sHexBinary = sUpperValue.Substring(2, sUpperValue.Length - 2);
                if (sTest == "0X")
                {
                    // Mapping A to F to '1' lets IsNumeric check that the rest of the text is
                    // otherwise a number.
                    string sTestForHexChars = sHexBinary.Replace('A', '1').Replace('B', '1').Replace('C', '1').Replace('D', '1').Replace('E', '1').Replace('F', '1');
                    if (!IsNumeric(sTestForHexChars))
                        throw new Exception(psValue + " is not numeric.");
                    return StringBinaryToInt(StringHexToBinary(sHexBinary));

                }
                else if (sTest == "0B")
                {
                    if (!IsNumeric(sHexBinary))
                        throw new Exception(psValue + " is not numeric.");

                    // IsNumeric alone would let the digits 2 to 9 through, so they are rejected
                    // here.
                    if (sHexBinary.IndexOfAny("23456789".ToCharArray()) > -1)
                        throw new Exception(psValue + " is not numeric.");
                    return StringBinaryToInt(sHexBinary);

                }
                else
                    throw new Exception(psValue + " is not numeric.");
            }
            else
                throw new Exception(psValue + " is not numeric.");
        }

    }
}
