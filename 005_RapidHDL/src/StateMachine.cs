/*
 * Builds a clocked state machine as a hardware component. States are registered by name, and each
 * transition ORs a guarded current-state signal into the target state's transition condition.
 * GenerateStructure turns these into a register sized to the state count, in which each state
 * reads the bit at its own code. States must be added, typically in an overridden
 * DefineStateMachine, before transitions or the default name them, and all of it before the
 * register is built. The test methods build a five-state machine and step it through reset and
 * every transition under simulation.
 */
using System;
using System.Collections;
using System.Diagnostics;


namespace RapidHDL
{
    public class StateMachine : Component
    {
        /// <summary>
        /// Maps each state name to its State, and each new state receives the current count as its
        /// index (0, 1, 2 and so on, in add order).
        /// </summary>
        private Hashtable htStates;
        /// <summary>
        /// Empty means no default has been chosen, and GenerateStructure then falls back to a state
        /// taken from the table.
        /// </summary>
        private String sDefaultState;
        private ClockComponent oClock;
        /// <summary>
        /// One-bit reset input, which GenerateStructure hands to the state register, whose reset
        /// value is the default state's constant.
        /// </summary>
        public NodeVector ResetIn;

        public StateMachine(Component poParentComponent, String psName, ClockComponent poClockIn) :
            base(poParentComponent, psName)
        {
            htStates = new Hashtable();
            oClock = poClockIn;
            ResetIn = CreateNodeVector("RESET_I", 1);
            sDefaultState = "";
        }

        private void CheckStateExists(String psStateName)
        {
            // Debug.Fail acts only in debug builds; otherwise GetState carries on, and the
            // Hashtable indexer yields null for the unknown name.
            if (!htStates.ContainsKey(psStateName))
                Debug.Fail("Invalid state named " + psStateName + " in machine " + HirarchicalName);
        }

        public State AddState( String psStateName)
        {
            // A repeated name returns the earlier State, so duplicates take no new index.
            if (htStates.ContainsKey(psStateName))
                return GetState(psStateName);

            State s = new State(this, psStateName, htStates.Count);
            htStates.Add( psStateName, s);
            return s;
        }

        public State GetState(String psStateName)
        {
            CheckStateExists(psStateName);
            return (State)htStates[psStateName];
        }

        public void SetDefaultState(String psStateName)
        {
            // The default state counts as used even if no transition leads into it.
            GetState(psStateName).IsUsed = true;
            sDefaultState = psStateName;
        }

        public void StateTransition( String psCurrentState, NodeVector pnvCondition, String psNextState)
        {
            State sCur = GetState(psCurrentState);
            State sNext = GetState(psNextState);

            // With no condition the transition fires whenever the current state is active;
            // otherwise the current-state signal is ANDed with the condition first. Each call ORs
            // one more term into the target's condition, so several sources may lead to one state.
            if (pnvCondition == null)
            {
                sNext.TransitionCondition.Or(sCur.StateCurrentNodes);
            }
            else
            {
                sNext.TransitionCondition.Or(Operators.AND(this, sCur.StateCurrentNodes, pnvCondition));
            }
            // Only the target is marked used, so a state that is only ever a source, and not the
            // default, is still reported as unused.
            sNext.IsUsed = true;
        }
        public void StateTransition(String psCurrentState, String psNextState)
        {
            StateTransition(psCurrentState, null, psNextState);
        }

