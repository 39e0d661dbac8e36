/*
 * Builds a test design that feeds two 3-bit inputs A and B and a 1-bit control C into one
 * ALUComponent for each ALU operation, each with its own named output vector. GenerateStructure
 * wires the components, and ConfigureSignalViews registers those outputs for display by the same
 * names with a leading dot. Output widths follow each result's range. Sums, differences,
 * increments and decrements get 4 bits to hold a carry or borrow: for example 7 + 7 = 14 is 1110,
 * and 7 + 1 = 8 is 1000. Bitwise masks and shifts keep 3 bits, and comparisons give 1 bit.
 */
using System.Windows.Forms;


namespace RapidHDL
{
  public class TestALUBlock: RapidHardware
  {

    /// <summary>
    /// Returning true reports that configuration succeeded. Hardware is built, but only when
    /// needed, since a forced build is off. The design uses SDRAM, runs at clock frequency 1, and
    /// is not built remotely.
    /// </summary>
    public override bool ConfigureSettings()
    {
      Settings.UseStart = false;
      Settings.BuildHardware = true;
      Settings.ForceBuildHardware = false;
      Settings.RunFromXilinx = true;
      Settings.ClockFrequency = 1;
      Settings.UseSDRAM = true;

      Settings.BuildRemote = false;

      return (true);
    }

