using System.Windows;

namespace TouchKeyBoard
{
    /// <summary>
    /// Starts the program by opening MainWindow.
    /// </summary>
    public partial class App : Application
    {
    }
}
