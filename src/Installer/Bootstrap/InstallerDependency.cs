using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Json;
using Microsoft.Win32;
using Quaretix.Installer.Bootstrap.Utils;
using Quaretix.Installer.Utils;

namespace Quaretix.Installer.Bootstrap
{
    class InstallerDependency
    {
        public string Url { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Path.Combine returns Name alone when it is rooted, so keep it relative.
        /// </summary>
        public string FullPath => Path.Combine(Globals.FullPathRoot, Name);
        public string PackageChecksum { get; set; }
        public ushort Type { get; set; }

        public override int GetHashCode()
        {
            // Throws if Url, Name or PackageChecksum is null, so set all three before hashing.
            return Url.GetHashCode() ^ Name.GetHashCode() ^ PackageChecksum.GetHashCode() ^ Type.GetHashCode();
        }
    }
}
