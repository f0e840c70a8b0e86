/*
 * Writes per-process Internet Explorer feature-control values into the current user's registry, so
 * that a WebBrowser control hosted in this process uses a chosen document mode and feature set.
 * Both public entry points use the host executable's file name as the registry value name, and
 * both do nothing when running inside one of two development-tool processes.
 * SetBrowserFeatureControlOnlyEmulation writes only the emulation mode. SetBrowserFeatureControl
 * writes that mode plus a fixed list of feature switches. The mode is derived from the installed
 * IE version read from HKLM, and every value is written as a DWORD through
 * SetBrowserFeatureControlKey.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Interop;
using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace Dranenix
{
    public class FiBrowser
    {
        public static void SetBrowserFeatureControlOnlyEmulation()
        {
            // The value name is the host executable's file name with its extension, taken from the
            // main module rather than this DLL. For a host at C:\Apps\Host.exe, the settings apply
            // to "Host.exe".
            string appName = System.IO.Path.GetFileName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            FiLog.StaticMessage("eatureControl settings=" + appName);
            // The comparison is case-insensitive (third argument true), and a match returns before
            // any key is written, so design-time hosts get no registry changes.
            if ((0 == string.Compare(appName, "devenv.exe", true)
                 | 0 == string.Compare(appName, "XDesProc.exe", true)))
                return;
            // GetBrowserEmulationMode throws ApplicationException when neither version value
            // exists, and that exception reaches the caller before any other key is written.
            SetBrowserFeatureControlKey("FEATURE_BROWSER_EMULATION", appName, GetBrowserEmulationMode()); // Web Browser Control
        }

        public static void SetBrowserFeatureControl()
        {
            string appName = System.IO.Path.GetFileName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            FiLog.StaticMessage("eatureControl settings=" + appName);
            if ((string.Compare(appName, "devenv.exe", true)== 0
                || string.Compare(appName, "XDesProc.exe", true)== 0)) 
                return;
            SetBrowserFeatureControlKey("FEATURE_BROWSER_EMULATION", appName, GetBrowserEmulationMode()); // Web Browser Control

            // Each of the following writes is independent, so their order does not matter. A value
            // of 1 turns the named feature on for this executable only and 0 turns it off.
            SetBrowserFeatureControlKey("FEATURE_AJAX_CONNECTIONEVENTS", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_ENABLE_CLIPCHILDREN_OPTIMIZATION", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_MANAGE_SCRIPT_CIRCULAR_REFS", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_DOMSTORAGE", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_GPU_RENDERING", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_IVIEWOBJECTDRAW_DMLT9_WITH_GDI", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_DISABLE_LEGACY_COMPRESSION", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_LOCALMACHINE_LOCKDOWN", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_BLOCK_LMZ_OBJECT", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_BLOCK_LMZ_SCRIPT", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_DISABLE_NAVIGATION_SOUNDS", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_SCRIPTURL_MITIGATION", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_SPELLCHECKING", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_STATUS_BAR_THROTTLING", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_TABBED_BROWSING", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_VALIDATE_NAVIGATE_URL", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_WEBOC_DOCUMENT_ZOOM", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_WEBOC_POPUPMANAGEMENT", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_WEBOC_MOVESIZECHILD", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_ADDON_MANAGEMENT", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_WEBSOCKET", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_WINDOW_RESTRICTIONS", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_XMLHTTP", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_BLOCK_INPUT_PROMPTS", appName, 1);
        }

        /// <summary>
        /// Determine the internet explorer version.
        /// </summary>
        /// <returns>uint</returns>
        private static uint GetBrowserEmulationMode()
        {
            // This starting value is replaced by TryParse, which stores 0 when parsing fails, so
            // an unreadable version ends in the 11000 fallback rather than 7000.
            int browserVersion = 7;

            using (var ieKey = Registry.LocalMachine.OpenSubKey(
                @"SOFTWARE\Microsoft\Internet Explorer",
                RegistryKeyPermissionCheck.ReadSubTree,
                System.Security.AccessControl.RegistryRights.QueryValues))
            {
                // svcVersion is read first, and Version is used only when svcVersion is absent.
                // When both are absent the method throws.
                var version = ieKey.GetValue("svcVersion");

                if (null == version)
                {
                    version = ieKey.GetValue("Version");
                    if (null == version)
                        throw new ApplicationException("Microsoft Internet Explorer is required!");
                }
                // Only the text before the first dot is parsed. For example, "11.0.9600.18426"
                // becomes 11, which falls to the default 11000, and "9.0.8112" becomes 9, giving
                // 9000.
                int.TryParse(version.ToString().Split('.')[0], out browserVersion);
            }

            // 11000 is kept for every major version that is not 7 to 10, including 11, anything
            // newer, and 0 from a failed parse.
            uint mode = 11000; // Internet Explorer 11. Webpages containing standards-based !DOCTYPE directives are displayed in IE11 Standards mode.

            switch (browserVersion)
            {
                case 7:
                    mode = 7000; // Webpages containing standards-based !DOCTYPE directives are displayed in IE7 Standards mode. 
                    break;
                case 8:
                    mode = 8000; // Webpages containing standards-based !DOCTYPE directives are displayed in IE8 mode. 
                    break;
                case 9:
                    mode = 9000; // Internet Explorer 9. Webpages containing standards-based !DOCTYPE directives are displayed in IE9 mode.                    
                    break;
                case 10:
                    mode = 10000; // Internet Explorer 10. Webpages containing standards-based !DOCTYPE directives are displayed in IE10 mode.
                    break;
            }

            return mode;
        }

        private static void SetBrowserFeatureControlKey(string feature, string appName, uint value)
        {
            // CreateSubKey opens the per-feature key under HKCU, creating it if missing, so
            // writing needs no machine-wide rights. There is one key per feature and one value per
            // executable.
            using (var key = Registry.CurrentUser.CreateSubKey(
                String.Concat(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\", feature),
                RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
                FiLog.StaticMessage("Emulation= " + appName + "-" + value + RegistryValueKind.DWord);
                // The uint is stored as a DWORD, so a mode of 11000 is saved as the decimal number
                // 11000.
                key.SetValue(appName, value, RegistryValueKind.DWord);
            }
        }
    }
}
