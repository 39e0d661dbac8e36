/*
 * Static helpers shared across the library: string repetition and delimiter splitting, width
 * comparison of node vectors, tying off unconnected bits of a node vector, path and console
 * formatting, and a platform check. SinkExtraBits and SourceExtraBits both count the nodes that
 * need attention, build one component of exactly that width, then connect those nodes to its bits
 * in the same order.
 */
using System;
using System.Diagnostics;
using System.Collections;

namespace RapidHDL
{
	/// <summary>
	/// Utility contains methods that are not particular to any one field, but 
	/// still useful for logic simulation applications.
	/// </summary>
	public class Utility
	{
		public Utility()
		{
		}

        /// <summary>
        /// Repeat the string pnBase a defined number of times.  Typically
        /// used to populate spaces or zeros
        /// </summary>
        /// <param name="poBaseString">string to repeat</param>
        /// <param name="piRepeat">the number of copies or repeats</param>
        /// <returns>the replicated string</returns>
        public static string StringRepeat(string poBaseString, int piRepeat)
        {
            string lsResult = "";
            // A one-character base uses PadLeft, which throws ArgumentOutOfRangeException for a
            // negative count. Longer bases loop, so StringRepeat("ab", 3) is "ababab" and a
            // negative count gives an empty string.
            if (poBaseString.Length == 1) return lsResult.PadLeft(piRepeat, poBaseString[0]);
            for (int li = 0; li < piRepeat; li++)
            {
                lsResult = lsResult + poBaseString;
            }
            return (lsResult);
        }


        /// Returns the maximum number of Nodes in nnNodeVectorA.Nodes
        /// and nnNodeVectorB.Nodes 
        /// <param name="pnNodeVectorA">the first NodeVector</param>
        /// <param name="pnNodeVectorB">the second NodeVector</param>
        /// <returns></returns>
        public static int WidestNodeVector (NodeVector pnNodeVectorA, NodeVector pnNodeVectorB)
        {
            if (pnNodeVectorA.Nodes.Count > pnNodeVectorB.Nodes.Count)
                return pnNodeVectorA.Nodes.Count;
            return pnNodeVectorB.Nodes.Count;
        }

        public static string StringTakeRightFromEnd(string psString, char pcDelimit)
        {
            // Returns the text after the last delimiter: "a.b.c" with '.' gives "c", and a string
            // with no delimiter gives an empty string.
            string[] lsstrResult = psString.Split(pcDelimit);
            if(lsstrResult.Length <= 1) return("");
            return(lsstrResult[lsstrResult.Length-1]);
        }

        public static string StringTakeLeftFromEnd(string psString, char pcDelimit)
        {
            string[] lsstrResult = psString.Split(pcDelimit);
            if (lsstrResult.Length == 0) return ("");
            if (lsstrResult.Length == 1) return (lsstrResult[0]);
            // Drops the last part and its delimiter, so "a.b.c" gives "a.b"; with no delimiter the
            // whole string comes back.
            return (psString.Substring(0, psString.Length - lsstrResult[lsstrResult.Length-1].Length-1));
        }

        public static string StringTakeLeftFromStart(string psString, char pcDelimit)
        {
            // Returns the text before the first delimiter, such as "a" for "a.b.c", or the whole
            // string when the delimiter is absent.
            string[] lsstrResult = psString.Split(pcDelimit);
            if (lsstrResult.Length == 0) return ("");
            return (lsstrResult[0]);
        }

        public static string StringTakeRightFromStart(string psString, char pcDelimit)
        {
            string[] lsstrResult = psString.Split(pcDelimit);
            if (lsstrResult.Length <= 1) return ("");
            // Skips the first part and its delimiter, so "a.b.c" gives Substring(2, 3), which is
            // "b.c".
            return (psString.Substring(lsstrResult[0].Length + 1, psString.Length - lsstrResult[0].Length - 1));
        }

