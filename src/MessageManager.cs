using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

using System.Diagnostics;

namespace EliteAddinHelper
{
    /// <summary>
    /// Message types
    /// </summary>
    enum Message : int
    {
        /// <summary>
        /// Ids start at 1025, just above WM_USER (0x400), which is the range for private window
        /// messages. The host must use the same numbers, so do not renumber these.
        /// </summary>
        LinkerMessage          = 1025, 
        OpenDockedWindowMessage  = 1026,
        SetWindowTitle         = 1027,
        ResizeWindow           = 1028, 
        OpenFloatWindowMessage = 1029, 
        GetTheme               = 1030,
        GetTextSize            = 1031,
        FocusWindow            = 1032,
        ActivateFrame          = 1033,
        OnTemplateSave         = 1034,
        OnTemplateSaveAsDialog = 1035,
        OnTemplateLoadDefault  = 1036,
        OnTemplateManagerDialog = 1037,
        GetCurrentTemplateName = 1038,
        SetIcon                = 1039,
        RequestSymbolLists     = 1040,
        RequestSymbolsForSymbolList = 1041,
        OpenSubscriptionDialog = 1042,
        UpdateWindowControl = 1043
    }

    /// <summary>
    /// Static sender of host messages. Initialize must run first. Until then, every message sent to
    /// the main window goes to a zero handle.
    /// </summary>
    public class MessageManager
    {
        // reference to main Elite window
        static IntPtr _mainWindowHandle;

        #region DLL Imports 

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        static extern private int SendMessage (IntPtr hWnd, uint Msg, int wParam, int lParam);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        static extern private int SendMessage(IntPtr hWnd, uint Msg, int wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        static extern private int SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        
        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        static extern private int PostMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        static extern private int PostMessage(IntPtr hWnd, uint Msg, int wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        static extern private int PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "GetParent")]
        static extern private IntPtr GetParent(IntPtr hWnd);


        #endregion

        #region Message constants

        private static uint WM_CLOSE = 0x10;

        #endregion

        /// <summary>
        /// Initializes messages class.
        /// </summary>
        public static void Initialize(IntPtr handle)
        {
            _mainWindowHandle = handle;
        }

        #region Link Messages

        public static void SendLinkerMessage(int addinID, LinkerChannel channel, string symbol)
        {
            // An enum's ToString gives its name, so BLUE with "AAPL" sends "BLUE AAPL".
            string str = channel + " " + symbol;

            SendMessageToApp(addinID, Message.LinkerMessage, str);
        }

        #endregion

        #region Manage Window Messages

        public static void SendOpenWindowMessage(int addinID, bool bDocked, string info)
        {
            // A null info throws NullReferenceException here.
            SendMessageToApp(addinID, (bDocked)? Message.OpenDockedWindowMessage : Message.OpenFloatWindowMessage, info.ToString());
        }


        public static void SetWindowTitle(int addinID, IntPtr parentFrame, string title)
        {
            SendMessageToFrame(addinID, parentFrame, Message.SetWindowTitle, title.ToString());
        }


        public static void ResizeWindow(int addinID, IntPtr parentFrame, Rectangle rect)
        {
            // Rectangle.ToString sends text such as "{X=0,Y=0,Width=400,Height=300}".
            SendMessageToFrame(addinID, parentFrame, Message.ResizeWindow, rect.ToString());
        }

        /// <summary>
        /// Sets window focus to Tab in which the addin is docked.  
        /// Does not give window focus if addin is in a floating window.
        /// </summary>
        public static void FocusWindow(int addinID, IntPtr parentFrame)
        {
            SendMessageToFrame(addinID, parentFrame, Message.FocusWindow, "");
        }

        /// <summary>
        /// Give child frames and its child windows focus in Windows message loop 
        /// when child frame's master_window is top-most frame
        /// </summary>
        public static void ActivateFrame(int addinID, IntPtr parentFrame)
        {
            SendMessageToFrame(addinID, parentFrame, Message.ActivateFrame, "");
        }

        /// <summary>
        /// Closes Window and frees system resources.  This essentially triggers a SetFrame( NULL ) message
        /// </summary>
        public static void CloseWindow(int addinID, IntPtr parentFrame)
        {
            // WM_CLOSE goes to the frame's parent. addinID is not part of this message.
            SendMessage(GetParent(parentFrame), WM_CLOSE, 0, 0);
        }

        #endregion

        #region Get Platinum Info

        /// <summary>
        /// Gets the color theme selected in Platinum
        /// </summary>
        public static Theme GetTheme(int addinId)
        {
            // The host's raw return value is cast to Theme. A value outside the enum passes
            // through unchanged.
            return (Theme) SendMessageToApp(addinId, Message.GetTheme, "");
        }


        /// <summary>
        /// Gets the Text Size Setting
        /// </summary>
        public static TextSize GetTextSize(int addinId)
        {
            // The raw result is cast directly, so the TextSize numbers must match what the host
            // returns.
            return (TextSize) SendMessageToApp(addinId, Message.GetTextSize, "");
        }

        #endregion

        #region Template

        /// <summary>
        /// Saves the active template
        /// </summary>
        public static void OnTemplateSave(int addinId, IntPtr parentFrame)
        {
            // PostMessage queues the message and returns at once, so no result comes back. wParam
            // is the add-in id and lParam is the frame.
            PostMessage(_mainWindowHandle, (uint) Message.OnTemplateSave, addinId, parentFrame);
        }


