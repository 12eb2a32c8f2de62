/*
 * Times a block of code from construction to Dispose, so it fits a using statement. When given an
 * ID, it adds the count, total time and peak time to a PlayData shared under that ID in the static
 * DB. All work is skipped while the static Enable flag is false.
 */
using System;

namespace AlsaVik
{
    public class xSlowMonitor : IDisposable
    {
        public class PlayData
        {
            public int PlayCount;
            public double PlayTime;
            public double PeakTime;
        }

        protected double MonitorSpeed;
        protected string Message;
        public double StartTime;
        public static xDictionary<string, PlayData> DB = new xDictionary<string, PlayData>();
        public static bool Enable = false;
        public PlayData Data;

        public xSlowMonitor(double MonitorSpeed, string Message = "0", string ID = null)
        {
            if (Enable == false)
            {
                return;
            }

            if (ID != null)
            {
                // The xDictionary indexer returns null for an unknown ID, so a new record is
                // created and stored; later monitors with the same ID add into it.
                this.Data = DB[ID];
                if (this.Data == null)
                {
                    this.Data = new PlayData();
                    DB[ID] = this.Data;
                }
            }

            this.MonitorSpeed = MonitorSpeed;
            this.Message = Message;

            this.StartTime = xTime.Now();
        }

        public void Dispose()
        {
            if (Enable == false)
            {
                return;
            }

            double ElapsedTime = xTime.Now() - this.StartTime;

            if (this.Data != null)
            {
                this.Data.PlayCount++;
                this.Data.PlayTime += ElapsedTime;
                if (this.Data.PeakTime < ElapsedTime)
                {
                    this.Data.PeakTime = ElapsedTime;
                }
            }

            Message = null;
        }
    }
}