        #region IMPLEMENT COMPONENT
        public virtual void DefineStateMachine()
        {
            // specify the states and transitions for the state machine to work on....

            // usually implemented by user customizing setup state machines, specifying states with enter points, and transistion event
        }
        public override void GenerateStructure()
        {
            // Every state must exist after this call, because each constant below is created with
            // the final state count.
            DefineStateMachine(); // usually overriden with user-code to add states
            if (htStates.Count < 1)
                Debug.Fail("No states in the state machine " + HirarchicalName);

            State s;
            foreach (Object o in htStates.Values)
            {
                s = (State)o;
                if (!s.IsUsed)
                    Debug.Fail("State not used, named '" + s.StateName + "' in " + HirarchicalName);

                s.CreateConstant(htStates.Count);
            }

            // Hashtable enumeration does not follow insertion order, so this fallback need not be
            // the first state added.
            if (sDefaultState == "")
            {
                s = (State)htStates[Utility.GetFirstHashtableKey(htStates)];
                SetDefaultState(s.StateName);
            }
            State sDef = GetState(sDefaultState);

            // The register is a mux named current_state, which the test looks up by that name. Its
            // default value is the default state's constant, and RegisterOutput clocks it from
            // oClock and resets it through ResetIn to that same constant.
            AssignmentMux amStateMux = new AssignmentMux(this, "current_state", htStates.Count, sDef.StateConstant.OutputNodes);
            amStateMux.RegisterOutput(oClock, true, sDef.StateConstant.OutputNodes, ResetIn);
            foreach (Object o in htStates.Values)
            {
                s = (State)o;
                // Each state's current signal is the single mux output bit at its code. The mux
                // selects that state's constant when the state's accumulated transition condition
                // is true.
                s.StateCurrentNodes.ConnectSubset(amStateMux.OutputNodes, s.Code, s.Code);
                amStateMux.AddAssignment(s.TransitionCondition.OutputNodes, s.StateConstant.OutputNodes);
            }

        }

        #endregion


        /// <summary>
        /// Returns the one-bit signal that is high while the named state is active, so other logic
        /// can use it as a condition.
        /// </summary>
        public NodeVector StateCurrent(String psStateName)
        {
            State s = GetState(psStateName);
            return s.StateCurrentNodes;
        }

