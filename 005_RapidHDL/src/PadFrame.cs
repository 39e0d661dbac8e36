/*
 * Generates a PINS.v Verilog module that wraps the design module TOP in pad cells for pins 1 to
 * 40. Pins are assigned through the Assign methods, which expand a multi-bit signal into one pin
 * per bit and all go through CheckPinAvailable, so no pin is used twice. When the hardware raises
 * HardwareStarted, WritePadframeVerilog writes the port list, declarations and wires, an instance
 * of TOP joined to those wires, and then one pad instance per assigned input, output, VDD and GND
 * pin.
 */
using System;
using System.Collections.Generic;

namespace RapidHDL
{
    public class PadFrame : RapidHardware
    {

        /// <summary>
        /// Maps each pin number to the port name, or a bit name such as NAME[2], that its pad
        /// connects to.
        /// </summary>
        private Dictionary<int, string> disInputPins = new Dictionary<int, string>();
        private Dictionary<int, string> disOutputPins = new Dictionary<int, string>();
        /// <summary>
        /// A value of 0 means not yet assigned; CheckPinAvailable rejects pin 0, so it can never
        /// clash with a real pin.
        /// </summary>
        private int iGndPin = 0;
        private int iVDDPin = 0;

        private void CheckPinAvailable(int piPin)
        {
            // Valid pins are 1 through 40, and a pin already held by an input, output, GND or VDD
            // is refused with an exception naming its current use.
            if ((piPin <= 0) || (piPin > 40)) throw new Exception("Pin " + piPin.ToString() + " is not between 0 and 40!");
            if (disInputPins.ContainsKey(piPin)) throw new Exception("Pin " + piPin.ToString() + " is already assigned to " + disInputPins[piPin] + ".");
            if (disOutputPins.ContainsKey(piPin)) throw new Exception("Pin " + piPin.ToString() + " is already assigned to " + disOutputPins[piPin] + ".");
            if (iGndPin == piPin) throw new Exception("Pin " + piPin.ToString() + " is already assigned to GND.");
            if (iVDDPin == piPin) throw new Exception("Pin " + piPin.ToString() + " is already assigned to VDD.");
        }

        private void AddInputPin(int piPin, string psBit)
        {
            CheckPinAvailable(piPin);
            disInputPins.Add(piPin, psBit);
        }

        private void AddOutputPin(int piPin, string psBit)
        {
            CheckPinAvailable(piPin);
            disOutputPins.Add(piPin, psBit);
        }

        public void AssignPinOutput(string psSignalView, int piStartPin)
        {
            SignalView lSignalView = this.SystemInterface.GetSignalView(psSignalView);
            if (lSignalView.Width == 1)
            {
                AddOutputPin(piStartPin, lSignalView.NameHDL);
            }
            else
            {
                // A wider view takes one consecutive pin per bit, starting at piStartPin; for
                // example, width 4 from pin 10 gives pins 10-13 for NAME[0] through NAME[3].
                int liPin = piStartPin;
                for (int li = 0; li < lSignalView.Width; li++)
                {
                    AddOutputPin(liPin, lSignalView.NameHDL + "[" + li.ToString() + "]");
                    liPin++;
                }
            }
        }

        /// <summary>
        /// Uses the same pin layout as AssignPinOutput, but for a signal source driving input pads.
        /// </summary>
        public void AssignPinInput(string psSignalSource, int piStartPin)
        {
            SignalSource lSignalSource = this.SystemInterface.GetSignalSource(psSignalSource);
            if (lSignalSource.Width == 1)
            {
                AddInputPin(piStartPin, lSignalSource.NameHDL);
            }
            else
            {
                int liPin = piStartPin;
                for (int li = 0; li < lSignalSource.Width; li++)
                {
                    AddInputPin(liPin, lSignalSource.NameHDL + "[" + li.ToString() + "]");
                    liPin++;
                }
            }
        }

