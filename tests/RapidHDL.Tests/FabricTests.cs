/*
 * Tests single fabric blocks and the program table, each on a small design of its own. A test
 * passes a delegate that builds blocks in a ContainerBlock. Start sets it as Define, starts the
 * hardware, resets it and applies the source defaults. GenerateStructure wraps the delegate in a
 * DefinedFabric and then adds signal sources and views, so Step can drive sources by name for one
 * clock and View can read a result. The program-table tests compile text with Compile and check
 * the widths of the fields it derives.
 */
using System;
using System.IO;
using System.Text;
using RapidHDL;
using RapidHDL.Fabric;
using _MicroFabric;
using Xunit;

namespace RapidHDL.Tests
{
    /// <summary>A fabric whose blocks the test defines, in the simulator with its sources and views.</summary>
    class FabricDesign : RapidHardware
    {
        /// <summary>
        /// Read when GenerateStructure runs during StartRapidHardware, so it has to be set before
        /// the start, as Start does.
        /// </summary>
        public Action<ContainerBlock> Define;

        class DefinedFabric : FabricComponent
        {
            Action<ContainerBlock> aDefine;

            public DefinedFabric(TopLevelComponent poTop, Action<ContainerBlock> paDefine)
                : base(poTop, "fab", poTop.MainClock, poTop.MainReset, false)
            {
                // Assigned before BaseDefineFabric runs, so any call to DefineFabric from there
                // already has the delegate.
                aDefine = paDefine;
                BaseDefineFabric();
            }

            public override void DefineFabric()
            {
                // Hands the fabric's own container to the test, which creates and joins its blocks
                // inside it.
                aDefine(ContainerBlock);
            }
        }

        public override bool ConfigureSettings()
        {
            Settings.RunFromXilinx = false;
            return true;
        }

        public override bool GenerateStructure(TopLevelComponent top)
        {
            DefinedFabric oFabric = new DefinedFabric(top, Define);
            // Sources and views are added only after the blocks exist, which is how names such as
            // X, GO, I_DATA and Y can be found by Step and View.
            oFabric.AddSignalSources();
            oFabric.AddSignalViews();
            return true;
        }

        /// <summary>Sets the sources (name, value, ...) and runs one clock.</summary>
        public void Step(params object[] poSources)
        {
            // Arguments come in pairs, a name and then an int, so Step("X", 0xA5, "GO", 1) sets X
            // and then GO. Every source is set before the single clock, so all values take effect
            // in the same cycle.
            for (int i = 0; i < poSources.Length; i += 2)
                SystemInterface.GetSignalSource((string)poSources[i]).ValueAsInt = (int)poSources[i + 1];
            SystemInterface.SystemControl.Go(1);
        }

        public int View(string psName)
        {
            return SystemInterface.GetSignalView(psName).ValueAsInt;
        }
    }

    /// <summary>The fabric blocks and the program table, on designs of their own.</summary>
    public class FabricTests
    {
        static FabricDesign Start(Action<ContainerBlock> paDefine)
        {
            FabricDesign hw = new FabricDesign { Define = paDefine };
            // The start transcript is the failure message, so a design that won't build shows its
            // reason.
            Assert.True(hw.StartRapidHardware(), hw.Transcript.GetTranscript());
            hw.SystemInterface.SystemControl.Reset();
            hw.SystemInterface.ApplySignalSourceDefaults();
            return hw;
        }

        /// <summary>
        /// X (8 bits) into A of the expression, a zero into B if it has one, OUT through register R
        /// (latched by GO) to Y, both as wide as OUT says.
        /// </summary>
        [Theory]
        [InlineData("A<4> & A<8>", 0xA5, 0xA5)]
        [InlineData("A<8> <<L B", 0x15, 0x2A)]
        [InlineData("A<8> <<2L B", 0x15, 0x54)]
        public void LogicBlockOutputCarriesTheWholeResult(string psExpression, int piX, int piY)
        {
            FabricDesign hw = Start(delegate (ContainerBlock c)
            {
                c.CreateExternalInput("X", 8);
                LogicBlock oLogic = c.CreateLogicBlock("L", psExpression);
                c.Join("X", "OUT", "L", "A");
                // Only shift expressions have a B input here. It is tied to a 1-bit zero so that
                // every input is driven.
                if (oLogic.Inputs.ContainsKey("B"))
                {
                    c.CreateConstant("ZERO", 0, 1);
                    c.Join("ZERO", "OUT", "L", "B");
                }
                // The register and Y are sized from the block's OUT, so nothing is cut between the
                // logic and the view. For example, 0x15 shifted left twice gives 0x54.
                int iWidth = oLogic.Outputs["OUT"].Width;
                c.CreateRegister("R", iWidth, true);
                c.Join("L", "OUT", "R", "IN");
                // GO latches R. Because Step sets X and GO in the same clock, R holds the logic
                // result after that one step.
                c.CreateControlState("GO").Activate("R", "LATCH");
                c.CreateExternalOutput("Y", iWidth);
                c.Join("R", "OUT", "Y", "IN");
            });
            hw.Step("X", piX, "GO", 1);
            Assert.Equal(piY, hw.View("Y"));
        }

        [Fact]
        public void InputBusTakesItsDataAndReadyFromItsSources()
        {
            FabricDesign hw = Start(delegate (ContainerBlock c)
            {
                c.CreateExternalBusInput("I", 4);
                c.CreateExternalOutput("Y", 4);
                c.Join("I", "OUT", "Y", "IN");
                c.CreateControlState("GO").Activate("I", "READ");
            });
            // The bus input shows up as the sources I_DATA and I_READY. Setting GO activates READ
            // in the same clock, so Y reads 5 and the view I.READY reads 1.
            hw.Step("I_DATA", 5, "I_READY", 1, "GO", 1);
            Assert.Equal(5, hw.View("Y"));
            Assert.Equal(1, hw.View("I.READY"));
        }

        /// <summary>Both states' outputs are named GO_O.</summary>
        [Fact]
        public void StatesOfTwoContainersWithOneNameBothRaiseAControl()
        {
            ContainerBlock oA = new ContainerBlock("A");
            ContainerBlock oB = new ContainerBlock("B");
            // Both containers' GO states activate the same LATCH input. The test has no assert: it
            // passes as long as neither Activate throws.
            ControlInput oLatch = oA.CreateRegister("R", 4, true).ControlInputs["LATCH"];
            oA.CreateControlState("GO").Activate(oLatch);
            oB.CreateControlState("GO").Activate(oLatch);
        }

        static ProgramTable Compile(string psText, int piStartAddress)
        {
            ProgramTable oProgram = new ProgramTable(new QuickFabricTable(), piStartAddress);
            // The text is turned into ASCII bytes and read back as a stream, so a program can be
            // written inline. piStartAddress sets where the ROM begins.
            oProgram.CompileStreamToROM(new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes(psText))));
            return oProgram;
        }

        [Fact]
        public void ConstantFieldHoldsTheWidestConstantWithItsSign()
        {
            // In two's complement, -1000 needs 11 bits, since 11 bits cover -1024 to 1023. The
            // field has to be at least that wide.
            Assert.True(Compile("LOAD_A_C -1000\nLOAD_B_C 3\n", 0).ConstWidth >= 11);
        }

        [Fact]
        public void PCFieldHoldsTheHighestAddress()
        {
            // Starting at 100, NOP sits at 100 and JMP at 101. An address of 101 needs 7 bits,
            // because 7 bits reach 127.
            Assert.Equal(7, Compile("NOP\nJMP 100\n", 100).PCWidth);
        }
    }
}
