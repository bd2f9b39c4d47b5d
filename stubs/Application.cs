// Stand-in for WPF's System.Windows.Application, which does not run here: only what the program
// uses. The constructor makes the instance Current; Shutdown() raises Exit.
namespace System.Windows
{
    public delegate void ExitEventHandler(object sender, ExitEventArgs e);

    public class ExitEventArgs : EventArgs
    {
    }

    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public event ExitEventHandler Exit;

        public void Shutdown()
        {
            if (Exit != null)
            {
                Exit(this, new ExitEventArgs());
            }
        }
    }
}
