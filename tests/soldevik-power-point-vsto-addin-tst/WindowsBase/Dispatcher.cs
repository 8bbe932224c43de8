namespace System.Windows.Threading
{
    public class Dispatcher
    {
        public void Invoke(Action callback) => callback();
    }
}
