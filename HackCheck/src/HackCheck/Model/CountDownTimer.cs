/*
 * Counts a TimeSpan down in fixed steps on a Windows Forms timer and runs a callback when it
 * reaches zero. Start copies CountDown into CheckNowCountDownLeft and applies Interval to the
 * timer. Each tick subtracts Interval and reports the remaining time through UpdateCountDown and
 * PropertyChanged. Once the value is zero or below, the tick stops the timer before calling
 * ActionMethod. Reset restores the countdown given to the constructor without restarting, and
 * Start(DateTime?) counts down to a future moment. ActionMethod must be set before the countdown
 * finishes, because it is invoked without a null check.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace HackCheck.Model
{
    public class CountDownTimer : INotifyPropertyChanged, IDisposable
    {

        private TimeSpan _checkNowCountDownLeft;
        private TimeSpan _countDown;
        private Timer _timer;
        /// <summary>
        /// One second by default; a change only reaches the timer at the next Start, which copies
        /// it into the timer's millisecond interval.
        /// </summary>
        private TimeSpan _interval = new TimeSpan(0,0,1);
        private readonly TimeSpan _defaultCountDown;
        private Action _actionMethod;

        public TimeSpan CheckNowCountDownLeft
        {
            get
            {
                return _checkNowCountDownLeft;
            }

            private set
            {
                // Only real changes raise PropertyChanged, so a Reset on a timer that is already
                // reset notifies nobody.
                if (_checkNowCountDownLeft != value)
                {
                    _checkNowCountDownLeft = value;
                    OnPropertyChanged("CheckNowCountDownLeft");
                }
            }
        }

        public TimeSpan CountDown
        {
            get
            {
                return _countDown;
            }

            set
            {
                _countDown = value ;
            }
        }

        public TimeSpan Interval
        {
            get
            {
                return _interval;
            }

            set
            {
                _interval = value;
            }
        }

        public Action ActionMethod
        {
            get
            {
                return _actionMethod;
            }

            set
            {
                _actionMethod = value;
            }
        }

        public CountDownTimer(TimeSpan defaultCountDown)
        {
            _defaultCountDown = defaultCountDown;
            CountDown = _defaultCountDown;
            _timer = new System.Windows.Forms.Timer();
            _timer.Tick += Tick;
        }

        public delegate void CountdownDelegate(TimeSpan countDown);
        public event CountdownDelegate UpdateCountDown;
        public event PropertyChangedEventHandler PropertyChanged;

        private void Tick(object sender, EventArgs e)
        {
            // With Interval 1 s and CountDown 3 s the ticks report 2 s, 1 s and 0 s, and the third
            // tick stops the timer and runs the action.
            CheckNowCountDownLeft -= Interval;
            UpdateCountDown?.Invoke(CheckNowCountDownLeft);

            // Zero or below counts as finished. The timer is stopped before the action runs, so
            // a Start called from inside the action keeps the new countdown running.
            if (CheckNowCountDownLeft <= TimeSpan.Zero)
            {
                _timer.Stop();
                ActionMethod.Invoke();

            }
        }

        public void Start()
        {
            _timer.Interval = (int)Interval.TotalMilliseconds;
            CheckNowCountDownLeft = CountDown;
            UpdateCountDown?.Invoke(CheckNowCountDownLeft);
            _timer.Start();
        }

        public void Stop()
        {
            _timer.Stop();
        }

        public void Reset()
        {
            _timer.Stop();
            CountDown = _defaultCountDown;
            CheckNowCountDownLeft = CountDown;
        }

        public bool Start(DateTime? dateTime)
        {
            // A null or past moment returns false and leaves the timer and CountDown unchanged.
            if (dateTime.HasValue && dateTime.Value > DateTime.Now)
            {
                CountDown = dateTime.Value - DateTime.Now;
                Start();
                return true;
            }
                return false;
        }

        public void Dispose()
        {
            _timer.Dispose();
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
