/*
 * Base class for Visual Studio packages that put controls into the Visual Studio Toolbox.
 * Initialize hooks the toolbox events, and on each event the base class loads every assembly its
 * subclass lists. It loads them from a folder found in the registry, turns each listed type name
 * into a ToolboxItem and adds it under the listed category. The root folder and the toolbox
 * service are looked up on first use and cached. Progress and errors go to Install.log in that
 * root folder, and the about box reads its product text from the IVsInstalledProduct members.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.IO;
using System.Reflection;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using System.Diagnostics;


using Microsoft.VisualStudio.Shell;

namespace ComponentPro
{
    /// <summary>
    /// The object describing the toolbox items to be installed for an assembly
    /// </summary>
    public sealed class AssemblyToolboxItems
    {
        private string _assembly;
        /// <summary>
        /// Maps a toolbox category to a comma-separated list of full type names, so one entry can
        /// yield several toolbox items once EnumerateToolboxItems splits it.
        /// </summary>
        private Dictionary<string, string> _toolboxItems;

        /// <summary>
        /// Stores both references as given, without checks; a null dictionary only surfaces when
        /// EnumerateToolboxItems iterates it, and the install or remove catch block then logs it.
        /// </summary>
        public AssemblyToolboxItems(string assembly, Dictionary<string, string> toolboxItems)
        {
            _assembly = assembly;
            _toolboxItems = toolboxItems;
        }

        public string Assembly
        {
            get { return _assembly; }
        }

        public Dictionary<string, string> ToolboxItems
        {
            get { return _toolboxItems; }
        }
    }

    /// <summary>
    /// The base VsPackage that installs ComponentPro controls into the Visual Studio Toolbox.
    /// </summary>
    public abstract class ComponentVsPackageBase : Package, IVsInstalledProduct
    {
        /// <summary>
        /// Lazily filled by VsToolboxService.
        /// </summary>
        private IToolboxService _toolboxService;
        private TargetFramework _framework;
        /// <summary>
        /// Lazily filled by RootFolderPath; stays null while the registry lookup fails, so the
        /// lookup is retried on each access.
        /// </summary>
        private string _rootFolderPath;

        /// <summary>
        /// The framework only selects the bin subfolder through BinFolderName; for example, Net_2
        /// gives "Net2_0".
        /// </summary>
        internal ComponentVsPackageBase(TargetFramework framework = TargetFramework.Net_2)
        {
            _framework = framework;
        }

        protected override void Initialize()
        {
            base.Initialize();
            ToolboxInitialized += (s, e) => InstallToolboxItems();
            // On upgrade the existing items are removed before installing again, so items
            // registered earlier are replaced rather than added twice.
            ToolboxUpgraded += (s, e) =>
                                   {
                                       RemoveToolboxItems();
                                       InstallToolboxItems();
                                   };
        }

        protected void Log(string category, Exception error)
        {
            Log(LogLevel.Error, category, error.ToString());
        }

        /// <summary>
        /// Each exception is swallowed, so a failure to write the log never interrupts installing
        /// or removing items.
        /// </summary>
        protected void Log(LogLevel level, string category, string message, params object[] args)
        {
            try
            {
                using (var sw = new StreamWriter(RootFolderPath + "\\Install.log", true))
                {
                    // The message is formatted with args first and then prefixed with the
                    // timestamp (two-digit year, 24-hour clock, UTC offset) and the category.
                    sw.WriteLine("[{0:MM/dd/yy H:mm:ss zzz} - {1}] {2}", DateTime.Now, category, string.Format(message, args));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The name of the bin subfolder for the target framework
        /// </summary>
        public virtual string BinFolderName
        {
            get
            {
                switch (_framework)
                {
                    case TargetFramework.Net_2:
                        return "Net2_0";
                    case TargetFramework.Net_4:
                        return "Net";
                    case TargetFramework.Net_5:
                        return "Net5";
                    default:
                        // An unmapped framework value throws here, inside LoadAssembly, and
                        // InstallToolboxItems or RemoveToolboxItems catches and logs it.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// The ComponentPro Controls root folder
        /// </summary>
        public virtual string RootFolderPath
        {
            get
            {
                if (_rootFolderPath == null)
                {
                    // Example: for BounceInspectorPackage the type name becomes "BounceInspector",
                    // so the subkey ends in "UltimateBounceInspectorNet". Replace removes every
                    // "Package" in the name.
                    string assemblyName = "Ultimate" + GetType().Name.Replace("Package", "");
                    string subKeyName = @"SOFTWARE\Wow6432Node\Microsoft\.NETFramework\AssemblyFolders\" + assemblyName + "Net";
                    var key = Registry.LocalMachine.OpenSubKey(subKeyName);
                    // Reads the key's default (unnamed) value.
                    _rootFolderPath = key != null ? (string)key.GetValue(null) : null;
                    
                    if (!string.IsNullOrEmpty(_rootFolderPath))
                    {
                        // Strips the last two path segments; for example, C:\Root\bin\Net2_0
                        // becomes C:\Root, which LoadAssembly extends again with bin and
                        // BinFolderName.
                        _rootFolderPath = Path.GetDirectoryName(Path.GetDirectoryName(_rootFolderPath));
                    }
                    else
                    {
                        // Goes to Trace, not Log, because Log's file path is built from this same
                        // folder.
                        Trace.WriteLine(string.Format("{0} has not been installed", assemblyName));
                    }
                }

                return _rootFolderPath;
            }
        }
        /// <summary>
        /// Each call may build a new list; the AssemblyToolboxItems instances are static and
        /// shared, so several packages can list the same assembly.
        /// </summary>
        protected abstract List<AssemblyToolboxItems> ToolboxItems { get; }

        /// <summary>
        /// The Toolbox service
        /// </summary>
        public IToolboxService VsToolboxService
        {
            get
            {
                // While GetService returns null, this logs and retries on every access.
                if (_toolboxService == null)
                {
                    _toolboxService = (IToolboxService)GetService(typeof(IToolboxService));
                    if (_toolboxService == null)
                    {
                        Log(LogLevel.Error, "Toolbox", "No ToolboxService found");
                    }
                }

                return _toolboxService;
            }
        }

        protected static string GetCurrentAssemblyPath()
        {
            // Converts the CodeBase URI to a local directory; UnescapeDataString turns escapes
            // such as %20 back into spaces.
            return Path.GetDirectoryName(Uri.UnescapeDataString(new Uri(typeof(ComponentVsPackageBase).Assembly.CodeBase).AbsolutePath));
        }

        /// <summary>
        /// Loads a ComponentPro Controls assembly. Toolbox items will be retrieved from the assembly.
        /// </summary>
        /// <param name="assemblyName">The name assembly, not including the extension. For example, ComponentPro.Zip</param>
        private Assembly LoadAssembly(string assemblyName)
        {
            // Example: root C:\Root, Net_2 and name Foo give C:\Root\bin\Net2_0\Foo.dll.
            string dllPath = RootFolderPath + "\\bin\\" + BinFolderName + "\\" + assemblyName + ".dll";
            Log(LogLevel.Info, "Toolbox", "Loading {0}", dllPath);
            // A missing or unloadable file throws out of EnumerateToolboxItems and stops the rest
            // of the list.
            return Assembly.LoadFrom(dllPath);
        }

        private List<KeyValuePair<string, ToolboxItem>> EnumerateToolboxItems(List<AssemblyToolboxItems> toolboxItems)
        {
            // Pairs each item with its category, in list order; no duplicates are removed.
            var toolboxData = new List<KeyValuePair<string, ToolboxItem>>();
            foreach (var installSettings in toolboxItems)
            {
                string assemblyName = installSettings.Assembly;
                var assembly = LoadAssembly(assemblyName);

                Log(LogLevel.Info, "Toolbox", " Found assembly {0}", assemblyName);

                //
                // Install each toolbox item in the assembly referenced in the ToolboxItems dictionary
                //
                foreach (var installSetting in installSettings.ToolboxItems)
                {
                    string categoryName = installSetting.Key;

                    // The parts are not trimmed, so a space after a comma becomes part of the name
                    // and GetType does not find that type.
                    var controls = installSetting.Value.Split(',');
                    foreach (var control in controls)
                    {
                        // This overload returns null rather than throwing for an unknown type,
                        // which the next check relies on.
                        Type toolboxItemType = assembly.GetType(control);
                        if (toolboxItemType == null)
                        {
                            Log(LogLevel.Info, "Toolbox", "  Toolbox item type {0} not found in {1}", control, assemblyName);
                            continue;
                        }

                        // System.Drawing.Design.ToolboxService builds the item from the type's
                        // toolbox metadata and can return null.
                        var toolboxItem = ToolboxService.GetToolboxItem(toolboxItemType);
                        if (toolboxItem != null)
                        {
                            Log(LogLevel.Info, "Toolbox", "  Found toolbox item {0}", control);
                            toolboxData.Add(new KeyValuePair<string, ToolboxItem>(categoryName, toolboxItem));
                        }
                        else
                        {
                            Log(LogLevel.Info, "Toolbox", "  Toolbox item {0} not found in {1}", control, assemblyName);
                        }
                    }
                }
            }

            return toolboxData;
        }

        /// <summary>
        /// Install the toolbox items listed in ToolboxItems into the Visual Studio Toolbox.
        /// </summary>
        public virtual void InstallToolboxItems()
        {
            try
            {
                // Read once because each getter call can build a new list.
                var toolboxItems = ToolboxItems;
                Log(LogLevel.Info, "Toolbox", "Begin installing {0} VS toolbox items. {1} assemblie(s) found.", GetType().Name, toolboxItems.Count);
                foreach (var item in EnumerateToolboxItems(toolboxItems))
                {
                    Log(LogLevel.Info, "Toolbox", "   Installing toolbox item {0} to {1}", item.Value.DisplayName, item.Key);
                    // When the service is unavailable, items are still enumerated and logged but
                    // never added.
                    if (VsToolboxService != null)
                    {
                        try
                        {
                            // Removes any existing copy first so the add below does not create a
                            // duplicate; failures are ignored because the item may not be present
                            // yet.
                            VsToolboxService.RemoveToolboxItem(item.Value);
                        }
                        catch
                        {
                        }
                        VsToolboxService.AddToolboxItem(item.Value, item.Key);
                    }
                }

                Log(LogLevel.Info, "Toolbox", "Installation completed successfully.");
            }
            catch (Exception ex)
            {
                // A failure stops the remaining items, but the items already added stay in the
                // toolbox.
                Log("Toolbox", ex);
            }
        }

        /// <summary>
        /// Remove the toolbox items listed in ToolboxItems from the Visual Studio Toolbox.
        /// </summary>
        public virtual void RemoveToolboxItems()
        {
            Log(LogLevel.Info, "Toolbox", "Begin removing {0} VS toolbox items", GetType().Name);

            try
            {
                // Loads the assemblies again and rebuilds the items, because removal needs
                // ToolboxItem objects built the same way as at install.
                foreach (var item in EnumerateToolboxItems(ToolboxItems))
                {
                    Log(LogLevel.Info, "Toolbox", "   Removing toolbox item {0} from {1}", item.Value.DisplayName, item.Key);
                    if (VsToolboxService != null)
                    {
                        VsToolboxService.RemoveToolboxItem(item.Value);
                    }
                }

                Log(LogLevel.Info, "Toolbox", "Removal completed successfully.");
            }
            catch (Exception ex)
            {
                Log("Toolbox", ex);
            }
        }

        #region IVsInstalledProduct Members

        int IVsInstalledProduct.IdBmpSplash(out uint pIdBmp)
        {
            // Zero means no splash bitmap.
            pIdBmp = 0;
            return VSConstants.S_OK;
        }

        int IVsInstalledProduct.IdIcoLogoForAboutbox(out uint pIdIco)
        {
            pIdIco = 400;
            return VSConstants.S_OK;
        }

        int IVsInstalledProduct.OfficialName(out string pbstrName)
        {
            pbstrName = "ComponentPro Controls";
            return VSConstants.S_OK;
        }

        int IVsInstalledProduct.ProductDetails(out string pbstrProductDetails)
        {
            pbstrProductDetails = "ComponentPro Controls.\r\nFor more information see http://www.vendor.example";
            return VSConstants.S_OK;
        }

        int IVsInstalledProduct.ProductID(out string pbstrPID)
        {
            // The product ID shown is the version constant.
            pbstrPID = UltimateVersionInfo.Version;
            return VSConstants.S_OK;
        }

        #endregion
    }
}
