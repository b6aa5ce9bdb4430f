/*
 * Checks how InstallProcess.GetExeMode turns command-line arguments into a start mode and its out
 * values. No arguments gives eInstall, "uninstall" with a numeric id gives eUninstall, and
 * "update" with seven arguments gives eUpdate. A short update list or a non-numeric uninstall id
 * gives eOther.
 */
using Xunit;

namespace TalnoRix.Tests
{
    public class StartModeTests
    {
        /// <summary>
        /// Throws away every out value, so the theory cases compare only the returned mode.
        /// </summary>
        private static InstallProcess.ExeType Mode(params string[] args)
        {
            int updateProductId, bSilent, uninstallProductId;
            string curVersion, maxVersionCanUse, hwServer, userid;
            return InstallProcess.GetExeMode(args, out updateProductId, out curVersion, out maxVersionCanUse,
                out bSilent, out uninstallProductId, out hwServer, out userid);
        }

        [Fact]
        public void UpdateHandsOutEachOfItsSevenArguments()
        {
            int updateProductId, bSilent, uninstallProductId;
            string curVersion, maxVersionCanUse, hwServer, userid;
            // The arguments map by position: "3" goes to updateProductId, then the current version
            // and the highest usable version, then "1" to bSilent, then the server address and the
            // user id.
            InstallProcess.ExeType mode = InstallProcess.GetExeMode(
                new[] { "update", "3", "2.0.0", "9.9.9", "1", "127.0.0.1:8080", "user7" },
                out updateProductId, out curVersion, out maxVersionCanUse, out bSilent, out uninstallProductId, out hwServer, out userid);

            Assert.Equal(InstallProcess.ExeType.eUpdate, mode);
            Assert.Equal(3, updateProductId);
            Assert.Equal("2.0.0", curVersion);
            Assert.Equal("9.9.9", maxVersionCanUse);
            Assert.Equal(1, bSilent);
            Assert.Equal("127.0.0.1:8080", hwServer);
            Assert.Equal("user7", userid);
        }

        [Fact]
        public void NoArgumentsInstallsAndUninstallTakesTheProductId()
        {
            Assert.Equal(InstallProcess.ExeType.eInstall, Mode());

            int updateProductId, bSilent, uninstallProductId;
            string curVersion, maxVersionCanUse, hwServer, userid;
            Assert.Equal(InstallProcess.ExeType.eUninstall, InstallProcess.GetExeMode(new[] { "uninstall", "6" },
                out updateProductId, out curVersion, out maxVersionCanUse, out bSilent, out uninstallProductId, out hwServer, out userid));
            Assert.Equal(6, uninstallProductId);
        }

        /// <summary>
        /// The seven-argument update case has the same shape as the passing test but different
        /// product id, silent flag, server and user values, and it still expects eOther.
        /// </summary>
        [Theory]
        [InlineData("update", "3", "2.0.0")]
        [InlineData("update", "4", "2.0.0", "9.9.9", "0", "server", "user")]
        [InlineData("uninstall", "six")]
        public void WrongArgumentsGiveOther(params string[] args)
        {
            Assert.Equal(InstallProcess.ExeType.eOther, Mode(args));
        }
    }
}