        /// <summary>
        /// Brings up the template "save as" dialog
        /// </summary>
        public static void OnTemplateSaveAsDialog(int addinId, IntPtr parentFrame)
        {
            PostMessage(_mainWindowHandle, (uint)Message.OnTemplateSaveAsDialog, addinId, parentFrame);
        }


        /// <summary>
        /// Loads the default template
        /// </summary>
        public static void OnTemplateLoadDefault(int addinId, IntPtr parentFrame)
        {
            PostMessage(_mainWindowHandle, (uint)Message.OnTemplateLoadDefault, addinId, parentFrame);
        }


        /// <summary>
        /// Brings up the template manager
        /// </summary>
        public static void OnTemplateManagerDialog(int addinId, IntPtr parentFrame)
        {
            PostMessage(_mainWindowHandle, (uint)Message.OnTemplateManagerDialog, addinId, parentFrame);
        }


        /// <summary>
        /// Requests the active template's details
        /// </summary>
        public static string GetCurrentTemplateName(int addinId, IntPtr parentFrame)
        {
            PostMessage(_mainWindowHandle, (uint)Message.GetCurrentTemplateName, addinId, parentFrame);

            return "";
        }

        #endregion

        /// <summary>
        /// Set's the addin's icon image
        /// </summary>
        public static void SetIcon(int addinId, IntPtr parentFrame, Bitmap icon)
        {
            // Here wParam carries the bitmap handle in place of the add-in id, so addinId is not
            // sent.
            PostMessage(_mainWindowHandle, (uint) Message.SetIcon, icon.GetHbitmap(), parentFrame);
        }
        
        public static void RequestSymbolLists(int addinId, IntPtr parentFrame)
        {
            PostMessage(_mainWindowHandle, (uint) Message.RequestSymbolLists, addinId, parentFrame);
        }

        public static void RequestSymbolsForSymbolList(int addinId, IntPtr parentFrame, string listName)
        { 
            // Posting is asynchronous, so the BSTR is not freed here. It stays allocated after
            // this call returns.
            PostMessage(_mainWindowHandle, (uint) Message.RequestSymbolsForSymbolList, Marshal.StringToBSTR(listName), parentFrame);
        }

        public static void OpenSubscriptionDialog(int addinId)
        {
            PostMessage(_mainWindowHandle, (uint) Message.OpenSubscriptionDialog, addinId, 0);
        }

        public static void UpdateWindowControl(IntPtr parentFrame, IEliteAddinWindow window)
        {
            // The GCHandle keeps the window object reachable while its handle value travels in
            // wParam. It is not freed here.
            GCHandle gch = GCHandle.Alloc(window);

            PostMessage(_mainWindowHandle, (uint) Message.UpdateWindowControl, (IntPtr) gch, parentFrame);
        }

        // Messaging "broker"  --  Basically, Windows hosts a Global Message Queue to which processes
        // can submit messages and have messages waiting for them.  In order to send a message to a specific
        // AddIn window addins must do so through the main Platinum Desktop window.  The Platinum Desktop window
        // then forwards the message to the appropriate AddIn window.
        // I have hidden this functionality from addin developers by creating this method, which
        // sends the message to the PD window and in turn to the appropriate AddIn DLL.
        
        /// <summary>
        /// Send associated window message to Platinum application.
        /// </summary>
        /// <returns>Result returned by the receiving window</returns>
        private static int SendMessageToApp(int addinID, Message message, string str)
        {
            // AutoFlush writes each trace line out at once, so the log is complete even if the
            // host call never returns.
            Trace.AutoFlush = true;

            Trace.Indent();
            Trace.WriteLine("Message Sent:  " + message.ToString() + "\nString Sent:  " + str);
            Trace.Unindent();

			// SendMessage is synchronous, so the receiver reads the BSTR before it is freed on the
			// next line. The receiver must copy the text if it keeps it. The pointer
			// itself goes in the IntPtr lParam, so it stays whole on a 64-bit machine.
			IntPtr ptr = Marshal.StringToBSTR(str);
            int errorCode = SendMessage(_mainWindowHandle, (uint)message, addinID, ptr);
            Marshal.FreeBSTR(ptr);

            Trace.WriteLine("Message: " + message + "\nAddinID: " + addinID + "\nString: " + str + "\nError Code: " + errorCode + "\n\n");

            return errorCode;
        }

        /// <summary>
        /// Send associated window message to the given frame.
        /// </summary>
        /// <returns>Result returned by the receiving window</returns>
        private static int SendMessageToFrame(int addinID, IntPtr frameHandle, Message message, string str)
        {
            Trace.AutoFlush = true;

            Trace.Indent();
            Trace.WriteLine("Message Sent:  " + message.ToString() + "\nString Sent:  " + str);
            Trace.Unindent();
            
			IntPtr ptr = Marshal.StringToBSTR(str);
            int errorCode = SendMessage(frameHandle, (uint)message, addinID, ptr);
            Marshal.FreeBSTR(ptr);

            Trace.WriteLine("Message: " + message + "\nAddinID: " + addinID + "\nString: " + str + "\nError Code: " + errorCode + "\n\n");

            return errorCode;
        }
    }
}
