/*
 * Tells whether a known application is installed by scanning the DisplayName values under the
 * machine-wide Uninstall key and its 32-bit counterpart. IsInstall streams the names from
 * ReadDisplayNames and stops at the first one IsMatch accepts. For AppFunctions.None, or off
 * Windows, it returns false without touching the registry.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace MB.CPNT.Internal.Utilities
{
    /// <summary>
    /// Tells whether an application is installed, from the display names under the registry's
    /// Uninstall keys.
    /// </summary>
    sealed class AppInspect
    {
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        /// <summary>
        /// On a 64-bit system, 32-bit programs register under this node, so both keys are read.
        /// </summary>
        private const string UninstallKeyWow64 = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

        public static AppInspect Instance { get; } = new AppInspect();

        private AppInspect()
        {
        }

        public bool IsInstall(AppFunctions function)
        {
            if (function == AppFunctions.None || !OperatingSystem.IsWindows())
            {
                return false;
            }

            // The names are read lazily: on the first match the loop stops, and any registry keys
            // still open are closed when the enumerator is disposed.
            foreach (string displayName in ReadDisplayNames())
            {
                if (IsMatch(function, displayName))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Whether an installed program's display name names the application, ignoring case and
        /// spaces.
        /// </summary>
        internal static bool IsMatch(AppFunctions function, string displayName)
        {
            // Spaces are removed from the display name before a case-insensitive substring test,
            // so a name with spaces between its words still matches. A null name becomes empty and
            // matches nothing.
            string name = (displayName ?? string.Empty).Replace(" ", string.Empty);

            switch (function)
            {
                case AppFunctions.EasyTune:
                    return name.IndexOf("EasyTune", StringComparison.OrdinalIgnoreCase) >= 0;
                case AppFunctions.SIV:
                    return name.IndexOf("SystemInformationViewer", StringComparison.OrdinalIgnoreCase) >= 0;
                case AppFunctions.SSDToolBox:
                    return name.IndexOf("SSDToolBox", StringComparison.OrdinalIgnoreCase) >= 0;
                // Any value without its own case, None included, never matches.
                default:
                    return false;
            }
        }

        private static IEnumerable<string> ReadDisplayNames()
        {
            foreach (string keyPath in new[] { UninstallKey, UninstallKeyWow64 })
            {
                using (RegistryKey uninstall = Registry.LocalMachine.OpenSubKey(keyPath))
                {
                    // A missing Uninstall key is skipped; a subkey that cannot be opened, or has
                    // no string DisplayName, adds nothing.
                    if (uninstall == null)
                    {
                        continue;
                    }

                    foreach (string subKeyName in uninstall.GetSubKeyNames())
                    {
                        using (RegistryKey program = uninstall.OpenSubKey(subKeyName))
                        {
                            if (program?.GetValue("DisplayName") is string displayName)
                            {
                                yield return displayName;
                            }
                        }
                    }
                }
            }
        }
    }
}
