/*
 * Keeps every named signal source and signal view of the hardware in two hashtables keyed by name.
 * The Add methods first look the name up and return an existing entry, so names stay unique. The
 * Get methods return null on a miss, and the set, view, hide and format calls build on them.
 * BenchmarkIO drives the registered IO test source and optionally reads back the test view to time
 * transfers.
 */
using System;
using System.Collections;
using System.IO;

namespace RapidHDL
{
	/// <summary>
	/// Summary description for SystemInterface.
	/// </summary>
	public class SystemInterface : Component
	{
		public SystemControl SystemControl;
		public Hashtable SignalSources;
		public Hashtable SignalViews;

		RapidHardware oRapidHardware;

		const string IO_TEST_SOURCE = "io_test_source";
		const string IO_TEST_VIEW = ".io_test";


		public SystemInterface(RapidHardware poRapidHardware) : base(poRapidHardware, "system_interface")
		{
			SignalSources = new Hashtable();
			SignalViews = new Hashtable();
			oRapidHardware = poRapidHardware;
			SystemControl = new SystemControl(oRapidHardware);
		}


		/// <summary>
		/// Add a signal source, or return the existing one of the same name
		/// </summary>
		public SignalSource AddSignalSource(string psName, int piWidth, int piValue)
		{
			SignalSource oSignalSource;

			// An existing source is returned unchanged, so a different width or value passed with
			// the same name is ignored.
			oSignalSource = GetSignalSource(psName);
			if (oSignalSource != null)
				return oSignalSource;

			oSignalSource = new SignalSource(psName, piWidth, piValue);
			SignalSources.Add(psName, oSignalSource);
			return oSignalSource;
		}


		public SignalSource AddSignalSource(string psName, int piWidth, string psValue)
		{
			SignalSource oSignalSource;

			oSignalSource = GetSignalSource(psName);
			if (oSignalSource != null)
				return oSignalSource;

			// The source is created with value 0, and then the string value replaces it through
			// ValueAsString.
			oSignalSource = new SignalSource(psName, piWidth, 0);
			oSignalSource.ValueAsString = psValue;
			SignalSources.Add(psName, oSignalSource);
			return oSignalSource;
		}


		public SignalSource AddSignalSource(string psName, NodeVector pnvSink, int piValue)
		{
			// The width is the sink's node count. If the name already existed, that existing
			// source is still connected to this sink.
			SignalSource oSignalSource = AddSignalSource(psName, pnvSink.Nodes.Count, piValue);
			oSignalSource.ConnectNodeVector(pnvSink, piValue);
			return oSignalSource;
		}


		public SignalSource AddSignalSource(string psName, NodeVector pnvSink, string psValue)
		{
			SignalSource oSignalSource = AddSignalSource(psName, pnvSink.Nodes.Count, psValue);
			oSignalSource.ConnectNodeVector(pnvSink, psValue);
			if (oSignalSource != null)
				oSignalSource.ValueAsString = psValue;
			return oSignalSource;
		}


		public SignalView AddSignalView(string psName, NodeVector pnvNodeVector)
		{
			// Covers the whole vector with no padding; for 8 nodes this is bits 0 through 7.
			return AddSignalView(psName, pnvNodeVector, 0, pnvNodeVector.Nodes.Count-1, false);
		}


		public SignalView AddSignalView(string psName, NodeVector pnvNodeVector, int piStartBit, int piEndBit, bool pbPadLeft)
		{
			SignalView oSignalView;

			oSignalView = GetSignalView(psName);
			if (oSignalView != null)
				return oSignalView;

			oSignalView = new SignalView(psName, pnvNodeVector, piStartBit, piEndBit, pbPadLeft);
			SignalViews.Add(psName, oSignalView);
			return oSignalView;
		}


		public SignalView AddSignalView(string psName, string psPath)
		{
			NodeVector oNodeVector = oRapidHardware.Structure.GetNodeVector(psPath);	

			return AddSignalView(psName, oNodeVector);
		}


		public SignalView AddSignalView(string psPath)
		{
			NodeVector oNodeVector = oRapidHardware.Structure.GetNodeVector(psPath);	

			// The path doubles as the view name, and the assertion only fires in debug builds.
			System.Diagnostics.Debug.Assert(oNodeVector != null, "Bad Path " + psPath);
			return AddSignalView(psPath, oNodeVector);
		}



		public SignalView GetSignalView(string psName)
		{
			if (SignalViews.Contains(psName))
				return (SignalView)SignalViews[psName];
			return null;
		}


		public SignalSource GetSignalSource(string psName)
		{
			if (SignalSources.Contains(psName))
				return (SignalSource)SignalSources[psName];
			return null;
		}


		public bool SetSignal(string psName, string sValue)
		{
			SignalSource oSignalSource = GetSignalSource(psName);
			// Returns false when no source has this name; views cannot be set this way.
			if (oSignalSource == null)
				return false;
			oSignalSource.ValueAsString = sValue;
			return true;
		}


		public bool SetSignal(string psName, int piValue)
		{
			SignalSource oSignalSource = GetSignalSource(psName);
			if (oSignalSource == null)
				return false;
			oSignalSource.ValueAsInt = piValue;
			return true;
		}


