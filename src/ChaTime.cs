/*
 * Turns readings of the Windows high-resolution performance counter into seconds. The constructor
 * reads the counter frequency once and then calls Reset, which sets both reference counts. GetTime
 * measures from the last Reset, GetElapsedTime measures from its own previous call, and
 * GetAbsoluteTime converts the raw count.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace LorveRel
{
    public class ChaTime
    {
        [DllImport("kernel32", EntryPoint = "QueryPerformanceCounter")]
        [SuppressUnmanagedCodeSecurity]
        static extern bool QueryPerformanceCounter(ref long PerformanceCount);

        [DllImport("kernel32", EntryPoint = "QueryPerformanceFrequency")]
        [SuppressUnmanagedCodeSecurity]
        static extern bool QueryPerformanceFrequency(ref long PerformanceFrequency);

        /// <summary>
        /// Counter value at the last Reset, which GetTime subtracts.
        /// </summary>
        private long baseTime;

        /// <summary>
        /// Counter value at the last Reset or GetElapsedTime call.
        /// </summary>
        private long elapsedTime;

        private long ticksPerSecond;

        public ChaTime()
        {
            // Every conversion to seconds divides by this frequency, so construction fails if the
            // frequency can't be read.
            if (!QueryPerformanceFrequency(ref ticksPerSecond))
            {
                throw new ApplicationException("ChaTime: Performance Frequency Unavailable");
            }

            Reset();
        }

        public double GetAbsoluteTime()
        {
            var time = 0L;

            QueryPerformanceCounter(ref time);

            return time / (double)ticksPerSecond;
        }

        public double GetElapsedTime()
        {
            var time = 0L;

            QueryPerformanceCounter(ref time);

            // Seconds since the previous call or Reset; for example, 3,000,000 ticks at 10,000,000
            // ticks per second gives 0.3 seconds.
            double elapsed = (time - elapsedTime) / (double)ticksPerSecond;

            elapsedTime = time;

            return elapsed;
        }

        public double GetTime()
        {
            var time = 0L;

            QueryPerformanceCounter(ref time);

            // This leaves baseTime unchanged, so repeated calls keep growing until Reset.
            return (time - baseTime) / (double)ticksPerSecond;
        }

        public void Reset()
        {
            var time = 0L;

            QueryPerformanceCounter(ref time);

            baseTime = time;
            elapsedTime = time;
        }

        public long Ticks()
        {
            var time = 0L;

            QueryPerformanceCounter(ref time);

            return time;
        }

        public long TicksPerSecond()
        {
            var frequency = 0L;

            // Reads the frequency again instead of returning ticksPerSecond.
            QueryPerformanceFrequency(ref frequency);

            return frequency;
        }
    }
}
