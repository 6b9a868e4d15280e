using ComponentPro.Licensing.Word;
using Xunit;

// One test at a time: Mono's test host crashed now and then while one test waited for soffice and others ran.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ComponentPro.Word.Tests
{
    public class LicenseTests
    {
        // Every WordDocument constructor calls UltimateLicenseManager.c_DNF first. With the blank key and data bytes
        // it ships with, the check stays in force: the expiry it reads lies in 1999, so the document is refused.
        [Fact]
        public void BlankKeyIsRefusedAsExpired()
        {
            var e = Assert.Throws<UltimateLicenseException>(() => UltimateLicenseManager.c_DNF());
            Assert.Equal(UltimateLicenseExceptionStatus.LicenseExpired, e.Status);
            Assert.True(UltimateLicenseManager.RemainingDays < 0);
        }
    }
}
