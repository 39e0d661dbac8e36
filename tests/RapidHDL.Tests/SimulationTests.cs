/*
 * Tests for the simulator: scripted designs run through HardwareScripts.DoScripts, queued
 * component self-tests, a workbench lookup, the Clock's time and event order, a register's clock
 * edge, component relationships and the shared-data cache. The small design classes derive from
 * ShiftDesign and override GenerateHardwareScripts or GenerateStructure, and StartRapidHardware
 * builds them. Where a test runs scripts, it starts the design first and then reads the results
 * from Transcript.
 */
using System;
using System.Collections.Generic;
using RapidHDL;
using Xunit;

namespace RapidHDL.Tests
{
    /// <summary>
    /// ShiftDesign with a script that views, echoes and pauses.
    /// </summary>
    class ScriptDesign : ShiftDesign
    {
        public override bool GenerateHardwareScripts()
        {
            HardwareScript oScript = HardwareScripts.NewScript("view");
            oScript.SignalOut(1, "en", "1");
            oScript.SignalOut(1, "d", "9", SignalFormat.Unsigned);
            oScript.SignalView(1, "q1", SignalFormat.Unsigned);
            oScript.SignalView(2, "q2", SignalFormat.Unsigned, "!9");
            oScript.Echo(2, "first");
            // DoScripts returns at this pause, so the echo at clock 3 only appears after DoScripts
            // is called a second time.
            oScript.Pause(2);
            oScript.Echo(3, "after pause");
            oScript = HardwareScripts.NewScript("more");
            // The second script runs without a reset, so q2 must still hold the 9 shifted in by
            // the first script for the check at clock 1 to pass.
            oScript.NoReset = true;
            oScript.SignalCheck(1, "q2", "9", SignalFormat.Unsigned);
            oScript.Echo(1, "second");
            return true;
        }
    }

    /// <summary>
    /// ShiftDesign with a script that sets en and d at clock zero and checks d in q1 at clock one.
    /// </summary>
    class ClockZeroDesign : ShiftDesign
    {
        public override bool GenerateHardwareScripts()
        {
            HardwareScript oScript = HardwareScripts.NewScript("zero");
            // Setting the sources at clock zero lets the register capture 0110 on the first clock,
            // which the check at clock 1 expects in q1.
            oScript.SignalOut(0, "en", "1");
            oScript.SignalOut(0, "d", "0110");
            oScript.SignalCheck(1, "q1", "0110");
            return true;
        }
    }

    /// <summary>
    /// A NOT whose self-test expects its input back: a test with a wrong expectation.
    /// </summary>
    class WrongNot : Not
    {
        public WrongNot(Component poParent, string psName) : base(poParent, psName) { }

        protected override string TestComponent(Clock poClock, Component poTestComponent, string psTestName)
        {
            Not oNot = (Not)poTestComponent;
            oNot.InputNodes[0].NodeState = NodeState.Low;
            poClock.DoClock(1);
            // An empty string means pass. A correct NOT drives its Low input to High, so this
            // returns "0 = 0", which the start reports as a failed test.
            return oNot.OutputNodes[0].NodeState == NodeState.Low ? "" : "0 = 0";
        }
    }

    /// <summary>
    /// ShiftDesign with an OR and a NOT gate, and optionally a WrongNot.
    /// </summary>
    class GateDesign : ShiftDesign
    {
        public bool WrongTest;

        public override bool GenerateStructure(TopLevelComponent top)
        {
            base.GenerateStructure(top);
            // ORing MainReset with its own inverse puts an OR gate and a NOT gate into the design,
            // so the "ALL" test has gates to check.
            SystemInterface.AddSignalView("or", top.MainReset | !top.MainReset);
            if (WrongTest)
                new WrongNot(top, "wrong").InputNodes.Join(top.MainReset);
            return true;
        }
    }

    public class SimulationTests
    {
        [Fact]
        public void ScriptStopsAtPauseThenRunsOn()
        {
            ScriptDesign hw = new ScriptDesign();
            Assert.True(hw.StartRapidHardware());
            Assert.True(hw.HardwareScripts.DoScripts(true));
            string sFirst = hw.HardwareScripts.Transcript;
            // Transcript lines take the form "clock : text", so q1 shows the 9 from d after clock
            // 1.
            Assert.Contains("1 : q1 = {9}", sFirst);
            // Neither q2 nor the echo after the pause may appear yet, which shows that the first
            // call stopped at the pause on clock 2.
            Assert.DoesNotContain("q2 =", sFirst);
            Assert.Contains("2 : first", sFirst);
            Assert.DoesNotContain("after pause", sFirst);
            Assert.True(hw.HardwareScripts.DoScripts(true));
            Assert.Contains("after pause", hw.HardwareScripts.Transcript);
            Assert.True(hw.HardwareScripts.DoScripts(true));
            Assert.Contains("with no reset", hw.HardwareScripts.Transcript);
            Assert.Contains("1 : second", hw.HardwareScripts.Transcript);
            Assert.True(hw.HardwareScripts.Completed);
        }

