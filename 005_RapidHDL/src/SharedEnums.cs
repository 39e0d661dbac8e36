/*
 * Enumerations shared across the library: net classification, structure transform targets, signal
 * display formats, ALU operation kinds, hardware event types, simulation stability,
 * selected-hardware kinds and log kinds. None gives explicit values, so each member's number is
 * its position counted from zero, and reordering or inserting members changes those numbers for
 * any code that stores or compares them as integers.
 */
using System;

namespace RapidHDL
{
    public enum NetStructure
    {
        Input,
        Output,
        Connection,
        Redundant,
        Mixed,
        Unknown
    };

    public enum StructureTransformType
    {
        Verilog,
        Modelsim,
        EDIF
    };

    public enum SignalFormat
    {
        Binary,
        Hex,
        Unsigned,
        Signed,
        Boolean
    };

    public enum ALUType
    {
        Add,
        Inv,
        TwoComplement,
        AndMask,
        OrMask,
        XorMask,
        CompareGreater,
        CompareEqual,
        Subtract,
        AddSub,
        ShiftRightArith,
        ShiftLeftArith,
        ShiftRightLogical,
        ShiftLeftLogical,
        ShiftRightRotate,
        ShiftLeftRotate,
        Inc,
        Dec,
        OrReduction,
        AndReduction,
        Error,
        Merge
    };

    public enum RapidHardwareEventTypes
    {
        ConfigureSignalViews,
        AfterTest,
        HardwareStarted,
        AfterHardwareExecute
    };

    public enum SimulationState
    {
        Stable,
        Unstable
    };

    public enum SelectedHardwareType
    {
        Root,
        Sources,
        Source,
        Views,
        View,
        TopHardware,
        Component,
        NVSource,
        NVSink,
        NVPassthrough,
        Verilog,
        Log,
        Unknown
    };

    public enum LogType
    {
        SimulationTrace,
        VerilogTrace
    }

}
