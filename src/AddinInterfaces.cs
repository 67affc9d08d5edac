using System;
using System.Collections.Generic;

using System.Windows.Forms;

using System.Runtime.InteropServices;

namespace EliteAddinHelper
{
    /// <summary>
    /// Linker channels.  Recevie linker messages in IEliteAddinWindow.ReceiveLinkerMessage(LinkerChannel channel, string symbol) method.
    /// </summary>
    public enum LinkerChannel
    {
        /// <summary>
        /// The host receives linker messages as the channel name, not the number. OFF is 0, the
        /// default value of the enum.
        /// </summary>
        OFF     = 0,
        ORANGE  = 1,
        YELLOW  = 2,
        BLUE    = 3,
        RED     = 4,
        GREEN   = 5
    }

    /// <summary>
    /// Color themes
    /// </summary>
    public enum Theme
    {
        /// <summary>
        /// GetTheme casts the host's integer result to this enum, so these values must match the
        /// host's numbering.
        /// </summary>
        DEFAULT        = 0,
        MONO           = 1,  
        DARK           = 2,  
        BLACK_CONTRAST = 3,  
        WHITE_CONTRAST = 4
    }


    /// <summary>
    /// Text sizes
    /// </summary>
    public enum TextSize
    {
        /// <summary>
        /// These values are not consecutive. Code that maps a number onto this enum must use these
        /// exact values, not an index.
        /// </summary>
        Smallest    = 7,
        Smaller     = 9,
        Medium      = 11,
        Larger      = 13,
        Largest     = 15
    }

    /// <summary>
    /// Main Addin interface.  Provides mehtods to initial, interface with Platinum and tasks Addin 
    /// with opening window(s).
    /// </summary>
    public interface IEliteAddin
    {
        /// <summary>
        /// Executes basic addin initializiations.
        /// </summary>
        /// <param name="addinId">Platinum-generated addin id</param>
        /// <returns>true on succesful initialization.  false on any failure.</returns>
        bool InitializeAddin(int addinId);

        /// <summary>
        /// Sets the current user's credentials.
        /// </summary>
        void SetUserInfo(string ixvavoId = null, string username = null, string password = null, string userType = null);

        /// <summary>
        /// Opens new window in Platinum's Addin Area.
        /// </summary>
        /// <param name="frameHandle">Window handle for assigned frame</param>
        /// <param name="windowType">Optional string value in case an Addin can open different window types.</param>
        IEliteAddinWindow OpenWindow(IntPtr frameHandle, string windowType = null);
        
       /// <summary>
        /// Using this loading mechanism is strongly discouraged in favor of IEliteAddinWindow.LoadLayoutData().
        /// </summary>
        bool LegacyLoadLayoutData(string layoutData);
    }

    /// <summary>
    /// Required per-window method implementations
    /// </summary>
    public interface IEliteAddinWindow
    {
        /// <summary>
        /// Close and free all resources in Addin Window.
        /// </summary>
        void OnDestroy();

        /// <summary>
        /// Load layout information to begin where user previously left off.
        /// </summary>
        /// <returns>Success or failure</returns>
        bool LoadLayoutData(string data);

        /// <summary>
        /// Stringify all necessary layout information so that addin can return to same condition.
        /// </summary>
        /// <returns>Stringified data for LoadLayoutData() mehtod</returns>
        string GetLayoutData();

        /// <summary>
        /// Recieves linker messages sent by Platinum windows.
        /// </summary>
        void ReceiveLinkerMessage(LinkerChannel channel, string symbol); 
    
        /// <summary>
        /// Event notification that user has changed color theme.
        /// </summary>
        /// <param name="theme">enum Theme</param>
        void OnThemeChange(Theme theme);

        /// <summary>
        /// Event notification that user has changed text size.
        /// </summary>
        /// <param name="size">enum TextSize</param>
        void OnTextSizeChange(TextSize size);

        #region Internal Management Functions 
        
        /// <summary>
        /// [INTERNAL USE ONLY]
        /// </summary>
        IntPtr GetWindowHandle();

        /// <summary>
        /// [INTERNAL USE ONLY]
        /// </summary>
        string GetActiveSymbol();

        #endregion

        #region Template Methods for IEliteAddinWindow

        /// <summary>
        /// Returns details to be saved as a template
        /// </summary>
        string PopulateTemplateDetails();

        /// <summary>
        /// Loads a template
        /// </summary>
        void LoadFromTemplate(string details);

        #endregion

        #region Legacy Symbol List Support
        
        /// <summary>
        /// Callback for the reply to MessageManager.RequestSymbolLists. The request is posted, so
        /// this call arrives later, not during the request.
        /// </summary>
        void OnSymbolListsResponse(List<string> symbolLists);

        /// <summary>
        /// Callback for the reply to MessageManager.RequestSymbolsForSymbolList. listName
        /// identifies which request this answers.
        /// </summary>
        void OnSymbolsForSymbolListResponse(string listName, List<string> symbols);

        #endregion
    } 
}
