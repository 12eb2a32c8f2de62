/*
 * Measures spans from a start time to timestamps the caller passes in. Start sets the origin, and
 * End or Check record the latest, longest and shortest span. Once UpdateFreq has passed since the
 * last publication, they publish an average.
 */
namespace AlsaVik
{
    public class xStopWatch
    {
        protected double LastUpdateTime;
        protected double ElapsedTime;
        public int CheckCount;

        public double UpdateFreq { get; set; }
        public double StartTime { get; private set; }
        public double EndTime { get; private set; }
        public double Last { get; private set; }
        public double Peak { get; private set; }
        public double Min { get; private set; }
        public double Avg { get; private set; }

        public xStopWatch(double UpdateFreq)
        {
            this.UpdateFreq = UpdateFreq;

            this.ElapsedTime = 0.00;

            this.Last = 0.0;
            this.Peak = 0.0;
            // Starts at double.MaxValue so the first span always becomes the minimum; Peak and Min
            // are never reset afterwards.
            this.Min = double.MaxValue;
            this.Avg = 0.0;

            this.EndTime = this.LastUpdateTime = this.StartTime = xTime.Now();
        }

        public void Start(double StartTime)
        {
            this.StartTime = StartTime;
        }

        /// <summary>
        /// 구간 시간을 구한다
        /// </summary>
        /// <param name="EndTime">끝나는 시간</param>
        /// <returns>갱신가능할 때 참을 반환한다</returns>
        public bool End(double EndTime)
        {
            // Measured from the last Start. End does not move StartTime, so repeated End calls
            // without Start give growing spans from one origin.
            this.Last = EndTime - this.StartTime;
            this.ElapsedTime += this.Last;
            this.CheckCount++;

            if (this.Last > this.Peak)
            {
                this.Peak = this.Last;
            }

            if (this.Last < this.Min)
            {
                this.Min = this.Last;
            }

            // Example with UpdateFreq 1.0: spans 0.2, 0.3 and 0.4, the last ending at least 1.0
            // after LastUpdateTime, give Avg 0.9 / 3 = 0.3. The sums then restart for the next
            // window.
            if ((EndTime - this.LastUpdateTime) >= this.UpdateFreq)
            {
                this.Avg = this.ElapsedTime / this.CheckCount;
                this.LastUpdateTime = EndTime;
                this.ElapsedTime = 0.00;
                this.CheckCount = 0;

                return true;
            }

            return false;
        }

        /// <summary>
        /// 구간 체크를 한다
        /// </summary>
        /// <param name="CheckTime">체크하는 시간</param>
        /// <returns>갱신가능할 때 참을 반환한다</returns>
        public bool Check(double CheckTime)
        {
            this.Last = CheckTime - this.StartTime;
            this.ElapsedTime += this.Last;
            this.CheckCount++;

            if (this.Last > this.Peak)
            {
                this.Peak = this.Last;
            }

            if (this.Last < this.Min)
            {
                this.Min = this.Last;
            }

            // Unlike End, the sums are not cleared here, so Avg covers every span since End last
            // published, not just this window.
            if ((CheckTime - this.LastUpdateTime) >= this.UpdateFreq)
            {
                this.Avg = this.ElapsedTime / this.CheckCount;
                this.LastUpdateTime = CheckTime;

                return true;
            }

            return false;
        }
    }
}