    public override bool GenerateStructure(TopLevelComponent TopLevelComponent)
    {
      TopLevelComponent.TestBusWrite.Join(0);

      // A and B are 3 bits wide, so each ranges from 0 to 7. C is a single bit used only as the
      // add/subtract select.
      NodeVector lnvA = new NodeVector(TopLevelComponent, "A", 3);
      NodeVector lnvB = new NodeVector(TopLevelComponent, "B", 3);
      NodeVector lnvCtl1 = new NodeVector(TopLevelComponent, "C", 1);

      // A, B and C are registered as signal sources under the same names as their vectors, each
      // with 0 as the last argument. Every component below reads these shared vectors rather than
      // copies.
      SystemInterface.AddSignalSource("A", lnvA, 0);
      SystemInterface.AddSignalSource("B", lnvB, 0);
      SystemInterface.AddSignalSource("C", lnvCtl1, 0);

      // The final constructor argument 3 is the operand width. It matches the 3-bit A and B, while
      // the output vector adds a fourth bit for the carry.
      NodeVector lnvAdd = new NodeVector(TopLevelComponent, "add_out", 4);
      ALUComponent lalcAdd = new ALUComponent(TopLevelComponent, "add", ALUType.Add, 3);
      lalcAdd.I_A.Join(lnvA);
      lalcAdd.I_B.Join(lnvB);
      lalcAdd.O_A.Join(lnvAdd);

      NodeVector lnvInv = new NodeVector(TopLevelComponent, "inv_out", 4);
      ALUComponent lalcInv = new ALUComponent(TopLevelComponent, "inv", ALUType.Inv, 3);
      lalcInv.I_A.Join(lnvA);
      lalcInv.O_A.Join(lnvInv);

      NodeVector lnvTwos = new NodeVector(TopLevelComponent, "twos_out", 4);
      ALUComponent laluTwos = new ALUComponent(TopLevelComponent, "twos", ALUType.TwoComplement, 3);
      laluTwos.I_A.Join(lnvA);
      laluTwos.O_A.Join(lnvTwos);

      NodeVector lnvAndMask = new NodeVector(TopLevelComponent, "AndMask_out", 3);
      ALUComponent laluAndMask = new ALUComponent(TopLevelComponent, "AndMask", ALUType.AndMask, 3);
      laluAndMask.I_A.Join(lnvA);
      laluAndMask.I_B.Join(lnvB);
      laluAndMask.O_A.Join(lnvAndMask);

      NodeVector lnvOrMask = new NodeVector(TopLevelComponent, "OrMask_out", 3);
      ALUComponent laluOrMask = new ALUComponent(TopLevelComponent, "OrMask", ALUType.OrMask, 3);
      laluOrMask.I_A.Join(lnvA);
      laluOrMask.I_B.Join(lnvB);
      laluOrMask.O_A.Join(lnvOrMask);

      NodeVector lnvXorMask = new NodeVector(TopLevelComponent, "XorMask_out", 3);
      ALUComponent laluXorMask = new ALUComponent(TopLevelComponent, "XorMask", ALUType.XorMask, 3);
      laluXorMask.I_A.Join(lnvA);
      laluXorMask.I_B.Join(lnvB);
      laluXorMask.O_A.Join(lnvXorMask);

      // A comparison yields a single true/false bit. For example, A = 5 and B = 3 gives
      // CompareGreater 1 and CompareEqual 0.
      NodeVector lnvCompareGreater = new NodeVector(TopLevelComponent, "CompareGreater_out", 1);
      ALUComponent laluCompareGreater = new ALUComponent(TopLevelComponent, "CompareGreater", ALUType.CompareGreater, 3);
      laluCompareGreater.I_A.Join(lnvA);
      laluCompareGreater.I_B.Join(lnvB);
      laluCompareGreater.O_A.Join(lnvCompareGreater);

      NodeVector lnvCompareEqual = new NodeVector(TopLevelComponent, "CompareEqual_out", 1);
      ALUComponent laluCompareEqual = new ALUComponent(TopLevelComponent, "CompareEqual", ALUType.CompareEqual, 3);
      laluCompareEqual.I_A.Join(lnvA);
      laluCompareEqual.I_B.Join(lnvB);
      laluCompareEqual.O_A.Join(lnvCompareEqual);

      NodeVector lnvSubtract = new NodeVector(TopLevelComponent, "Subtract_out", 4);
      ALUComponent laluSubtract = new ALUComponent(TopLevelComponent, "Subtract", ALUType.Subtract, 3);
      laluSubtract.I_A.Join(lnvA);
      laluSubtract.I_B.Join(lnvB);
      laluSubtract.O_A.Join(lnvSubtract);

      NodeVector lnvAddSub = new NodeVector(TopLevelComponent, "AddSub_out", 4);
      ALUComponent laluAddSub = new ALUComponent(TopLevelComponent, "AddSub", ALUType.AddSub, 3);
      laluAddSub.I_A.Join(lnvA);
      laluAddSub.I_B.Join(lnvB);
      // C selects the operation at run time: the subtract input is driven by C, so one component
      // computes either A + B or A − B into a 4-bit result.
      laluAddSub.I_Subtract.Join(lnvCtl1);
      laluAddSub.O_A.Join(lnvAddSub);

      // The shift and rotate components take only A and produce 3 bits, so no extra bit is added
      // for a carry. The name "ShiftRigthArith" must match the view registered below exactly.
      NodeVector lnvShiftRigthArith = new NodeVector(TopLevelComponent, "ShiftRigthArith_out", 3);
      ALUComponent laluShiftRigthArith = new ALUComponent(TopLevelComponent, "ShiftRigthArith", ALUType.ShiftRightArith, 3);
      laluShiftRigthArith.I_A.Join(lnvA);
      laluShiftRigthArith.O_A.Join(lnvShiftRigthArith);

      NodeVector lnvShiftLeftArith = new NodeVector(TopLevelComponent, "ShiftLeftArith_out", 3);
      ALUComponent laluShiftLeftArith = new ALUComponent(TopLevelComponent, "ShiftLeftArith", ALUType.ShiftLeftArith, 3);
      laluShiftLeftArith.I_A.Join(lnvA);
      laluShiftLeftArith.O_A.Join(lnvShiftLeftArith);

      NodeVector lnvShiftRightLogical = new NodeVector(TopLevelComponent, "ShiftRightLogical_out", 3);
      ALUComponent laluShiftRightLogical = new ALUComponent(TopLevelComponent, "ShiftRightLogical", ALUType.ShiftRightLogical, 3);
      laluShiftRightLogical.I_A.Join(lnvA);
      laluShiftRightLogical.O_A.Join(lnvShiftRightLogical);

      NodeVector lnvShiftLeftLogical = new NodeVector(TopLevelComponent, "ShiftLeftLogical_out", 3);
      ALUComponent laluShiftLeftLogical = new ALUComponent(TopLevelComponent, "ShiftLeftLogical", ALUType.ShiftLeftLogical, 3);
      laluShiftLeftLogical.I_A.Join(lnvA);
      laluShiftLeftLogical.O_A.Join(lnvShiftLeftLogical);

      NodeVector lnvShiftRightRotate = new NodeVector(TopLevelComponent, "ShiftRightRotate_out", 3);
      ALUComponent laluShiftRightRotate = new ALUComponent(TopLevelComponent, "ShiftRightRotate", ALUType.ShiftRightRotate, 3);
      laluShiftRightRotate.I_A.Join(lnvA);
      laluShiftRightRotate.O_A.Join(lnvShiftRightRotate);

      NodeVector lnvShiftLeftRotate = new NodeVector(TopLevelComponent, "ShiftLeftRotate_out", 3);
      ALUComponent laluShiftLeftRotate = new ALUComponent(TopLevelComponent, "ShiftLeftRotate", ALUType.ShiftLeftRotate, 3);
      laluShiftLeftRotate.I_A.Join(lnvA);
      laluShiftLeftRotate.O_A.Join(lnvShiftLeftRotate);

      // Incrementing 7 gives 8, which needs the fourth bit. Dec also gets 4 bits, like Subtract.
      NodeVector lnvInc = new NodeVector(TopLevelComponent, "Inc_out", 4);
      ALUComponent laluInc = new ALUComponent(TopLevelComponent, "Inc", ALUType.Inc, 3);
      laluInc.I_A.Join(lnvA);
      laluInc.O_A.Join(lnvInc);

      NodeVector lnvDec = new NodeVector(TopLevelComponent, "Dec_out", 4);
      ALUComponent laluDec = new ALUComponent(TopLevelComponent, "Dec", ALUType.Dec, 3);
      laluDec.I_A.Join(lnvA);
      laluDec.O_A.Join(lnvDec);

      return (true);

    }

