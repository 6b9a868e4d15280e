using System;
using FtpClient;
using Xunit;

namespace ComponentPro.Ftp.Tests
{
    /// <summary>119's settings: what SaveConfig stores, LoadConfig reads back; what was never stored takes its default.</summary>
    public class SettingInfoTests
    {
        [Fact]
        public void SavedSettingsLoadBackAndMissingOnesTakeDefaults()
        {
            FtpClient.Util.SettingsKey = @"Software\ComponentPro\FtpClient.Tests\" + Guid.NewGuid().ToString("N");
            SettingInfo defaults = SettingInfo.LoadConfig();
            Assert.Equal(30, defaults.Timeout);
            Assert.True(defaults.AdvancedTransfer);
            Assert.False(defaults.AsciiTransfer);

            var settings = new SettingInfo { Timeout = 90, AsciiTransfer = true, AdvancedTransfer = false,
                TimeZoneOffset = TimeSpan.FromHours(-2), SendAbor = ComponentPro.OptionValue.Yes, ServerOs = 3 };
            settings.SaveConfig();
            SettingInfo loaded = SettingInfo.LoadConfig();
            Assert.Equal(90, loaded.Timeout);
            Assert.True(loaded.AsciiTransfer);
            Assert.False(loaded.AdvancedTransfer);
            Assert.Equal(TimeSpan.FromHours(-2), loaded.TimeZoneOffset);
            Assert.Equal(ComponentPro.OptionValue.Yes, loaded.SendAbor);
            Assert.Equal(3, loaded.ServerOs);
        }
    }
}
