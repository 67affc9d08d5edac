/*
 * Each fact gets a new Host, so every fact starts from the same layout. FrameHelper is driven only
 * through the frame's handle, and each result is checked by reading the window tree, styles and
 * rectangles back through Host's user32 imports. The facts cover closing, parenting a form into a
 * frame, size and state, floating, and activation.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace EliteAddinHelper.Tests
{
    /// <summary>
    /// FrameHelper as an add-in calls it, on the host's windows laid out through the user32
    /// stand-in: a main window at 10,20 holding a tab at 100,50 sized 400×300, holding the frame.
    /// </summary>
    public class FrameHelperTests
    {
        const uint WS_VISIBLE = 0x10000000;

        /// <summary>
        /// xUnit makes a new instance for each fact, so each fact gets its own windows;
        /// TextWriter.Null drops the host's message log.
        /// </summary>
        readonly Host host = new Host(TextWriter.Null);

        [Fact]
        public void CloseFormClosesTheManagedFormAndIgnoresOtherHandles()
        {
            Form form = new Form();
            bool closed = false;

            form.FormClosed += (sender, e) => closed = true;
            form.Show();
            // Only the handle is passed, so CloseForm has to find the form behind it, close it
            // (which raises FormClosed) and dispose it.
            FrameHelper.CloseForm(form.Handle);

            Assert.True(closed);
            Assert.True(form.IsDisposed);

            // No form owns this handle; the fact fails only if the call throws.
            FrameHelper.CloseForm(new IntPtr(0x7fff));
        }

        [Fact]
        public void ParentFormToFrameReplacesTheEmptyFormWithTheAddinForm()
        {
            Form form = new Form();

            // host.Frame starts out holding host.EmptyForm, which the Host constructor parents
            // there.
            FrameHelper.ParentFormToFrame(form, host.Frame);

            Assert.True(host.EmptyForm.IsDisposed);
            Assert.Equal(form.Handle, Host.GetWindow(host.Frame, Host.GW_CHILD));
            Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);
            Assert.Equal(FormWindowState.Maximized, form.WindowState);

            // A frame made by NewWindow has no child form, so this checks that ParentFormToFrame
            // still works when there is nothing to replace.
            IntPtr emptyFrame = host.NewWindow(host.Tab, 0, 0, 400, 300);
            Form other = new Form();

            FrameHelper.ParentFormToFrame(other, emptyFrame);

            Assert.Equal(other.Handle, Host.GetWindow(emptyFrame, Host.GW_CHILD));
        }

        [Fact]
        public void GetWindowSizeGivesTheTabInTheMainWindowsClientCoordinates()
        {
            // The expected rectangle is the tab's own (100,50,400,300), not the frame's 0,0 inside
            // the tab, and not shifted by the main window's 10,20.
            Assert.Equal(new Rectangle(100, 50, 400, 300), FrameHelper.GetWindowSize(host.Frame));
        }

        [Fact]
        public void WindowStatesRoundTrip()
        {
            foreach (FormWindowState state in new[] { FormWindowState.Maximized, FormWindowState.Minimized, FormWindowState.Normal })
            {
                // Each state is written through the frame and must read back unchanged.
                FrameHelper.SetWindowState(host.Frame, state);

                Assert.Equal(state, FrameHelper.GetWindowState(host.Frame));
            }

            // A style with both bits set reports Maximized.
            Host.SetWindowLong(host.Tab, Host.GWL_STYLE, new IntPtr(0x21000000));

            Assert.Equal(FormWindowState.Maximized, FrameHelper.GetWindowState(host.Frame));
        }

        [Fact]
        public void IsFloatingOnceTheTabIsAPopup()
        {
            Assert.False(FrameHelper.IsFloating(host.Frame));

            // The style is set on the tab, not on the frame, so IsFloating has to look at the
            // frame's parent.
            Host.SetWindowLong(host.Tab, Host.GWL_STYLE, new IntPtr(0x80000000L));

            Assert.True(FrameHelper.IsFloating(host.Frame));
        }

        [Fact]
        public void ActivateFrameBringsTheTabToTheTopAndShowsIt()
        {
            // NewWindow puts a window on top of its siblings, so otherTab is now the main window's
            // first child.
            IntPtr otherTab = host.NewWindow(host.MainWindow, 0, 0, 50, 50);

            Assert.Equal(otherTab, Host.GetWindow(host.MainWindow, Host.GW_CHILD));

            FrameHelper.ActivateFrame(host.Frame);

            // Activation must bring the tab back to the top and set WS_VISIBLE, without moving or
            // resizing it.
            Assert.Equal(host.Tab, Host.GetWindow(host.MainWindow, Host.GW_CHILD));
            Assert.NotEqual(0u, Host.GetWindowLong(host.Tab, Host.GWL_STYLE) & WS_VISIBLE);
            Assert.Equal(new Rectangle(100, 50, 400, 300), FrameHelper.GetWindowSize(host.Frame));
        }
    }
}
