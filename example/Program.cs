using System;
using System.Windows.Forms;

namespace EliteAddinHelper
{
    /// <summary>
    /// An add-in's use of the library, with the host played by the stand-in of stubs/Host.cs.
    /// Run with a linker channel and a symbol, such as BLUE AAPL.
    /// </summary>
    static class Program
    {
        const int AddinId = 7;

        static void Main(string[] args)
        {
            // The host's part: its windows, and the frame it hands the add-in.
            Host host = new Host(Console.Out);

            // The add-in's part.
            MessageManager.Initialize(host.MainWindow);
            FrameHelper.ParentFormToFrame(new Form(), host.Frame);
            MessageManager.SetWindowTitle(AddinId, host.Frame, "Quotes");
            MessageManager.SendLinkerMessage(AddinId, (LinkerChannel)Enum.Parse(typeof(LinkerChannel), args[0]), args[1]);
            Console.WriteLine("add-in: theme " + MessageManager.GetTheme(AddinId) + ", text size " + MessageManager.GetTextSize(AddinId));
            Console.WriteLine("add-in: frame " + FrameHelper.GetWindowSize(host.Frame) + ", " + FrameHelper.GetWindowState(host.Frame)
                + (FrameHelper.IsFloating(host.Frame) ? ", floating" : ", docked"));
            MessageManager.CloseWindow(AddinId, host.Frame);
        }
    }
}
