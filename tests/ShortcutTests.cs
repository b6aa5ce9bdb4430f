/*
 * Creates and deletes product 1's desktop shortcut, reading the link as Name=value text lines, the
 * form the WshShortcut in stubs saves.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using HWInstallProcess;
using Xunit;

namespace TalnoRix.Tests
{
    public class ShortcutTests
    {
        [Fact]
        public void FamilyLibraryDesktopShortcutIsMadeAndRemoved()
        {
            using (CommonDataFolders folders = new CommonDataFolders())
            {
                // Make creates Desktop only if it is missing, so Dispose removes it only in that
                // case.
                string desktop = folders.Make(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
                string linkPath = Path.Combine(desktop, "族库大师（网页端）.lnk");
                NewVersionInfo newVersion = new NewVersionInfo() { _installDestPath = folders.MakeTemp() };

                HWInstallTool.CreateDesktopShortCut(1, newVersion);

                string[] lines = File.ReadAllLines(linkPath);
                // Product 1's shortcut targets a web address rather than a file.
                Assert.Contains("TargetPath=http://www.familylibrary.example/", lines);
                // The icon path is built from the new version's install folder.
                Assert.Contains("IconLocation=" + Path.Combine(newVersion._installDestPath, "Image", "zuku.ico"), lines);

                // Deleting needs only the product id.
                HWInstallTool.DeleteDesktopShortCut(1);
                Assert.False(File.Exists(linkPath));

                // Windows Script Host's own shortcut answers early-bound calls at these vtable slots.
                Assert.Equal(18, Marshal.GetComSlotForMethodInfo(typeof(IWshRuntimeLibrary.IWshShortcut).GetProperty("TargetPath").GetSetMethod()));
                Assert.Equal(24, Marshal.GetComSlotForMethodInfo(typeof(IWshRuntimeLibrary.IWshShortcut).GetMethod("Save")));
            }
        }
    }
}
