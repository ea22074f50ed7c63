/*
 * Creates ITimer instances driven by the app dispatcher's StartTimer. Both factory methods build
 * the same DeviceTimer. The main variant routes the callback through
 * MainThread.BeginInvokeOnMainThread, while the background variant calls it directly on the
 * dispatcher tick. Each timer stops ticking once Dispose has set its flag.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;

namespace SolmeTix.Platform
{
    class DispatcherTimerFactory : ITimerFactory
    {
        public ITimer CreateAndStartMainTimer(Action<ITimer> callback, object state, int dueTime, int period)
        {
            return new DeviceTimer((ITimer timer) => 
            {
                Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() => callback(timer));
            }, state, dueTime, period);
        }

        public ITimer CreateAndStartBackgroundTimer(Action<ITimer> callback, object state, int dueTime, int period)
        {
            return new DeviceTimer(callback, state, dueTime, period);
        }

        private class DeviceTimer : ITimer
        {
            private readonly object _state;
            private readonly int _period;
            private readonly Action<ITimer> _callback;
            private volatile bool _disposed;

            public DeviceTimer(Action<ITimer> callback, object state, int dueTime, int period)
            {
                _callback = callback;
                _period = period;
                // The first tick comes after dueTime (-1 never starts); Start then repeats every
                // period, or with period -1 fires once and disposes.
                if (dueTime >= 0)
                {
                    Application.Current.Dispatcher.StartTimer(TimeSpan.FromMilliseconds(dueTime), () =>
                    {
                        Start();
                        // Returning false stops this one-shot due-time timer; the repeating timer
                        // is started separately in Start.
                        return false;
                    });
                }
                _state = state;
            }

            void Start()
            {
                if (_disposed)
                    return;
                // The first call happens here directly. With dueTime 100 and period 500, the
                // callback runs at about 100 ms, 600 ms, 1100 ms and so on.
                Elapsed();
                if (_period == -1)
                {
                    Dispose();
                    return;
                }

                Application.Current.Dispatcher.StartTimer(TimeSpan.FromMilliseconds(_period), Elapsed);
            }

            public int Period => _period;

            public object State => _state;

            bool Elapsed()
            {
                if (_disposed)
                    return false;
                _callback(this);
                // A true result tells StartTimer to schedule the next tick, so disposing inside
                // the callback ends the repetition.
                return !_disposed;
            }

            public void Dispose()
            {
                _disposed = true;
            }
        }
    }
}
