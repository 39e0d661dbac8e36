/*
 * Stores combinational truth tables keyed by binary input strings and decodes inputs against them,
 * with a case-insensitive lookup of named tables. Entries containing '*' are expanded into every
 * concrete row. Three special keys set the output for unmatched inputs: DEFAULT for fully defined
 * inputs, and DEFAULT-X*1 or DEFAULT-X*0 for inputs containing x. Decode falls back from an exact
 * match to these defaults, and finally to an all-x string.
 */
using System;
using System.Collections;
using System.Diagnostics;

namespace RapidHDL
{
    public class TruthTableCoordinator
    {
        private Hashtable oTruthTables;

        public TruthTableCoordinator()
        {
            oTruthTables = new Hashtable();
        }

        public TruthTable GetTruthTable(string psName)
        {
            if( oTruthTables.ContainsKey(psName.ToUpper()) )
                return (TruthTable)oTruthTables[psName.ToUpper()];
            return null;
        }
        
        private void CacheTruthTable(string psName, TruthTable poTruthTable)
        {
            oTruthTables.Add(psName, poTruthTable);
        }

    }

    public class TruthTable
    {
        private Hashtable oTruthTable;

        private string sDefaultOutput;

        private int iInputWidth;
        private int iOutputWidth;

        /// <summary>
        /// Set by a DEFAULT-X*1 or DEFAULT-X*0 entry: the digit whose presence, in an input that
        /// also contains x, selects sUndefinedDefaultOutput.
        /// </summary>
        private string sUndefinedValidInput;
        private string sUndefinedDefaultOutput;

        public TruthTable(int piInputWidth, int piOutputWidth, string psName)
        {
            sDefaultOutput = "";
            oTruthTable = new Hashtable();
            iInputWidth = piInputWidth;
            iOutputWidth = piOutputWidth;

            sUndefinedValidInput = "";
            sUndefinedDefaultOutput = "";
        }

        public void AddTableEntry(string psInputVector, string psOutputVector)
        {
            // Special keys are recognised only with a full-width output; a shorter or longer
            // output falls through to the regular path and reaches the size check.
            if( psInputVector.ToUpper() == "DEFAULT" && 
                 psOutputVector.Length == iOutputWidth )
            {
                    sDefaultOutput = psOutputVector.ToUpper();
            }
            else if(psInputVector.ToUpper() == "DEFAULT-X*1" && psOutputVector.Length == iOutputWidth)
            {
                sUndefinedValidInput = "1";
                sUndefinedDefaultOutput = psOutputVector.ToUpper();
            }
            else if (psInputVector.ToUpper() == "DEFAULT-X*0" && psOutputVector.Length == iOutputWidth)
            {
                sUndefinedValidInput = "0";
                sUndefinedDefaultOutput = psOutputVector.ToUpper();
            }
            else
            {
                if (psInputVector.Length != iInputWidth || psOutputVector.Length != iOutputWidth)
                {
                    Debug.Fail("Truth Table Size Mismatch");
                }

                int i;

                for (i = 0; i < psInputVector.Length; i++)
                {
                    char[] cArray;

                    // Only 0, 1 and * are accepted; any other character raises a debug failure,
                    // but the row is still processed.
                    if (!(psInputVector.ToUpper().ToCharArray()[i] == '1' || psInputVector.ToUpper().ToCharArray()[i] == '0' || psInputVector.ToUpper().ToCharArray()[i] == '*'))
                    {
                        Debug.Fail("Invalid Truth Table Input");
                    }
                    
                    switch (psInputVector.ToUpper().ToCharArray()[i])
                    {
                        // Expansion is recursive, so a pattern with n wildcards adds 2^n concrete
                        // rows. Only the first '*' is expanded here (the calls expand the rest), and
                        // the pattern that still has '*' in it is not stored.
                        case '*':
                            //when you hit a wild card, cascade two different possibilities
                            cArray = psInputVector.ToUpper().ToCharArray();
                            // E.g. '1*0*' becomes '100*' and '110*', and each of those expands
                            // again, storing 1000, 1001, 1100 and 1101.
                            cArray[i] = '0';
                            AddTableEntry(new string(cArray), psOutputVector);
                            cArray[i] = '1';
                            AddTableEntry(new string(cArray), psOutputVector);
                            return;
                    }
                }

                // Hashtable.Add throws on a key already present, so overlapping patterns that
                // produce the same concrete row cannot both be added.
                oTruthTable.Add(psInputVector.ToUpper(), psOutputVector.ToUpper());
            }
        }

        public string Decode(string psInput)
        {
            string sMissingOutput = "";

            // Stored keys hold only 0 and 1, so an input containing x or z never matches here.
            if (oTruthTable.ContainsKey(psInput))
                return (string)oTruthTable[psInput];
            else
            {
                // E.g. with DEFAULT-X*1 set, '1x' returns the undefined default because it
                // contains a 1, while '0x' or 'xx' fall through to all x.
                if (psInput.IndexOf("x") != -1 || psInput.IndexOf("X") != -1)
                {
                    if (sUndefinedValidInput == "1")
                    {
                        if (psInput.IndexOf("1") != -1)
                            return sUndefinedDefaultOutput;
                    }

                    if (sUndefinedValidInput == "0")
                    {
                        if (psInput.IndexOf("0") != -1)
                            return sUndefinedDefaultOutput;
                    }

                    return sMissingOutput.PadRight(iOutputWidth, 'x');
                }
                else
                {
                    // A defined input without a row gets the DEFAULT output if one was given,
                    // otherwise all x, e.g. 'xxx' for width 3.
                    if (sDefaultOutput == "")
                        return sMissingOutput.PadRight(iOutputWidth, 'x');
                    else
                        return sDefaultOutput;
                }
            }

        }

        public Hashtable TruthTableDefinition
        {
            get
            {
                return oTruthTable;
            }
        }

        public string DefaultOutput
        {
            get
            {
                return sDefaultOutput;
            }
        }


    }


    
}
