using System.Threading;
using System.Windows.Input;

namespace AlbeLix.Helper
{
    /// <summary>
    /// Lets only one instance of the program run; a second start wakes the first one.
    /// </summary>
    public static class SingleInstance
    {
        private static Mutex _mutex;

        /// <summary>
        /// Returns false when another instance already runs; that instance then runs the command when signalInstance is true.
        /// </summary>
        public static bool Register(string name, ICommand command, bool signalInstance)
        {
            _mutex = new Mutex(true, name + ".Mutex", out var createdNew);
            var signal = new EventWaitHandle(false, EventResetMode.AutoReset, name + ".Signal");

            if (!createdNew)
            {
                if (signalInstance)
                    signal.Set();

                return false;
            }

            var listener = new Thread(() =>
            {
                while (signal.WaitOne())
                {
                    ViewHelper.ExecuteOnGuiThread(() =>
                    {
                        if (command.CanExecute(null))
                            command.Execute(null);
                    });
                }
            });
            listener.IsBackground = true;
            listener.Start();

            return true;
        }
    }
}
