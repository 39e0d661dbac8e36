/*
 * Prints a log entry to the console only when its LogType is listed in DisplayLogs and
 * EnableDisplayToConsole is true; otherwise the entry is dropped.
 */
using System;
using System.Collections;

namespace RapidHDL
{
    public class InternalLog
    {
        public Boolean EnableDisplayToConsole;
        public ArrayList DisplayLogs;

        public InternalLog()
        {
            DisplayLogs = new ArrayList();
        }

        public void Log(LogType peLogType, String psLogEntry)
        {
            if(DisplayLogs.Contains(peLogType))
                if (EnableDisplayToConsole)
                    Console.WriteLine(psLogEntry);
        }
    }
}