        public void AssignPinGND(int piPin)
        {
            CheckPinAvailable(piPin);
            // Calling this again moves GND to the new pin and frees the previous one, since only
            // the latest number is kept.
            iGndPin = piPin;
        }

        public void AssignPinVDD(int piPin)
        {
            CheckPinAvailable(piPin);
            iVDDPin = piPin;
        }

        public void AssignPinCLK(int piPin)
        {
            // The name CLK_I becomes the wire w_clk_i in WriteInputPin, matching the wire that
            // WritePadframeVerilog always declares.
            AddInputPin(piPin, "CLK_I");
        }

        public void AssignPinRESET(int piPin)
        {
            // This pad drives w_reset_i, which is declared only when Settings.UseReset is set.
            AddInputPin(piPin, "RESET_I");
        }

        
        public void WritePadframeVerilog()
        {
            int liSignalSources = this.SystemInterface.SignalSources.Count-1;
            int liSignalViews = this.SystemInterface.SignalViews.Count-1;
            // Each count is reduced by one, so nothing is written when sources and views total two
            // or fewer; for example, one of each gives 0 + 0.
            if ((liSignalSources + liSignalViews) <= 0) return;

            if ((this.Settings.UseFIFO == true) || (this.Settings.UseSDRAM == true) || (this.Settings.UseTestBus == true))
            {
                throw new Exception("UseFIFO, UseSDRAM, UseTestBus settings are not supported.");
            }

            ScriptHelper loScript = new ScriptHelper(this);
            loScript.NewFile("PINS.v");

            // The port list holds the clock, the reset if used, then every source and view not
            // marked IsIOTest. Every entry is added with a trailing comma, and RemoveStringEnding
            // is applied to the finished list before ");" closes it.
            string lsLine = "module PINS(";
            lsLine = loScript.BuildString(lsLine, "CLK_I,", 1);
            if (this.Settings.UseReset == true)
            {
                lsLine = loScript.BuildString(lsLine, "RESET_I,", 1);
            }
            SignalSource loSignalSource = null;
            SignalView lSignalView = null;
            int liMSB;
            foreach (object loObject in this.SystemInterface.SignalSources.Values)
            {
                loSignalSource = (SignalSource)loObject;
                if (loSignalSource.IsIOTest == false) lsLine = loScript.BuildString(lsLine, loSignalSource.NameHDL + ",", 1);
            }
            foreach (object loObject in this.SystemInterface.SignalViews.Values)
            {
                lSignalView = (SignalView)loObject;
                if (lSignalView.IsIOTest == false) lsLine = loScript.BuildString(lsLine, lSignalView.NameHDL + ",", 1);
            }
            lsLine = loScript.RemoveStringEnding(lsLine, 1);
            loScript.WriteLine(lsLine);

            loScript.WriteLine(");");

            // Sources become inputs and views become outputs, each with the width VerilogVector
            // gives it.
            lsLine = "";
            lsLine = loScript.BuildString(lsLine, "input CLK_I;", 1);
            if (this.Settings.UseReset == true)
            {
                lsLine = loScript.BuildString(lsLine, "input RESET_I;", 1);
            }
            foreach (object loObject in this.SystemInterface.SignalSources.Values)
            {
                loSignalSource = (SignalSource)loObject;
                if (loSignalSource.IsIOTest == false) lsLine = loScript.BuildString(lsLine, "input " + loScript.VerilogVector(loSignalSource.NameHDL, loSignalSource.Width) + ";", 1);
            }
            foreach (object loObject in this.SystemInterface.SignalViews.Values)
            {
                lSignalView = (SignalView)loObject;
                if (lSignalView.IsIOTest == false) lsLine = loScript.BuildString(lsLine, "output " + loScript.VerilogVector(lSignalView.NameHDL, lSignalView.Width) + ";", 1);
            }
            loScript.WriteLine(lsLine);
            loScript.BlankLine();

            // Internal wires use w_ plus the lowercased port name and are declared as [width-1:0]
            // for wider signals; for example, a 4-bit NAME gives wire [3:0] w_name.
            lsLine = "";
            lsLine = loScript.BuildString(lsLine, "wire w_clk_i;", 1);
            if (this.Settings.UseReset == true)
            {
                lsLine = loScript.BuildString(lsLine, "wire w_reset_i;", 1);
            }

            foreach (object loObject in this.SystemInterface.SignalSources.Values)
            {
                loSignalSource = (SignalSource)loObject;
                if (loSignalSource.IsIOTest == false)
                {
                    if (loSignalSource.Width > 1)
                    {
                        liMSB = loSignalSource.Width - 1;
                        lsLine = loScript.BuildString(lsLine, "wire [" + liMSB.ToString() + ":0] w_" + loSignalSource.NameHDL.ToLower() + ";", 1);
                    }
                    else
                        lsLine = loScript.BuildString(lsLine, "wire w_" + loSignalSource.NameHDL.ToLower() + ";", 1);
                }
            }
            foreach (object loObject in this.SystemInterface.SignalViews.Values)
            {
                lSignalView = (SignalView)loObject;
                if (lSignalView.IsIOTest == false)
                {
                    if (lSignalView.Width > 1)
                    {
                        liMSB = lSignalView.Width - 1;
                        lsLine = loScript.BuildString(lsLine, "wire [" + liMSB.ToString() + ":0] w_" + lSignalView.NameHDL.ToLower() + ";", 1);
                    }
                    else
                        lsLine = loScript.BuildString(lsLine, "wire w_" + lSignalView.NameHDL.ToLower() + ";", 1);
                }
            }

            loScript.WriteLine(lsLine);
            loScript.BlankLine();

            // TOP's ports are joined by name to the w_ wires, not to this module's own ports; the
            // pad instances written below link each port to its wire.
            loScript.WriteLine("TOP top");
            lsLine = "(";
            lsLine = loScript.BuildString(lsLine, ".CLK_I(w_clk_i),", 1);
            if (this.Settings.UseReset == true) lsLine = loScript.BuildString(lsLine, ".RESET_I(w_reset_i),", 1);
            foreach (object loObject in this.SystemInterface.SignalSources.Values)
            {
                loSignalSource = (SignalSource)loObject;
                if (loSignalSource.IsIOTest == false) lsLine = loScript.BuildString(lsLine, "." + loSignalSource.NameHDL + "(w_" + loSignalSource.NameHDL.ToLower() + "),", 1);
            }
            foreach (object loObject in this.SystemInterface.SignalViews.Values)
            {
                lSignalView = (SignalView)loObject;
                if (lSignalView.IsIOTest == false)
                {
                    lsLine = loScript.BuildString(lsLine, "." + lSignalView.NameHDL + "(w_" + lSignalView.NameHDL.ToLower() + "),", 1);
                }
            }

            lsLine = loScript.RemoveStringEnding(lsLine, 1);
            loScript.WriteLine(lsLine);
            loScript.WriteLine(" );");
            loScript.BlankLine();

            // Each input pad reads the port or port bit and drives the matching lowercased w_
            // wire, so NAME[2] drives w_name[2].
            foreach (KeyValuePair<int,string> loPair in disInputPins)
            {
                WriteInputPin(loPair.Key, loPair.Value, loScript);
            }

            loScript.BlankLine();
            foreach (KeyValuePair<int, string> loPair in disOutputPins)
            {
                WriteOutputPin(loPair.Key, loPair.Value, loScript);
            }

            loScript.BlankLine();
            // VDD and then GND are always written; an unassigned one appears with pin number 0.
            WritePowerPin(iVDDPin, "vdd", loScript);

            loScript.BlankLine();
            WritePowerPin(iGndPin, "gnd", loScript);

            loScript.BlankLine();
            loScript.WriteLine("endmodule");

            loScript.CloseFile();

        }

