/*
 * Holds the simulation clock and a list of component tests for a RapidHardware design. The
 * constructor resets the clock and schedules ResetSimulationEvent at time 1, which initialises the
 * top-level component. The trace methods look components and node vectors up by path in the
 * structure and mark them for tracing, and TestComponents runs the queued tests.
 */
using System;
using System.Collections;

namespace RapidHDL
{
	public class Simulation
	{
		public RapidHardware RapidHardware;
		public Clock Clock;
		public ArrayList ComponentTests;			 

		public Simulation(RapidHardware poRapidHardware)
		{
			this.RapidHardware = poRapidHardware;
			this.Clock = new Clock(poRapidHardware);

			this.Clock.Reset();
			this.Clock.ScheduleClockEvent(1, new Clock.ClockEvent(this.ResetSimulationEvent));

			ComponentTests = new ArrayList();
		}

		public void SetComponentTrace(string psPath, string psLabel)
		{
			Component oComponent = this.RapidHardware.Structure.GetComponent (psPath);
				oComponent.SetTrace(psLabel);
		}

		public void SetNodeVectorTrace(string psPath, string psLabel)
		{
			NodeVector oNodeVector = this.RapidHardware.Structure.GetNodeVector (psPath);

			// Traces the net behind each bit rather than the node itself.
			foreach (Node oNode in oNodeVector.Nodes)
			{
				oNode.Net.SetTrace (psLabel);
			}
		}

		public void SetNodeVectorTrace(string psPath, int piBit, string psLabel)
		{
			NodeVector oNodeVector = this.RapidHardware.Structure.GetNodeVector (psPath);

			Node oNode = (Node)oNodeVector.Nodes[piBit];
			oNode.Net.SetTrace (psLabel);

		}

		/// <summary>
		/// Does the same lookup and SetTrace call as SetComponentTrace.
		/// </summary>
		public void AddNetTrace(string psPath, string psLabel)
		{
			Component oComponent = this.RapidHardware.Structure.GetComponent(psPath);
			oComponent.SetTrace(psLabel);
		}

		public void ResetSimulationEvent(double timeNow)
		{
            // The initialise call runs outside Debug.Assert, so release builds initialise too.
            bool bInitialized = this.RapidHardware.Structure.TopLevelComponent.BaseInitializeSimulation();
            System.Diagnostics.Debug.Assert(bInitialized == true);
		}

		public void AddComponentTest(string psTestName, string psComponentPath)
		{
			ComponentTestParameter oComponentTest = new ComponentTestParameter();

			oComponentTest.ComponentPath = psComponentPath;
			oComponentTest.TestName = psTestName;

			ComponentTests.Add(oComponentTest);
		} 
		/// <summary>
		/// Runs the queued tests in the order they were added and returns one result line per
		/// failing test; when all pass, or with no tests, it returns an empty string.
		/// </summary>
		public string TestComponents()
		{
			//output
			string sOutput = "";
			string sResult = "";

			foreach(ComponentTestParameter oComponentTest in ComponentTests)
			{
				// A path of ALL, in any case, runs the named test over the whole structure through
				// TestAll.
				if (oComponentTest.ComponentPath.ToUpper() == "ALL")
				{
					sResult = this.RapidHardware.Structure.TestAll(oComponentTest.TestName);
				} 
				else
				{
					sResult = this.RapidHardware.Structure.TestComponent(oComponentTest.TestName, oComponentTest.ComponentPath);
				}
	
				// Results that are empty or only whitespace count as passes.
				if (sResult.Trim() != "")
					sOutput += sResult + "\n";
			}

			return sOutput;
		}
	}
}
