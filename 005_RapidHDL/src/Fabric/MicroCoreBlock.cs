/*
 * Wraps a microcode core as a fabric block with one instruction-register input, sized from the
 * core's ROM. GenerateStructure builds the core component and joins it to the fabric in three
 * ways: each core control line goes to the matching fabric control state's input, the core's
 * next-PC signal goes to the PC_INC control state, and each fabric status bit goes to the matching
 * core status input. Signal views and display are passed on to the core, so they need
 * GenerateStructure to have run.
 */
using System;
using System.Collections.Generic;

namespace RapidHDL.Fabric
{
    public class MicroCoreBlock : Block
    {
        Dictionary<string, ControlState> dicFabricControlStates;
        Dictionary<string, StatusOutput> dicFabricStatusBits;
        MicroCoreComponent oCore;
        MicroCoreTable oTable;
        int iWidth;

        public MicroCoreBlock(string psName, MicroCoreTable poTable, Dictionary<string, ControlState> pdicControlStates, Dictionary<string, StatusOutput> pdicFabricStatusBits)
            : base(psName, "CORE")
        {
            oTable = poTable;
            // The ROM is compiled here only when empty, so that its entry count can size the IR
            // input, which must carry any index from 0 to Count - 1.
            if (oTable.ROM.Count == 0) oTable.CompileROM();
            iWidth = Conversion.MinBitWidth(oTable.ROM.Count - 1);
            this.dicFabricControlStates = pdicControlStates;
            this.dicFabricStatusBits = pdicFabricStatusBits;
            CreateInput("IR", iWidth);
        }

        internal override void GenerateStructure()
        {
            oCore = new MicroCoreComponent(this.ParentComponent, "core_"+Name, oTable, this.Clock, Reset);
            Inputs["IR"].LinkNodeVector(oCore.I_InstructionReg);
            foreach (string Key in oCore.O_ControlLines.Keys)
            {
                // The last two characters of each core key are dropped before lookup, so a key
                // "ABCD" is matched against the fabric control state "AB". A missing match throws
                // and stops generation.
                string name = Key.Substring(0, Key.Length - 2);
                if (!dicFabricControlStates.ContainsKey(name)) throw new Exception("Fabric doesn't have a control line named " + name);
                ControlState controlline = dicFabricControlStates[name];
                controlline.Input.NodeVector.Join(oCore.O_ControlLines[Key]);
            }

            // PC_INC is required even when no core control line maps to it.
            if (!dicFabricControlStates.ContainsKey("PC_INC"))
            {
                throw new Exception("There is no control state {PC_INC} to increment the program counter.");
            }
            ControlState pcInc = dicFabricControlStates["PC_INC"];
            pcInc.Input.NodeVector.Join(oCore.O_PC_NEXT);

            foreach (string Key in oCore.I_StatusBits.Keys)
            {
                // Status bits use the same two-character trimming; here the fabric's status output
                // is joined into the core's status input.
                string name = Key.Substring(0, Key.Length - 2);
                if (!dicFabricStatusBits.ContainsKey(name)) throw new Exception("Fabric doesn't have a status bit named " + name);
                StatusOutput statusbit = dicFabricStatusBits[name];
                statusbit.NodeVector.Join(oCore.I_StatusBits[Key]);
            }
        }

        public override void AddSignalViews()
        {
            oCore.AddSignalViews();
        }

        public void SignalDisplay(HardwareScript poScript, int piClockTime)
        {
            oCore.SignalDisplay(poScript, piClockTime);
        }

        public MicroCoreTable GetTable()
        {
            return oTable;
        }
    }
}
