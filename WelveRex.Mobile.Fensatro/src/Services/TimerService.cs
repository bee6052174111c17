using System;
using System.Timers;
namespace WelveRex.Mobile.Fensatro.Services
{
    public class TimerService
    {
        private static TimerService _instance;
        private System.Timers.Timer _timer;
        private Action _callback;
        private long _tickCount;
        /// <summary>
        /// Created on first access and then reused, so every caller shares one timer, callback and
        /// tick count.
        /// </summary>
        public static TimerService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TimerService();
                }
                return _instance;
            }
        }
        private TimerService()
        {
            _timer = new System.Timers.Timer();
            _timer.Interval = 1000; // 1000 milliseconds = 1 second
            _timer.Elapsed += Timer_Elapsed;
            _tickCount = 0;
        }
        /// <summary>
        /// Raised once per interval, on a thread-pool thread unless a synchronizing object is set;
        /// counts the tick, then runs the callback if one is set.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _tickCount++;
            _callback?.Invoke();
        }
        public void StartTimer(Action callback)
        {
            // Restarting resets the count and replaces any earlier callback.
            _tickCount = 0;
            _callback = callback;
            _timer.Start();
        }
        public void StopTimer()
        {
            _timer.Stop();
            // Clearing the callback means an Elapsed event that still arrives only increments the
            // count.
            _callback = null;
        }
        public bool IsRunning => _timer.Enabled;
        public void UpdateInterval(double milliseconds)
        {
            _timer.Interval = milliseconds;
        }
        public long TickCount => _tickCount;
        /// <summary>
        /// Example: 5 ticks at 1000 ms give 5.0 seconds; all ticks are scaled by the current
        /// Interval.
        /// </summary>
        public double ElapsedSeconds => (_tickCount * _timer.Interval) / 1000.0;

    }
}
