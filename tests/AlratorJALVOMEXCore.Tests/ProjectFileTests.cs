/*
 * Round-trips a project through RfProjectManager's static state. InitProject fills a fresh project
 * with a name, password, frequency and four devices. SaveProject and SaveLegacyProject then write
 * the files, and LoadProject reads them back into the same static Project. Since all tests share
 * that state, each one starts from InitNewProject. The second test shows that loading fails
 * without a password, without the legacy file, or without the project file.
 */
using Alrator.JALVOMEX.Core.Models;
using Xunit;

namespace Alrator.JALVOMEX.Core.Tests
{
    public class ProjectFileTests
    {
        private static void InitProject(string name, string password)
        {
            RfProjectManager.InitNewProject();
            RfProjectManager.Project.Name = name;
            RfProjectManager.Project.Password = password;
            RfProjectManager.Project.Frequency = 2;
            RfProjectManager.Project.Devices.Add(0x80000001, "Gateway");
            RfProjectManager.Project.Devices.Add(0xa0000001, "Office");
            RfProjectManager.Project.Devices.Add(0x20000001, "Hall");
            RfProjectManager.Project.Devices.Add(0x10000001, "Other");
        }

        [Fact]
        public void SavedProjectLoadsBackWithItsLegacyFileAndDevices()
        {
            InitProject("SavedProject", "secret");
            RfProjectManager.SaveProject();
            RfProjectManager.SaveLegacyProject(new byte[] { 1, 2, 3 });
            // The path is kept before the reset so that the load can point at the saved file.
            var projectFile = RfProjectManager.ProjectFile;

            // The reset makes the asserts see loaded values rather than the ones just set.
            RfProjectManager.InitNewProject();
            Assert.True(RfProjectManager.LoadProject(projectFile));

            Assert.Equal("secret", RfProjectManager.Project.Password);
            Assert.Equal(2, RfProjectManager.Project.Frequency);
            Assert.Equal(new byte[] { 1, 2, 3 }, RfProjectManager.LegacyProject);
            // Four addresses go in but three devices come out, in the order W_COM, W_100, W_RU, so
            // 0x10000001 maps to no type.
            var devices = RfProjectManager.Project.Devices.ToWirelessDevices();
            Assert.Equal(
                new[] { WirelessDeviceType.W_COM, WirelessDeviceType.W_100, WirelessDeviceType.W_RU },
                devices.Select(d => d.Type));
            Assert.Equal("Office", devices[1].Name);
        }

        [Fact]
        public void ProjectWithoutPasswordOrFilesDoesNotLoad()
        {
            InitProject("NoPassword", "");
            RfProjectManager.SaveProject();
            RfProjectManager.SaveLegacyProject(new byte[] { 1 });
            Assert.False(RfProjectManager.LoadProject(RfProjectManager.ProjectFile));

            InitProject("NoLegacyFile", "secret");
            RfProjectManager.SaveProject();
            // Removing only the legacy file is enough to make the load fail.
            File.Delete(RfProjectManager.LegacyProjectFile);
            Assert.False(RfProjectManager.LoadProject(RfProjectManager.ProjectFile));

            File.Delete(RfProjectManager.ProjectFile);
            Assert.False(RfProjectManager.LoadProject(RfProjectManager.ProjectFile));
        }
    }
}
