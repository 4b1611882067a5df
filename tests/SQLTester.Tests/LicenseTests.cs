/*
 * Checks that License refuses both keys tried here (null and a sample string), that installing a
 * key throws, and that the app then reports itself unlicensed.
 */
using System;
using Syteto.SQLTester.Support;
using Xunit;

namespace Syteto.SQLTester.Tests
{
    public class LicenseTests
    {
        [Fact]
        public void AnyLicenseKeyIsRefusedAndCannotBeInstalled()
        {
            Assert.False(License.IsTheKeyValid(null));
            Assert.False(License.IsTheKeyValid("bm90IGEga2V5"));
            Assert.Throws<Exception>(() => License.InstallTheKey("bm90IGEga2V5"));
            Assert.False(License.IsLicensed);
        }
    }
}
