using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;

namespace EliteAddinHelper
{    
    /// <summary>
    /// Static helpers that dock an add-in form into a host frame and read or change the state of
    /// the frame's parent window. Every method except ParentFormToFrame and CloseForm acts on
    /// GetParent(frame), not on the frame itself.
    /// </summary>
    public class FrameHelper
    {
        #region Win32 DLL Imports

        /// <summary>
        /// Changes the parent window of the specified child window.
        /// </summary>
        /// <param name="hWndChild">
        /// [in] Handle to the child window.
        /// </param>
        /// <param name="hWndNewParent">
        /// [in] Handle to the new parent window.
        /// </param>
        /// <returns>
        /// Handle to the previous parent window.  Zero if fail.
        /// </returns>
        [DllImport("user32.dll", EntryPoint = "SetParent")]
        static extern private IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        /// <summary>
        /// Retrieves the parent window of the specified window.
        /// </summary>
        /// <param name="hWnd">
        /// Handle to the child window.
        /// </param>
        /// <returns>
        /// Handle to the parent window.  Zero if fail.
        /// </returns>
        [DllImport("user32.dll", EntryPoint = "GetParent")]
        static extern private IntPtr GetParent(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "GetWindowRect")]
        static extern private bool GetWindowRect(IntPtr hWnd, ref Rectangle lpRect);

        [DllImport("user32.dll", EntryPoint = "GetWindow")]
        static extern private IntPtr GetWindow(IntPtr hWnd, int command);
      
        [DllImport("user32.dll", EntryPoint = "ScreenToClient")]
        static extern private bool ScreenToClient(IntPtr hWnd, ref Point lpPoint);

        /// <summary>
        /// Gets window type and state (i.e. maximized, float, docked, etc.)
        /// </summary>
        /// <param name="hWnd">
        /// Handle to the window.
        /// </param> 
        /// <param name="longCode">
        /// Window type code.
        /// </param>
        /// <returns>
        /// Window type code.
        /// </returns>
        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        static extern private uint GetWindowLong(IntPtr hWnd, int longCode);

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        static extern private bool ShowWindow(IntPtr hWnd, int cmdShow);

