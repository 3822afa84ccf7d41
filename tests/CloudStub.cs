/*
 * Gives tests a stub of the cloud service by running a Python script on a free local port. The
 * script is given a fresh temporary folder. After the port accepts connections, the stub reads
 * cert.pem from that folder and makes the process accept only that certificate for HTTPS. Dispose
 * stops the script and deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Quaretix.Installer.Bootstrap.Tests
{
    /// <summary>
    /// Every test class marked [Collection("cloud")] shares one CloudStub, and xUnit doesn't run
    /// those classes in parallel.
    /// </summary>
    [CollectionDefinition("cloud")]
    public class CloudCollection : ICollectionFixture<CloudStub>
    {
    }

    /// <summary>
    /// Runs stubs/cloud.py on a free port and trusts its certificate alone.
    /// </summary>
    public sealed class CloudStub : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        public readonly string Url;
        private readonly Process process;

        public CloudStub()
        {
            // Binding to port 0 lets the OS choose a free port. The listener stops at once so the
            // script can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = $"https://localhost:{port}/";
            var script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/cloud.py");
            process = Process.Start(new ProcessStartInfo("python3", $"\"{script}\" {port} \"{Folder}\"") { UseShellExecute = false });
            // Polls for a connection. Tries 0 to 99 sleep 100 ms on failure; when try 100 also
            // fails, the filter is false and the SocketException escapes, after about 10 s.
            for (var tries = 0; ; tries++)
            {
                try
                {
                    using (new TcpClient("localhost", port))
                        break;
                }
                catch (SocketException) when (tries < 100)
                {
                    Thread.Sleep(100);
                }
            }
            // Drops the PEM header and footer lines and joins the rest into one base64 string.
            var certificate = string.Concat(File.ReadAllLines(Path.Combine(Folder, "cert.pem")).Where(line => !line.StartsWith("-----")));
            // The callback is process-wide, so every HTTPS request in the test run is checked
            // against this certificate alone.
            ServicePointManager.ServerCertificateValidationCallback = (sender, presented, chain, errors) =>
                Convert.ToBase64String(presented.GetRawCertData()) == certificate;
        }

        public void Dispose()
        {
            process.Kill();
            // Waiting for exit before deleting lets the script release its files in the folder.
            process.WaitForExit();
            Directory.Delete(Folder, true);
        }
    }
}
