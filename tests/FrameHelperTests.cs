using System;
using System.Windows.Forms;
using Xunit;

namespace EliteAddinHelper.Tests
{
    public class FrameHelperTests
    {
        [Fact]
        public void CloseFormClosesTheManagedFormAndIgnoresOtherHandles()
        {
            Form form = new Form();
            bool closed = false;

            form.FormClosed += (sender, e) => closed = true;
            form.Show();
            FrameHelper.CloseForm(form.Handle);

            Assert.True(closed);
            Assert.True(form.IsDisposed);

            FrameHelper.CloseForm(new IntPtr(0x7fff));
        }
    }
}
