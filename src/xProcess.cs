/*
 * Reads the memory, start time, processor time and thread count of a process, using the current
 * process when none is passed. That process is looked up once, when the type is first used, and
 * every call reuses it; the memory and thread count are refreshed on each call.
 */
using System;
using System.Diagnostics;

namespace AlsaVik
{
    public class xProcess : xObject
    {
        static Process s_current_process = Process.GetCurrentProcess();

        public static long GetMemory(Process process = null)
        {
            if (null == process) process = s_current_process;
            process.Refresh();
            return process.WorkingSet64;
        }

        public static DateTime StartTime(Process process = null)
        {
            if (null == process) process = s_current_process;
            return process.StartTime;
        }

        public static TimeSpan TotalTime(Process process = null)
        {
            if (null == process) process = s_current_process;
            return process.TotalProcessorTime;
        }

        public static int ThreadCount(Process process = null)
        {
            if (null == process) process = s_current_process;
            process.Refresh();
            return process.Threads.Count;
        }
    }
}
