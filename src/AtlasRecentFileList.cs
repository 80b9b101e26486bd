using System.IO;
using PelteMex.Core;
using Microsoft.Win32;

namespace PelteMex
{
    /// <summary>
    /// An extended RecentFileList class that persists the data
    /// in the Window Registry
    /// </summary>
    public class AtlasRecentFileList : RecentFileList
    {
        string _valueName;
        PelteMex.AppManager.AppMngr _appMngr;
        /// <summary>
        /// maxItems goes to the base list. valueName picks the registry value under the shared
        /// subkey.
        /// </summary>
        public AtlasRecentFileList( int maxItems, string valueName, PelteMex.AppManager.AppMngr appMngr) : base( maxItems) 
        {
            _valueName = valueName;
            _appMngr = appMngr;
        }

        /// <summary>
        /// Inherited from the base class -- Loads the strings that represent the 
        /// recent files for a particular application from the Registry settings.
        /// </summary>
        protected override string[] LoadItems()
        {
            RegistryKey regKeyAppRoot = Registry.CurrentUser;
            // Path.Combine yields a backslash-separated path, which is the separator the registry
            // uses.
            string subKeyName = Path.Combine("Software", Path.Combine("CyviDex", "Evnelia Studio"));

            RegistryKey regSubKey = regKeyAppRoot.OpenSubKey(subKeyName);
            // Null means no stored list, both when the key is missing and when the value is
            // missing.
            if (regSubKey == null)
                return null;

            object objItems = regSubKey.GetValue(this._valueName);
            if (objItems == null)
                return null;

            // A value of any kind other than MultiString is not a string[], so this gives null.
            string[] strItems = objItems as string[];
            regSubKey.Close();

            return strItems;
        }

        /// <summary>
        /// Inherited from teh base class -- Saves the strings that represent the 
        /// recent files for a particular application from the Registry settings.
        /// </summary>
        protected override void SaveItems(string[] items)
        {
            RegistryKey regKeyAppRoot = Registry.CurrentUser;
            string subKeyName = Path.Combine("Software", Path.Combine("CyviDex", "Evnelia Studio"));

            RegistryKey regSubKey = regKeyAppRoot.OpenSubKey(subKeyName,true);
            if (regSubKey == null)
            {
                // The subkey is created on first save, so LoadItems finds nothing until a save has
                // run.
                regSubKey = Registry.CurrentUser.CreateSubKey(subKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (regSubKey == null)
                    return;
            }
 
            // Stored as MultiString so LoadItems can read it back as a string[].
            regSubKey.SetValue(this._valueName, items, RegistryValueKind.MultiString);
           
            regSubKey.Close();
        }

    }
}