    /// <summary>
    /// Each view path is "." plus an output vector name from GenerateStructure. A name that does
    /// not match a vector exactly would not refer to any of these outputs.
    /// </summary>
    public override bool ConfigureSignalViews(TopLevelComponent TopLevelComponent)
    {
      SystemInterface.AddSignalView(".add_out");
      SystemInterface.AddSignalView(".inv_out");
      SystemInterface.AddSignalView(".twos_out");
      SystemInterface.AddSignalView(".AndMask_out");
      SystemInterface.AddSignalView(".OrMask_out");
      SystemInterface.AddSignalView(".XorMask_out");
      SystemInterface.AddSignalView(".CompareGreater_out");
      SystemInterface.AddSignalView(".CompareEqual_out");
      SystemInterface.AddSignalView(".Subtract_out");
      SystemInterface.AddSignalView(".AddSub_out");
      SystemInterface.AddSignalView(".ShiftRigthArith_out");
      SystemInterface.AddSignalView(".ShiftLeftArith_out");
      SystemInterface.AddSignalView(".ShiftRightLogical_out");
      SystemInterface.AddSignalView(".ShiftLeftLogical_out");
      SystemInterface.AddSignalView(".ShiftRightLogical_out");
      SystemInterface.AddSignalView(".ShiftRightRotate_out");
      SystemInterface.AddSignalView(".ShiftLeftRotate_out");
      SystemInterface.AddSignalView(".ShiftLeftLogical_out");
      SystemInterface.AddSignalView(".Inc_out");
      SystemInterface.AddSignalView(".Dec_out");
      return (true);
    }

    /// <summary>
    /// Only an empty script named "test" is created, and true is returned.
    /// </summary>
    public override bool GenerateHardwareScripts()
    {
      HardwareScripts.NewScript("test");




      return (true);
    }

  }

}
