// Test-only stand-in for WPF's Dispatcher (WindowsBase) on .NET 10: Invoke runs the callback at once.
namespace System.Windows.Threading
{
    public class Dispatcher
    {
        public void Invoke(Action callback) => callback();
    }
}
