/*
 * Declares the members an add-in implements: initialization by id with optional credentials,
 * opening windows inside a frame handle, handling linker messages, and saving or loading layout as
 * a string.
 */
using System;

namespace EliteAddinHelper
{
    public interface EliteAddinInterface
    {
        bool InitializeAddin(int addinId, string username = null, string password = null);
        IntPtr OpenWindow(IntPtr frameHandle, string windowType = null);
        void ReceiveLinkerMessage(LinkerChannel channel, string symbol);
        string GetLayoutData();
        bool LoadLayoutData(string data);
    }
}
