/*
 * Delegate type matching the signature of a System.Timers elapsed-event handler.
 */
using System.Timers;

namespace Obbetec.Manager
{
    public delegate void TimerElapsedEventHandler(object sender, ElapsedEventArgs e);
}
