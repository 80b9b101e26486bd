/*
 * Receives the items an export finds, with one call per symbol, slot, remote, script, marked-up
 * text or named user setting.
 */
using System;
using System.Windows;

namespace PelteMex.Interfaces
{
    public interface IExportDiscovery
    {
        void AddSymbol(string symbolIdentifier);
		void AddSlot(string slotName);
		void AddRemote(string remoteName);
		void AddScript(string script);
		void AddMarkupTextString(string markedUpText);
        void AddUserSetting(string name, Object setting);
    }
}
