// Stand-in for the host program, not part of the library: these machines have no host, so the
// tests and the example play it through this class. It lays out the host's windows on the user32
// stand-in (stubs/user32.c), gives them a window procedure that records and prints each message,
// answers GetTheme and GetTextSize, and takes the messages posted to it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace EliteAddinHelper
{
    /// <summary>
    /// The host's windows: a main window, a tab window holding the frame, and the empty Form that
    /// the host puts in a new frame.
    /// </summary>
    public class Host
    {
        #region User32 stand-in imports

        public delegate IntPtr WindowProcedure(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// A posted message, as PeekMessage hands it over.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Msg
        {
            public IntPtr HWnd;
            public uint Message;
            public IntPtr WParam;
            public IntPtr LParam;
        }

        [DllImport("user32.dll")]
        public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindow(IntPtr hWnd, int command);

        [DllImport("user32.dll")]
        public static extern uint GetWindowLong(IntPtr hWnd, int index);

        [DllImport("user32.dll")]
        public static extern IntPtr SetWindowLong(IntPtr hWnd, int index, IntPtr value);

        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);

        [DllImport("user32.dll")]
        static extern bool PeekMessage(out Msg msg, IntPtr hWnd, uint filterMin, uint filterMax, uint remove);

        public const int GW_CHILD = 5;
        public const int GWL_STYLE = -16;
        const int GWL_WNDPROC = -4;
        const uint PM_REMOVE = 1;
        public const uint WM_CLOSE = 0x10;

        #endregion

        /// <summary>
        /// A message that a window procedure of the host got.
        /// </summary>
        public class Received
        {
            public IntPtr Window;
            public uint Message;
            public int AddinId;
            public string Text;
        }

        static int lastHandle = 0x100;

        // Kept as long as the host lives, so that its function pointer stays valid.
        readonly WindowProcedure procedure;
        readonly TextWriter log;

        public readonly IntPtr MainWindow, Tab, Frame;
        public readonly Form EmptyForm = new Form();
        public readonly List<Received> Messages = new List<Received>();

        /// <summary>
        /// The host's answers to GetTheme and GetTextSize.
        /// </summary>
        public int Theme = (int)EliteAddinHelper.Theme.DARK, TextSize = (int)EliteAddinHelper.TextSize.Larger;

        /// <param name="log">Where each message that the host gets is printed</param>
        public Host(TextWriter log)
        {
            this.log = log;
            procedure = Receive;
            MainWindow = NewWindow(IntPtr.Zero, 10, 20, 800, 600);
            Tab = NewWindow(MainWindow, 100, 50, 400, 300);
            Frame = NewWindow(Tab, 0, 0, 400, 300);
            SetParent(EmptyForm.Handle, Frame);
        }

        /// <summary>
        /// Makes a window of the host's with the host's window procedure, on top of its siblings.
        /// </summary>
        public IntPtr NewWindow(IntPtr parent, int x, int y, int width, int height)
        {
            IntPtr window = new IntPtr(++lastHandle);

            SetParent(window, parent);
            SetWindowPos(window, IntPtr.Zero, x, y, width, height, 0);
            SetWindowLong(window, GWL_WNDPROC, Marshal.GetFunctionPointerForDelegate(procedure));
            return window;
        }

        /// <summary>
        /// Takes every message posted so far, oldest first.
        /// </summary>
        public List<Msg> TakePosted()
        {
            List<Msg> posted = new List<Msg>();
            Msg msg;

            while (PeekMessage(out msg, IntPtr.Zero, 0, 0, PM_REMOVE))
            {
                posted.Add(msg);
            }
            return posted;
        }

        IntPtr Receive(IntPtr window, uint message, IntPtr wParam, IntPtr lParam)
        {
            string name = window == MainWindow ? "main window" : window == Tab ? "tab" : "frame";

            // Messages 1025 to 1033 are sent with a BSTR in lParam that is freed once the call
            // returns, so the text is copied now. The add-in id is read from wParam's low 32 bits.
            Received received = new Received { Window = window, Message = message, AddinId = (int)wParam.ToInt64() };

            if (message >= 1025 && message <= 1033)
            {
                received.Text = Marshal.PtrToStringBSTR(lParam);
            }
            Messages.Add(received);
            log.WriteLine(message == WM_CLOSE ? "host: the " + name + " closes"
                : "host: the " + name + " gets message " + message + " from add-in " + received.AddinId + (received.Text == null ? "" : ": \"" + received.Text + "\""));

            return new IntPtr(message == 1030 ? Theme : message == 1031 ? TextSize : 0);
        }
    }
}
