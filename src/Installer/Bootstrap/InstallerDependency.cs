/*
 * Describes one downloadable installer package, read as a JSON array. Download first asks the
 * package's Url for a storage reply, whose Result is the real file location. It saves the file
 * under the temp root and checks its SHA-256 hash against PackageChecksum. It then extracts every
 * entry into that same root, overwriting existing files.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using Microsoft.Win32;
using Quaretix.Installer.Bootstrap.Utils;
using Quaretix.Installer.Utils;

namespace Quaretix.Installer.Bootstrap
{
    [DataContract]
    class InstallerDependency
    {
        [DataMember(Name = "url")]
        public string Url { get; set; }
        [DataMember(Name = "name")]
        public string Name { get; set; }
        /// <summary>
        /// With Name "a.zip" and Globals.Suffix "x", this is %TEMP%\Quaretix.Installer.x\a.zip.
        /// </summary>
        public string FullPath => Path.Combine(Globals.FullPathRoot, Name);
        [DataMember(Name = "checksum")]
        public string PackageChecksum { get; set; }
        [DataMember(Name = "type")]
        public ushort Type { get; set; }

        public override int GetHashCode()
        {
            // XOR of all four members; a null Url, Name or PackageChecksum throws here.
            return Url.GetHashCode() ^ Name.GetHashCode() ^ PackageChecksum.GetHashCode() ^ Type.GetHashCode();
        }

        public static InstallerDependency[] Load(string path)
        {
            using (var stream = File.OpenRead(path))
                return (InstallerDependency[])new DataContractJsonSerializer(typeof(InstallerDependency[])).ReadObject(stream);
        }

        public void Download()
        {
            using (var client = new WebClient())
            {
                StorageResponse response;
                using (var stream = client.OpenRead(Url))
                    response = (StorageResponse)new DataContractJsonSerializer(typeof(StorageResponse)).ReadObject(stream);
                if (!response.Success)
                    throw new InvalidOperationException($"Storage error {response.Code}: {response.Message}");
                // DownloadFile does not create folders, so the root must exist before the save.
                Directory.CreateDirectory(Globals.FullPathRoot);
                client.DownloadFile(response.Result, FullPath);
            }
            using (var sha = SHA256.Create())
            using (var stream = File.OpenRead(FullPath))
                if (!string.Equals(BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", ""), PackageChecksum, StringComparison.OrdinalIgnoreCase))
                    throw new InvalidDataException($"{Name} does not match its checksum");
            using (var archive = ZipFile.OpenRead(FullPath))
                foreach (var entry in archive.Entries)
                {
                    var path = Path.Combine(Globals.FullPathRoot, entry.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    // Folder entries have an empty Name, so they only create directories.
                    if (entry.Name.Length > 0)
                        entry.ExtractToFile(path, true);
                }
        }
    }
}