        #region TESTS
        protected override Component TestBuildStructure(Component poTopComponent, String psTestName)
        {
            // required input and signals
            NodeVector nvSelA = poTopComponent.CreateNodeVector("sel_a", 1, NodeFlowType.Source);
            NodeVector nvSelB = poTopComponent.CreateNodeVector("sel_b", 1, NodeFlowType.Source);
            NodeVector nvReset = poTopComponent.CreateNodeVector("reset", 1, NodeFlowType.Source);

            // build statemachines
            TopLevelComponent top = (TopLevelComponent)poTopComponent;
            top.AddMainClock(1);

            StateMachine sm = new StateMachine(poTopComponent, "m", top.MainClock);
            sm.ResetIn.Connection = nvReset;

            // Transitions below: a to b on sel_a, b to c always, c to d on sel_b, c to e on NOT
            // sel_b, and d to a and e to b always.
            sm.AddState("state_a");
            sm.AddState("state_b");
            sm.AddState("state_c");
            sm.AddState("state_d");
            sm.AddState("state_e");

            sm.SetDefaultState("state_a");
            sm.StateTransition("state_a", nvSelA, "state_b");
            sm.StateTransition("state_b", "state_c");
            sm.StateTransition("state_c", nvSelB, "state_d");
            sm.StateTransition("state_c", Operators.NOT(sm, nvSelB), "state_e");
            sm.StateTransition("state_d", "state_a");
            sm.StateTransition("state_e", "state_b");

            return sm; // required to get GenerateStructure called
        }
        /// <summary>
        /// Each DoClock(1) step (one clock cycle) after reset is expected to advance exactly one state.
        /// </summary>
        protected override String TestComponent(Clock poClock, Component poTestComponent, String psTestName)
        {
            // setup simulation environment
            StateMachine stm = (StateMachine)poTestComponent;
            stm.ParentComponent.SimulationDestabilizeComponent();
            stm.ParentComponent.SimulationStabilizeComponent();

            // required inputs and signals
            NodeVector nvSelA = poTestComponent.ParentComponent.GetNodeVector(".sel_a");
            NodeVector nvSelB = poTestComponent.ParentComponent.GetNodeVector(".sel_b");
            NodeVector nvReset = poTestComponent.ParentComponent.GetNodeVector(".reset");
            AssignmentMux amCurrentState = (AssignmentMux)stm.GetComponent("current_state");
            Condition cndNextStateD = (Condition)stm.GetComponent("next_S_state_d");
            State sA = stm.GetState("state_a");
            State sB = stm.GetState("state_b");
            State sC = stm.GetState("state_c");
            State sD = stm.GetState("state_d");
            State sE = stm.GetState("state_e");
            String s = "x";

            // Holding reset for four clocks must load state_a whatever the selects are.
            nvReset.SimulatedNodeVectorAsString = "1";
            nvSelA.SimulatedNodeVectorAsString = "0";
            nvSelB.SimulatedNodeVectorAsString = "0";
            poClock.DoClock(4);
            stm.DebugDump(0);
            s = amCurrentState.OutputNodes.ToString();
            System.Console.WriteLine("CurrentState " + s);

            if (sA.StateCurrentNodes.ToString() != "1")
                return "failed reset - " + s;

            nvReset.SimulatedNodeVectorAsString = "0";
            // sel_b is 1 but sel_a is 0, and state_a only leaves on sel_a, so ten clocks must keep
            // it in state_a.
            nvSelB.SimulatedNodeVectorAsString = "1";
            poClock.DoClock(10);
            s = amCurrentState.OutputNodes.ToString();
            System.Console.WriteLine("CurrentState " + s);

            if (sA.StateCurrentNodes.ToString() != "1")
                return "failed stay state A - " + s;

            stm.DebugDump(0);
            // With sel_a at 1, the next clock takes a to b. The following clocks go b to c
            // unconditionally, c to d because sel_b is still 1, and then d back to a.
            nvSelA.SimulatedNodeVectorAsString = "1";
            stm.DebugDump(0);
            poClock.DoClock(1);
            s = amCurrentState.OutputNodes.ToString();
            System.Console.WriteLine("CurrentState " + s);

            if (sB.StateCurrentNodes.ToString() != "1")
                return "failed move B - " + s;

            stm.DebugDump(0);
            poClock.DoClock(1);
            s = amCurrentState.OutputNodes.ToString();
            System.Console.WriteLine("CurrentState " + s);

            if (sC.StateCurrentNodes.ToString() != "1")
                return "failed move C - " + s;

            stm.DebugDump(0);
            poClock.DoClock(1);
            s = amCurrentState.OutputNodes.ToString();
            System.Console.WriteLine("CurrentState " + s);

            if(sD.StateCurrentNodes.ToString()!="1")
                return "failed move D - " + s;

            poClock.DoClock(1);
            s = amCurrentState.OutputNodes.ToString();
            System.Console.WriteLine("CurrentState " + s);

            if (sA.StateCurrentNodes.ToString() != "1")
                return "failed move A - " + s;

            // sel_a is still 1, so this clock goes a to b. After sel_a drops, b still moves to c,
            // and with sel_b at 0 the c to e branch is taken, after which e returns to b.
            nvSelB.SimulatedNodeVectorAsString = "0";
            poClock.DoClock(1);
            s = amCurrentState.OutputNodes.ToString();
            System.Console.WriteLine("CurrentState " + s);

            if (sB.StateCurrentNodes.ToString() != "1")
                return "failed move B - " + s;

            nvSelA.SimulatedNodeVectorAsString = "0";
            poClock.DoClock(1);
            s = amCurrentState.OutputNodes.ToString();
            System.Console.WriteLine("CurrentState " + s);

            if (sC.StateCurrentNodes.ToString() != "1")
                return "failed move C - " + s;

            // sel_a is already 0 and plays no part here; only sel_b chooses between d and e from
            // state_c.
            nvSelA.SimulatedNodeVectorAsString = "0";
            poClock.DoClock(1);
            s = amCurrentState.OutputNodes.ToString();
            System.Console.WriteLine("CurrentState " + s);

            if (sE.StateCurrentNodes.ToString() != "1")
                return "failed move E - " + s;

            poClock.DoClock(1);
            s = amCurrentState.OutputNodes.ToString();
            System.Console.WriteLine("CurrentState " + s);

            if (sB.StateCurrentNodes.ToString() != "1")
                return "failed move B - " + s;


            return ""; // return "" for passing test, otherwise return a description of the test error here.
        }
        #endregion
    }
}
