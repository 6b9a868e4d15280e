namespace Pop3Downloader.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        #region Singleton Implementation
        // 
        // The Singleton Design Pattern.
        // For more information: http://en.wikipedia.org/wiki/Singleton_pattern
        // 
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        /// <summary>
        /// Gets the SingletonSettingBase instance.
        /// </summary>
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        #endregion
    }
}
