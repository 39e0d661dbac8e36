/*
 * Two hashtables map names to integer codes and codes back to names, and AddCode keeps them in
 * step. The string overload parses a binary string into the code, and GetCodeBinary formats a
 * stored code at a given width.
 */
using System.Collections;
using System.Diagnostics;

namespace RapidHDL
{
    public class EncodeMap
    {
        private Hashtable htMapByCode = new Hashtable();
        private Hashtable htMapByName = new Hashtable();

        /// <summary>
        /// Returns the smallest non-negative code not yet used: with codes 0, 1 and 3 taken it
        /// returns 2.
        /// </summary>
        public int GetUnusedKey()
        {
            int iNextUnusedKey = 0;
            while (htMapByCode.ContainsKey(iNextUnusedKey)) iNextUnusedKey++;
            return iNextUnusedKey;
        }


        public void AddCode(string psName)
        {
            AddCode(psName, GetUnusedKey());
        }



        public void AddCode(string psName, int piCode)
        {
            // A duplicate still reaches Hashtable.Add after Debug.Fail, and Add throws on a key
            // already present.
            if (htMapByName.ContainsKey(psName)) Debug.Fail(psName + " is already part of the encode map");
            if (htMapByCode.ContainsKey(piCode)) Debug.Fail("Code " + piCode.ToString() +
                 " is already part of the encode map");

            htMapByCode.Add(piCode, psName);
            htMapByName.Add(psName, piCode);
        }

        public void AddCode(string psName, string psBinaryCode)
        {
            AddCode(psName, RapidHDL.Conversion.StringBinaryToInt(psBinaryCode));
        }


        public int GetCode(string psName)
        {
            if (!htMapByName.ContainsKey(psName)) Debug.Fail(psName + " is not part of the encode map");
            return (int)htMapByName[psName];
        }

        public string GetCodeBinary(string psName, int piWidth)
        {
            return RapidHDL.Conversion.IntToBinaryString(GetCode(psName), piWidth);
        }


    }
}
