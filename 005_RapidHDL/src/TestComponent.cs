/*
 * Plain data holders: ComponentTestParameter pairs a component path with a test name, and
 * MicroTraceData carries program text, an address-to-line map, breakpoints, opcodes and the IR and
 * PC view names.
 */
using System;
using System.Collections.Generic;

namespace RapidHDL
{
    class ComponentTestParameter
    {
        public String ComponentPath;
        public String TestName;
    }


    public class MicroTraceData
    {
        public string ProgramText;
        public Dictionary<int, int> AddressToLine;
        public List<int> Breakpoints;
        public List<String> OpCodes;
        public String IRView;
        public String PCView;

        public MicroTraceData()
        {
            // Only the full constructor marks the data valid and sets the default view names.
            IsValid = false;
        }

        public MicroTraceData(string psText, Dictionary<int,int> pdicAddressToLine, List<int> plBreakpoints, List<String> plOpCodes)
        {
            ProgramText = psText;
            AddressToLine = pdicAddressToLine;
            Breakpoints = plBreakpoints;
            OpCodes = plOpCodes;
            IRView = "core_CORE_state_ir";
            PCView = "PC_OUT";

            IsValid = true;
        }

        public bool IsValid = false;
    }
}