		public string ViewSignal(string psName)
		{
			SignalView oSignalView = GetSignalView(psName);
			// Views are checked before sources, so a view wins when both share a name. "x" is
			// returned when neither exists.
			if (oSignalView != null)
				return oSignalView.ValueAsString;

			SignalSource oSignalSource = GetSignalSource(psName);
			if (oSignalSource != null)
				return oSignalSource.ValueAsString;

			return "x";
		}


		public int ViewSignalAsInt(string psName)
		{
			string sValue = ViewSignal(psName);
			return Conversion.StringBinaryToInt(sValue);
		}


		public void ListAll()
		{
			foreach (SignalSource oSource in SignalSources.Values)
			{
				Console.WriteLine(oSource.Name + " - " + oSource.ValueAsString);
			}
			foreach (SignalView oView in SignalViews.Values)
			{
				Console.WriteLine(oView.Name + " - " + oView.ValueAsString + "\t {" + oView.GetSimulationState() + "}");

			}
		}


		/// <summary>
		/// This function performs a benchmark of the IO connects to the target.
		/// If specified, it will also read back each write and report the first
		/// mismatch of a pass.  The piClockCycles parameter is normally 1.
		/// if the value is zero, no clock cycles are perfored between IO.
		/// </summary>
		/// <returns>IO transfers per second</returns>
		public double BenchmarkIO(int piCountInThousands, int piClockCycles, bool pbWriteOnly)
		{
			// Both the IO test source and the test view must already be registered under these
			// names before benchmarking.
			SignalSource oIOSource = RapidHardware.SystemInterface.GetSignalSource(IO_TEST_SOURCE);
			SignalView oIOView = RapidHardware.SystemInterface.GetSignalView(IO_TEST_VIEW);
			Timer oTimer = new Timer();
			int iCount = 0;
			Transcript oTranscript = RapidHardware.Transcript;

			oTranscript.AddTranscript("Start IO Benchmark -- \nCount - " + piCountInThousands.ToString() + "K\nClock Cycles - " + piClockCycles.ToString() + "\n WriteOnly - " + pbWriteOnly.ToString());

			oTimer.Start();		
			// Each outer pass writes 256 values, and there are four passes per thousand, so the
			// count is 1024 per thousand; 2 gives 8 passes and 2048 transfers.
			for (int iOuterCount = 0; iOuterCount < (piCountInThousands * 4); iOuterCount++)
			{
				for (int iInnerCount = 0; iInnerCount < 256; iInnerCount++)
				{
					iCount++;
					oIOSource.ValueAsInt = iInnerCount;
					// With zero clock cycles the clock is not advanced between a write and its
					// read-back.
					if (piClockCycles > 0)
						SystemControl.Go(piClockCycles);

					if (!pbWriteOnly)
					{
						if (oIOView.ValueAsInt != iInnerCount)
						{
							RapidHardware.Transcript.AddTranscript("Benchmark IO Test Failed " + iInnerCount.ToString() + "!=" + oIOView.ValueAsInt.ToString() + " on cycle " + iOuterCount.ToString());
							// The break ends only the current pass; later passes still run, and
							// the failing transfer is already included in iCount.
							break;
						}
					}
				}
			}
			oTimer.Stop();

			// Transfers per second, for example 2048 transfers over 0.5 seconds gives 4096.
			double dTPS = iCount / oTimer.Duration;

			RapidHardware.Transcript.AddTranscript("IO Transfers - " + iCount.ToString() + "\nSeconds - " + oTimer.Duration.ToString() + "\nTPS - " + dTPS.ToString());
			RapidHardware.Transcript.AddTranscript("IO Test Complete");

			return dTPS;
		}


		public void HideSignalView(string psName, bool pbHide)
		{
			SignalView oSignalView = GetSignalView(psName);
			// An unknown name is silently ignored here and in the other hide and format methods.
			if (oSignalView == null)
				return;

			oSignalView.Hidden = pbHide;
		}


		public void HideSignalSource(string psName, bool pbHide)
		{
			SignalSource oSignalSource = GetSignalSource(psName);
			if (oSignalSource == null)
				return;

			oSignalSource.Hidden = pbHide;
		}


		public void FormatSignalView(string psName, SignalFormat psfFormat)
		{
			SignalView oSignalView = GetSignalView(psName);
			if (oSignalView == null)
				return;

			oSignalView.SignalFormat = psfFormat;
		}


		public void FormatSignalSource(string psName, SignalFormat psfFormat)
		{
			SignalSource oSignalSource = GetSignalSource(psName);
			if (oSignalSource == null)
				return;

			oSignalSource.SignalFormat = psfFormat;
		}


		public void ApplySignalSourceDefaults()
		{
			// Loop through all. Get/Set to auto calc source values
			foreach (SignalSource oSignalSource in SignalSources.Values)
			{
				// Reads each source's value and writes it back through the setter for every
				// registered source.
				oSignalSource.ValueAsString = oSignalSource.ValueAsString;
			}
		}
	} // class SystemInterface
} // namespace RapidHDL