        public static void SinkExtraBits(Component poComponent, NodeVector poNodeVector)
        {
            int liNumUnsinkedNodes = 0;

            foreach (Node loNode in poNodeVector.Nodes)
            {
                // A node needs a sink when its net has no sink nodes, and this count sets the
                // width of the terminator.
                if (loNode.Net.SinkNodes.Count == 0)
                {
                    liNumUnsinkedNodes++;
                }
            }
            if (liNumUnsinkedNodes == 0) return;

            SignalTerminator loSignalTerminator = new SignalTerminator(
                            poComponent,
                            poNodeVector.Name + "_terminate",
                            liNumUnsinkedNodes);

            liNumUnsinkedNodes = 0;
            // The second pass repeats the same test, so the i-th unsinked node meets terminator
            // input i.
            foreach (Node loNode in poNodeVector.Nodes)
            {
                if (loNode.Net.SinkNodes.Count == 0)
                {
                    loNode.Net.Connect(loSignalTerminator.InputNodes[liNumUnsinkedNodes].Net);
                    liNumUnsinkedNodes++;
                }
            }

        }


        public static void SourceExtraBits(
            Component poComponent,
            NodeVector poNodeVector,
            NodeState pnsConstantValue)
        {
            int liNumUnsourcedNodes = 0;

            foreach (Node loNode in poNodeVector.Nodes)
            {
                if (loNode.Net.SourceNodes.Count == 0)
                {
                    liNumUnsourcedNodes++;
                }
            }
            if (liNumUnsourcedNodes == 0) return;

            char cConstant;
            switch (pnsConstantValue)
            {
                case NodeState.High:
                    cConstant = '1';
                    break;
                case NodeState.Low:
                    cConstant = '0';
                    break;
                case NodeState.Tri:
                    cConstant = 'z';
                    break;
                case NodeState.Undefined:
                    cConstant = 'x';
                    break;
                default:
                    // Any other state falls back to 'x', and Debug.Fail reports it in debug
                    // builds.
                    cConstant = 'x';
                    Debug.Fail("Unexpected constant input to SourceExtraBits");
                    break;
            }
            // The string has one character per unsourced node; for example, three nodes with
            // NodeState.Low give "000".
            string lsValue = new String(cConstant, liNumUnsourcedNodes);

            Constant loConstant = new Constant(poComponent, poNodeVector.Name + "_extra_bits",lsValue);
            liNumUnsourcedNodes = 0;
            foreach (Node loNode in poNodeVector.Nodes)
            {
                if (loNode.Net.SourceNodes.Count == 0)
                {
                    loNode.Net.Connect(loConstant.OutputNodes[liNumUnsourcedNodes].Net);
                    liNumUnsourcedNodes++;
                }
            }
            
        }

        public static string NormalizePath(string psPath)
        {
            // An empty path throws IndexOutOfRangeException, because index -1 is read.
            if (psPath[psPath.Length - 1] != '\\') return psPath + "\\";
            return (psPath);
        }

        public static void Print(string psValue, int piIndent)
        {
            // Each indent level adds three spaces, so level 2 prints six spaces before the text.
            Console.WriteLine(new string(' ',piIndent * 3) + psValue);
        }

        public static void Print(string psValue)
        {
            Print(psValue, 0);
        }

        public static object GetFirstHashtableKey(Hashtable poHT)
        {
            // Returns whichever key the Hashtable enumerates first, or null for an empty table.
            foreach (object loObject in poHT.Keys)
            {
                return loObject;
            }
            return null;
        }

        public static bool IsUnix()
        {
            // The raw PlatformID number is compared, so any value other than 4 or 128 returns
            // false.
            int p = (int)System.Environment.OSVersion.Platform;
            if ((p == 4) || (p == 128)) return true; // Unix
            return false;
        }

        public static string ReduceSpaces(string psValue)
        {
            string lsTemp = psValue.Trim();
            // Runs of spaces are halved on each pass: "a    b" with four spaces becomes "a  b" and
            // then "a b". Tabs are left as they are.
            while (lsTemp.Contains("  "))
            {
                lsTemp = lsTemp.Replace("  "," ");
            }
            return (lsTemp.Trim());
        }

        public static int Count(string psValue, string psSearchFor)
        {
            int liCount = 0;
            int liIndex = 0;
            int liPos = 0;

            liPos = psValue.IndexOf(psSearchFor,liIndex);
                while (liPos >= 0)
                {
                    liCount++;
                    // The next search starts one character after the last match, so overlapping
                    // matches are counted; for example, Count("aaa", "aa") is 2.
                    liIndex = liPos + 1;
                    liPos = psValue.IndexOf(psSearchFor, liIndex);
                }
            return(liCount);
        }



    }
}
