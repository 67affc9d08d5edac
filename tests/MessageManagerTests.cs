/*
 * Each fact builds a new Host, points the static MessageManager at its main window and empties the
 * message queue. It then calls MessageManager and compares what the host got. Sent messages pass
 * through the host's window procedure and land in host.Messages, with any text copied out of
 * lParam. Posted messages wait in the queue until TakePosted, and their handles and strings are
 * read back from wParam and lParam by hand. The facts show the numbering: 1025 to 1033 are sent,
 * 1034 to 1043 are posted, and closing uses WM_CLOSE.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Moq;
using Xunit;

namespace EliteAddinHelper.Tests
{
    /// <summary>
    /// MessageManager as an add-in calls it, against the window procedures and the message queue
    /// of the host stand-in.
    /// </summary>
    public class MessageManagerTests
    {
        const int AddinId = 7;

        readonly Host host = new Host(TextWriter.Null);

        public MessageManagerTests()
        {
            MessageManager.Initialize(host.MainWindow);
            // Anything posted before the fact runs is discarded, so each fact's TakePosted returns
            // only what its own calls posted.
            host.TakePosted();
        }

        IEnumerable<(IntPtr, uint, int, string)> Received()
        {
            // Tuples compare by value in Assert.Equal; Text stays null for messages outside 1025
            // to 1033.
            return host.Messages.Select(r => (r.Window, r.Message, r.AddinId, r.Text));
        }

        [Fact]
        public void SendLinkerMessageSendsChannelAndSymbolToTheMainWindow()
        {
            MessageManager.SendLinkerMessage(AddinId, LinkerChannel.BLUE, "AAPL");

            // Channel and symbol travel as one string joined by a space: BLUE and "AAPL" give
            // "BLUE AAPL".
            Assert.Equal(new[] { (host.MainWindow, 1025u, AddinId, "BLUE AAPL") }, Received());
        }

        [Fact]
        public void SendOpenWindowMessageTellsDockedFromFloating()
        {
            MessageManager.SendOpenWindowMessage(AddinId, true, "docked");
            MessageManager.SendOpenWindowMessage(AddinId, false, "floating");

            // The bool picks the message number: true gives 1026 and false gives 1029, and both go
            // to the main window.
            Assert.Equal(new[] { (host.MainWindow, 1026u, AddinId, "docked"), (host.MainWindow, 1029u, AddinId, "floating") }, Received());
        }

        [Fact]
        public void FrameMessagesGoToTheFrame()
        {
            MessageManager.SetWindowTitle(AddinId, host.Frame, "Quotes");
            MessageManager.ResizeWindow(AddinId, host.Frame, new Rectangle(0, 0, 400, 300));
            MessageManager.FocusWindow(AddinId, host.Frame);
            MessageManager.ActivateFrame(AddinId, host.Frame);

            // The rectangle arrives as Rectangle.ToString formats it. FocusWindow and
            // ActivateFrame still send a string, but an empty one.
            Assert.Equal(new[]
            {
                (host.Frame, 1027u, AddinId, "Quotes"),
                (host.Frame, 1028u, AddinId, "{X=0,Y=0,Width=400,Height=300}"),
                (host.Frame, 1032u, AddinId, ""),
                (host.Frame, 1033u, AddinId, "")
            }, Received());
        }

        [Fact]
        public void CloseWindowSendsWmCloseToTheTab()
        {
            MessageManager.CloseWindow(AddinId, host.Frame);

            // Only the tab, which is the frame's parent, gets a message; Text is not compared
            // because WM_CLOSE is outside 1025 to 1033.
            Assert.Equal(new[] { (host.Tab, Host.WM_CLOSE) }, host.Messages.Select(r => (r.Window, r.Message)));
        }

        [Fact]
        public void GetThemeAndTextSizeReturnTheHostsAnswers()
        {
            // These are the host's defaults. They come back as the return values of sent messages
            // 1030 and 1031.
            Assert.Equal(Theme.DARK, MessageManager.GetTheme(AddinId));
            Assert.Equal(TextSize.Larger, MessageManager.GetTextSize(AddinId));
        }

        [Fact]
        public void TemplateMessagesArePostedToTheMainWindow()
        {
            MessageManager.OnTemplateSave(AddinId, host.Frame);
            MessageManager.OnTemplateSaveAsDialog(AddinId, host.Frame);
            MessageManager.OnTemplateLoadDefault(AddinId, host.Frame);
            MessageManager.OnTemplateManagerDialog(AddinId, host.Frame);
            // The name comes back empty; the call only posts 1038.
            Assert.Equal("", MessageManager.GetCurrentTemplateName(AddinId, host.Frame));

            // Nothing is sent, so host.Messages stays empty. All five messages wait in the queue
            // in call order, each with the add-in id in wParam and the frame in lParam.
            Assert.Empty(host.Messages);
            List<Host.Msg> posted = host.TakePosted();
            Assert.Equal(new[] { 1034u, 1035u, 1036u, 1037u, 1038u }, posted.Select(m => m.Message));
            Assert.All(posted, m => Assert.Equal((host.MainWindow, AddinId, host.Frame), (m.HWnd, (int)m.WParam.ToInt64(), m.LParam)));
        }

        [Fact]
        public void SetIconPostsTheBitmapHandle()
        {
            MessageManager.SetIcon(AddinId, host.Frame, new Bitmap(16, 24));

            Host.Msg posted = Assert.Single(host.TakePosted());
            Assert.Equal((host.MainWindow, 1039u, host.Frame), (posted.HWnd, posted.Message, posted.LParam));
            // wParam holds a bitmap handle made from the Bitmap; reading it back gives the same
            // 16×24 size.
            Assert.Equal(new Size(16, 24), Image.FromHbitmap(posted.WParam).Size);
        }

        [Fact]
        public void SymbolListRequestsArePosted()
        {
            MessageManager.RequestSymbolLists(AddinId, host.Frame);
            MessageManager.RequestSymbolsForSymbolList(AddinId, host.Frame, "Watchlist");

            List<Host.Msg> posted = host.TakePosted();
            Assert.Equal((host.MainWindow, 1040u, AddinId, host.Frame), (posted[0].HWnd, posted[0].Message, (int)posted[0].WParam.ToInt64(), posted[0].LParam));
            // The second request puts the list name in wParam as a BSTR instead of the add-in id.
            Assert.Equal((host.MainWindow, 1041u, "Watchlist", host.Frame), (posted[1].HWnd, posted[1].Message, Marshal.PtrToStringBSTR(posted[1].WParam), posted[1].LParam));
        }

        [Fact]
        public void OpenSubscriptionDialogPostsTheAddinId()
        {
            MessageManager.OpenSubscriptionDialog(AddinId);

            Host.Msg posted = Assert.Single(host.TakePosted());
            // Only the add-in id is carried; lParam is zero.
            Assert.Equal((host.MainWindow, 1042u, AddinId, 0), (posted.HWnd, posted.Message, (int)posted.WParam.ToInt64(), (int)posted.LParam.ToInt64()));
        }

        [Fact]
        public void UpdateWindowControlPostsAHandleToTheWindowObject()
        {
            IEliteAddinWindow window = new Mock<IEliteAddinWindow>().Object;

            // Unlike the other calls, UpdateWindowControl takes no add-in id.
            MessageManager.UpdateWindowControl(host.Frame, window);

            Host.Msg posted = Assert.Single(host.TakePosted());
            Assert.Equal((host.MainWindow, 1043u, host.Frame), (posted.HWnd, posted.Message, posted.LParam));
            // wParam is a GCHandle pointer whose target is the very object that was passed in.
            Assert.Same(window, GCHandle.FromIntPtr(posted.WParam).Target);
        }
    }
}