        [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        static extern private bool SetWindowPos(
                   IntPtr hWnd,                // window handle
                   IntPtr hWndInsertAfter,     // placement-order handle
                   int X,                      // horizontal position
                   int Y,                      // vertical position
                   int cx,                     // width
                   int cy,                     // height
                   uint uFlags);               // window positioning flags

        #endregion

        #region DLL Import constants

        static readonly IntPtr HWND_TOP = new IntPtr(0);
        private const int GW_CHILD = 5;
        private const int GWL_STYLE = (-16);

        //flags for SetWindowPos() function
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_FRAMECHANGED = 0x0020;
        private const uint SWP_SHOWWINDOW = 0x0040;

        //window type flags
        private const long WS_MAXIMIZE = 0x1000000L;
        private const long WS_MINIMIZE = 0x20000000L;
        private const long WS_POPUP = 0x80000000L;

        //Windows Messages  --  used for ShowWindow() function
        private const int SW_NORMAL = 1;
        private const int SW_MAXIMIZE = 3;
        private const int SW_MINIMIZE = 6;
        
        #endregion

        public static void ParentFormToFrame(Form form, IntPtr frame)
        {
            // get pointer to empty form control that needs to be erased for AddIn to fit
            IntPtr emptyForm = GetWindow(frame, GW_CHILD);
            Form old      = (Form)Control.FromHandle(emptyForm);

            // erase the empty form
            if (old != null && !old.IsDisposed)
            {
                old.Close();
            }

            // associate new form to father frame (Platinum Desktop form)
            SetParent(form.Handle, frame);

            // adjust addin form to fit perfectly in the frame
            form.FormBorderStyle = FormBorderStyle.None;
            // Once the form is a child of the frame, Maximized makes it fill the frame's client
            // area. The anchors keep it stretched when the frame resizes.
            form.WindowState     = FormWindowState.Maximized;
            form.Anchor          = AnchorStyles.Top|AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right;
        }

        /// <param name="frame">Frame's window handle</param>
        public static Rectangle GetWindowSize(IntPtr frame)
        {
            Rectangle lpRect = new Rectangle();

            // The rectangle measured is the frame's parent, the same window whose style and state
            // the other methods use.
            IntPtr parent = GetParent(frame);

            GetWindowRect(parent, ref lpRect);

            // The Win32 call fills the four ints as left, top, right and bottom, which land in X,
            // Y, Width and Height. Subtracting turns them into a size. For example, left 100, top
            // 50, right 500, bottom 350 gives width 400 and height 300.
            lpRect.Height -= lpRect.Y;
            lpRect.Width  -= lpRect.X;

            // Parent's GetWindowRect() sets its top left corner to 0,0 though
            // it actually sits on top of children's windows (0,0 + padding)

            IntPtr grandParent = GetParent(parent);

            Point topLeft = new Point(lpRect.X,lpRect.Y);

            // This moves the top-left corner from screen coordinates into the grandparent's client
            // coordinates, so X and Y are relative to the window that holds the parent. Width and
            // height were already fixed above and do not change.
            ScreenToClient(grandParent,ref topLeft);

            lpRect.X = topLeft.X;
            lpRect.Y = topLeft.Y;
      
            return lpRect;
        }

        /// <summary>
        /// Closes current form
        /// </summary>
        public static void CloseForm(IntPtr hwnd)
        {
            // FromHandle returns null for a handle that is not a managed control in this process,
            // and then nothing happens.
            Form thisForm = (Form)Control.FromHandle(hwnd);

            if ( thisForm != null && !thisForm.IsDisposed)
            {
                thisForm.Close();
            }
        }

        /// <summary>
        /// Returns current addin window state (i.e. minimized, maximized)
        /// </summary>
        /// <param name="frame">window handle for frame</param>
        public static FormWindowState GetWindowState(IntPtr frame)
        {
            IntPtr parent = GetParent(frame);

            // The maximize bit is tested before the minimize bit, so a style with both set reports
            // Maximized. A style with neither reports Normal.
            uint style = GetWindowLong(parent, GWL_STYLE);

            if ( ( style & WS_MAXIMIZE ) > 0L ) 
            { 
                return FormWindowState.Maximized; 
            }

            if ( ( style & WS_MINIMIZE ) > 0L ) 
            { 
                return FormWindowState.Minimized; 
            }
            
            return FormWindowState.Normal;
        }

        /// <summary>
        /// Returns current addin window state (i.e. docked, float)
        /// </summary>
        /// <param name="frame">window handle for frame</param>
        public static bool IsFloating(IntPtr frame)
        {
            IntPtr parent = GetParent(frame);

            uint style = GetWindowLong(parent, GWL_STYLE);

            // A parent with the WS_POPUP style counts as floating. Without it the add-in is
            // treated as docked.
            return ( ( style & WS_POPUP ) > 0L );
        }

        /// <summary>
        /// Sets current addin window state to maximized, minimized, etc. 
        /// </summary>
        /// <param name="frame">window handle for parent frame</param>
        /// <param name="state">FormWindowSate type enum</param>
        public static void SetWindowState(IntPtr frame, FormWindowState state)
        {
            IntPtr parent = GetParent(frame);
            
            // Only these three states exist in FormWindowState, so every value leads to one
            // ShowWindow call.
            switch(state)
            {
                case FormWindowState.Maximized:
                    ShowWindow(parent, SW_MAXIMIZE);
                    break;

                case FormWindowState.Minimized:
                    ShowWindow(parent, SW_MINIMIZE);
                    break;

                case FormWindowState.Normal:
                    ShowWindow(parent, SW_NORMAL);
                    break;
            }
        }

        /// <summary>
        /// Activates the top level Platinum window that contains the Addin's frame
        /// </summary>
        /// <param name="frame">Window handle for parent frame</param>
        public static void ActivateFrame(IntPtr frame)
        {
            IntPtr parent = GetParent(frame);

            // The flags are distinct bits, so adding them equals OR-ing them (0x63). Position and
            // size stay the same. The parent only moves to the top of the Z order, has its frame
            // redrawn and is shown.
            SetWindowPos(parent, HWND_TOP, 0, 0, 0, 0, (SWP_NOSIZE + SWP_NOMOVE + SWP_FRAMECHANGED + SWP_SHOWWINDOW));
        }
    }
}
