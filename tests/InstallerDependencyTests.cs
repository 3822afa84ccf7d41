/*
 * Tests downloading a dependency from the cloud stub. For each test, the constructor picks a new
 * Globals.Suffix and builds Installer.zip in the stub's folder. The zip holds one
 * Quaretix.Installer.exe entry with the text "installer", and the constructor records the zip's
 * SHA-256 checksum. Load writes a one-entry dependencies.json pointing at the stub's storage path
 * and parses it with InstallerDependency.Load. The tests cover extracting over an older file, a
 * checksum mismatch that throws before extraction, and a missing package whose error carries the
 * storage message. Dispose removes the root folder.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using Xunit;

namespace Quaretix.Installer.Bootstrap.Tests
{
    [Collection("cloud")]
    public class InstallerDependencyTests : IDisposable
    {
        private readonly CloudStub cloud;
        private readonly string installer;
        private readonly string checksum;

        public InstallerDependencyTests(CloudStub cloud)
        {
            this.cloud = cloud;
            // xUnit builds a new instance for each test, so each test gets its own suffix and its
            // own FullPathRoot.
            Globals.Suffix = Guid.NewGuid().ToString("N");
            installer = Path.Combine(Globals.FullPathRoot, "Quaretix.Installer.exe");
            var package = Path.Combine(cloud.Folder, "Installer.zip");
            // The writer closes before the archive, and the archive closes before the hash is
            // taken, so the checksum covers the finished zip.
            using (var archive = new ZipArchive(File.Create(package), ZipArchiveMode.Create))
            using (var writer = new StreamWriter(archive.CreateEntry("Quaretix.Installer.exe").Open()))
                writer.Write("installer");
            using (var sha = SHA256.Create())
                checksum = BitConverter.ToString(sha.ComputeHash(File.ReadAllBytes(package))).Replace("-", "").ToLowerInvariant();
        }

        public void Dispose()
        {
            if (Directory.Exists(Globals.FullPathRoot))
                Directory.Delete(Globals.FullPathRoot, true);
        }

        private InstallerDependency Load(string name, string packageChecksum)
        {
            var list = Path.Combine(cloud.Folder, "dependencies.json");
            // The doubled braces are literal braces in the interpolated string.
            File.WriteAllText(list, $"[{{\"url\":\"{cloud.Url}Storage/v2/{name}\",\"name\":\"{name}\",\"checksum\":\"{packageChecksum}\",\"type\":1}}]");
            return InstallerDependency.Load(list).Single();
        }

        [Fact]
        public void DownloadsAndExtractsOverOlderFiles()
        {
            Directory.CreateDirectory(Globals.FullPathRoot);
            File.WriteAllText(installer, "older");

            Load("Installer.zip", checksum).Download();

            Assert.Equal("installer", File.ReadAllText(installer));
        }

        [Fact]
        public void WrongChecksumThrowsBeforeExtracting()
        {
            // This checksum differs from the package's checksum.
            Assert.Throws<InvalidDataException>(() => Load("Installer.zip", new string('0', 64)).Download());
            // This test never creates the root folder, so the installer file exists only if
            // extraction ran.
            Assert.False(File.Exists(installer));
        }

        [Fact]
        public void MissingPackageThrowsWithTheStorageMessage()
        {
            // No Missing.zip was placed in the stub's folder.
            var error = Assert.Throws<InvalidOperationException>(() => Load("Missing.zip", checksum).Download());
            Assert.Contains("No file named Missing.zip", error.Message);
        }
    }
}
