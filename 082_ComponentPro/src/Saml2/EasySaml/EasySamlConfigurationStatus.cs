using System;
using ComponentPro.Saml2.EasySaml.Configuration;

namespace ComponentPro.Saml2.EasySaml
{
    /// <summary>
    /// Status flags of an EasySaml configuration object.
    /// </summary>
    [Flags]
    internal enum EasySamlConfigurationStatus
    {
        // EasySaml configuration object status
        /// <summary>
        /// Initial.
        /// </summary>
        None = 0x0,

        /// <summary>
        /// Flag indicating that the configuration was merged with another.
        /// </summary>
        Merged = 0x1,

        /// <summary>
        /// Default values were read from the machine configuration.
        /// </summary>
        MachineConfig = 0x2,

        /// <summary>
        /// Default values were read from the application configuration file.
        /// </summary>
        AppConfig = 0x4,

        /// <summary>
        /// Flag indicating that the IdpConfigurations and SpConfigurations dictionaries were cleared.
        /// </summary>
        ConfigCollectionCleared = 0x8,

        /// <summary>
        /// Flags combine by bitwise OR; for example AppConfig | SpConfigExistsInAppConfig is 0x14.
        /// </summary>
        SpConfigExistsInAppConfig = 0x10, // SP config is read from appSettings

        IdpConfigExistsInAppConfig = 0x20, // IdP config is read from appSettings

        /// <summary>
        /// Values are distinct powers of two so each flag can be tested with HasFlag or a mask; a
        /// new flag would take 0x80.
        /// </summary>
        SpConfigExistsInMachineConfig = 0x40,
    }
}