        /// <summary>
        /// DataInB goes to a wire dummyN declared for that pin alone (for example dummy7 for pin
        /// 7), so these names never collide between pins.
        /// </summary>
        private void WriteInputPin(int piPin, string psName,ScriptHelper poScript)
        {
            string lsLine = "wire dummy" + piPin.ToString() + ";";
            lsLine = poScript.BuildString(lsLine, "PadInC PIN" + piPin.ToString() + "(", 0);
            lsLine = poScript.BuildString(lsLine, ".Pad(" + psName + "),", 1);
            lsLine = poScript.BuildString(lsLine, ".DataIn(w_" + psName.ToLower() + "),", 1);
            lsLine = poScript.BuildString(lsLine, ".DataInB(dummy" + piPin.ToString() + ")", 1);
            lsLine = poScript.BuildString(lsLine, ");", 1);
            poScript.WriteLine(lsLine);
        }

        private void WriteOutputPin(int piPin, string psName, ScriptHelper poScript)
        {
            string lsLine = "PadOut PIN" + piPin.ToString() + "(";
            lsLine = poScript.BuildString(lsLine, ".Pad(" + psName + "),", 1);
            lsLine = poScript.BuildString(lsLine, ".DataOut(w_" + psName.ToLower() + ")", 1);
            lsLine = poScript.BuildString(lsLine, ");", 1);
            poScript.WriteLine(lsLine);
        }