        [Fact]
        public void ScriptSetsASourceAtClockZero()
        {
            ClockZeroDesign hw = new ClockZeroDesign();
            Assert.True(hw.StartRapidHardware());
            Assert.True(hw.HardwareScripts.DoScripts(), hw.HardwareScripts.Transcript);
        }

        [Fact]
        public void QueuedComponentTestsPassOnCorrectPartsAndAWrongExpectationStopsTheStart()
        {
            GateDesign hw = new GateDesign();
            // Component tests are queued before StartRapidHardware, which runs them during the
            // start.
            hw.Simulation.AddComponentTest("reg", "r2");
            hw.Simulation.AddComponentTest("all", "ALL");
            Assert.True(hw.StartRapidHardware(), hw.Transcript.GetTranscript());

            hw = new GateDesign();
            hw.WrongTest = true;
            hw.Simulation.AddComponentTest("all", "ALL");
            // A single failing component test makes StartRapidHardware return false.
            Assert.False(hw.StartRapidHardware());
            Assert.Contains("failed test 'all' and returned '0 = 0'", hw.Transcript.GetTranscript());
        }

        [Fact]
        public void UnknownDesignNameStartsNothing()
        {
            TwoBench oWorkbench = new TwoBench();
            Assert.Equal(2, oWorkbench.RapidHardwares.Count);
            // ShowHardware fails on a name that is not among the workbench's two designs.
            Assert.Throws<KeyNotFoundException>(() => oWorkbench.ShowHardware("counter"));
        }

        [Fact]
        public void TimeMovesOnWithNoEventsDue()
        {
            ShiftDesign hw = new ShiftDesign();
            // Each DoClock advances time by its argument even with nothing scheduled: 2.0 + 3.0
            // gives 5.0.
            hw.Simulation.Clock.DoClock(2.0);
            hw.Simulation.Clock.DoClock(3.0);
            Assert.Equal(5.0, hw.Simulation.Clock.TimeNow, 6);
            Assert.Equal(5.0, hw.Simulation.Clock.SecondsNow, 6);
        }

        [Fact]
        public void EventsDueAtOneTimeRunInTheOrderTheyWereScheduled()
        {
            Clock oClock = new Clock(null);
            string sOrder = "";
            // Three events at time 1.0 are scheduled around one at 2.0. The result "abcd" shows
            // that events due at the same time run in the order they were scheduled and before any
            // later event.
            oClock.ScheduleClockEvent(1.0, t => sOrder += "a");
            oClock.ScheduleClockEvent(2.0, t => sOrder += "d");
            oClock.ScheduleClockEvent(1.0, t => sOrder += "b");
            oClock.ScheduleClockEvent(1.0, t => sOrder += "c");
            oClock.DoClock(3.0);
            Assert.Equal("abcd", sOrder);
        }

        [Fact]
        public void RisingEdgeRegisterTakesItsInputAsItsClockGoesHigh()
        {
            ShiftDesign hw = new ShiftDesign();
            Assert.True(hw.StartRapidHardware());
            // The sources get their defaults first, so d holds a known value before it is set.
            hw.SystemInterface.ApplySignalSourceDefaults();
            MainClock oClock = hw.Structure.TopLevelComponent.MainClock;
            // Toggling until the clock is Low makes the next single toggle a rising edge.
            while (oClock.ClockOut[0].NodeState != NodeState.Low)
                oClock.ToggleClock();
            // d is changed while the clock is Low, so q1 only picks it up on the edge that
            // follows.
            hw.SystemInterface.GetSignalSource("d").ValueAsInt = 5;
            oClock.ToggleClock();
            Assert.Equal(5, hw.SystemInterface.GetSignalView("q1").ValueAsInt);
        }

        [Fact]
        public void ComponentKnowsItsDirectChildAndParent()
        {
            ShiftDesign hw = new ShiftDesign();
            Assert.True(hw.StartRapidHardware());
            Component oTop = hw.Structure.TopLevelComponent;
            Component oReg = hw.Structure.GetComponent("r1");
            // Each direction of the relationship is checked: top sees r1 as its child, and r1 sees
            // top as its parent.
            Assert.Equal(ComponentRelationship.ChildComponent, oTop.GetComponentRelationship(oReg));
            Assert.Equal(ComponentRelationship.ParentComponent, oReg.GetComponentRelationship(oTop));
        }

        [Fact]
        public void SharedDataIsFoundByTheNameItWasCachedUnder()
        {
            SharedDataCoordinator oCoordinator = new SharedDataCoordinator();
            ComponentSharedData oData = new ComponentSharedData();
            oCoordinator.CacheSharedData("Adder", oData);
            // Lookup by the cached name returns the same instance, not a copy.
            Assert.Same(oData, oCoordinator.GetSharedData("Adder"));
        }
    }
}
