/*
 * Defines a small 4-bit test datapath with registers A, B and X, increment, add and subtract ALUs,
 * an external input IN and an external output OUT driven by X. Each control state routes values
 * between these blocks and activates LATCH on the one register it loads.
 */
using RapidHDL.Fabric;

namespace RapidHDL
{
    internal class FabricTest : FabricComponent
    {
        public FabricTest(Component poParentComponent, string psName, ClockComponent poClock, NodeVector pnvReset)
            : base(poParentComponent, psName, poClock, pnvReset)
        {
        }

        public override void DefineFabric()
        {
            // The ALUs and the ADD and SUB control states share names without clashing, since
            // blocks and control states are kept in separate dictionaries.
            ContainerBlock.CreateALU("INC", ALUType.Inc, 4);
            ContainerBlock.CreateALU("ADD", ALUType.Add, 4);
            ContainerBlock.CreateALU("SUB", ALUType.Subtract, 4);
            ContainerBlock.CreateRegister("A", 4, true);
            ContainerBlock.CreateRegister("B", 4, true);
            ContainerBlock.CreateRegister("X", 4, true);

            ContainerBlock.CreateExternalInput("IN", 4);
            ContainerBlock.CreateExternalOutput("OUT", 4);

            // A permanent join outside any control state: X's OUT always drives the external
            // output.
            ContainerBlock.Join("X", "OUT", "OUT", "IN");

            ControlState ocsLoadA;
            ocsLoadA = ContainerBlock.CreateControlState("LOADA");
            ocsLoadA.Join("IN", "OUT", "A", "IN");
            ocsLoadA.Activate("A", "LATCH");

            ControlState ocsLoadB;
            ocsLoadB = ContainerBlock.CreateControlState("LOADB");
            ocsLoadB.Join("IN", "OUT", "B", "IN");
            ocsLoadB.Activate("B", "LATCH");

            ControlState ocsAtoB;
            ocsAtoB = ContainerBlock.CreateControlState("ATOB");
            ocsAtoB.Join("A", "OUT", "B", "IN");
            ocsAtoB.Activate("B", "LATCH");

            ControlState ocsBtoA;
            ocsBtoA = ContainerBlock.CreateControlState("BTOA");
            ocsBtoA.Join("B", "OUT", "A", "IN");
            ocsBtoA.Activate("A", "LATCH");

            ControlState ocsAtoX;
            ocsAtoX = ContainerBlock.CreateControlState("ATOX");
            ocsAtoX.Join("A", "OUT", "X", "IN");
            ocsAtoX.Activate("X", "LATCH");

            ControlState ocsXtoA;
            ocsXtoA = ContainerBlock.CreateControlState("XTOA");
            ocsXtoA.Join("X", "OUT", "A", "IN");
            ocsXtoA.Activate("A", "LATCH");

            ControlState ocsIncA;
            // INCA forms a loop: A feeds INC, and INC's result goes back into A, latched on A's
            // LATCH.
            ocsIncA = ContainerBlock.CreateControlState("INCA");
            ocsIncA.Join("A", "OUT", "INC", "IN");
            ocsIncA.Join("INC", "OUT", "A", "IN");
            ocsIncA.Activate("A", "LATCH");

            ControlState ocsAdd;
            ocsAdd = ContainerBlock.CreateControlState("ADD");
            // A goes to the ALU's IN and B to its IN2, and the result is latched into X; SUB below
            // is wired the same way.
            ocsAdd.Join("A", "OUT", "ADD", "IN");
            ocsAdd.Join("B", "OUT", "ADD", "IN2");
            ocsAdd.Join("ADD", "OUT", "X", "IN");
            ocsAdd.Activate("X", "LATCH");

            ControlState ocsSub;
            ocsSub = ContainerBlock.CreateControlState("SUB");
            ocsSub.Join("A", "OUT", "SUB", "IN");
            ocsSub.Join("B", "OUT", "SUB", "IN2");
            ocsSub.Join("SUB", "OUT", "X", "IN");
            ocsSub.Activate("X", "LATCH");
        }

    }
}