        /// <summary>
        /// The pad type is Vdd only for the name vdd, in any letter case, and Gnd for anything
        /// else. The supply wire w_vdd or w_gnd is driven by a fake_vdd or fake_gnd instance
        /// written just before the pad.
        /// </summary>
        private void WritePowerPin(int piPin, string psName, ScriptHelper poScript)
        {
            string lsName = psName.ToLower();
            string lsPadType = "Gnd";
            if (lsName == "vdd") lsPadType = "Vdd";

            string lsPinLine = "wire w_" + lsName + ";";
            lsPinLine = poScript.BuildString(lsPinLine, "fake_" + lsName + " " + lsName + "_fake(.Y(w_" + lsName + "));", 0);
            lsPinLine = poScript.BuildString(lsPinLine, "Pad" + lsPadType + " PIN" + piPin.ToString() + "(", 0);
            lsPinLine = poScript.BuildString(lsPinLine, "." + lsPadType + "(w_" + lsName + ")", 1);
            lsPinLine = poScript.BuildString(lsPinLine, ");", 1);

            poScript.WriteLine(lsPinLine);
        }

        private void WriteGNDPin(int piPin, string psName, ScriptHelper poScript)
        {
            string lsName = psName.ToLower();
            string lsPadType = "Gnd";
            if (lsName == "vdd") lsPadType = "Vdd";

            string lsPinLine = "wire w_" + lsName + ";";
            lsPinLine = poScript.BuildString(lsPinLine, "fake_" + lsName + " " + lsName + "_fake(.Y(w_" + lsName + "));", 0);
            lsPinLine = poScript.BuildString(lsPinLine, "Pad" + lsPadType + " PIN" + piPin.ToString() + "(", 0);
            lsPinLine = poScript.BuildString(lsPinLine, "." + lsPadType + "(w_" + lsName + ")", 1);
            lsPinLine = poScript.BuildString(lsPinLine, ");", 1);

            poScript.WriteLine(lsPinLine);
        }

        public override bool EventHandler(RapidHardwareEventTypes pEventType, object oParam1, object oParam2)
        {
            // The pad file is written on HardwareStarted before the base handler runs, and the
            // base result is returned for every event type.
            if (pEventType == RapidHardwareEventTypes.HardwareStarted)
            {
                WritePadframeVerilog();
            }
            return base.EventHandler(pEventType, oParam1, oParam2);
        }
    }
}
