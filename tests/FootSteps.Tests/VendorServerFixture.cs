using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace FootSteps.Tests
{
    /// <summary>
    /// Runs VendorServer (stubs/VendorServer, copied beside the tests) on a free port of 127.0.0.1,
    /// with its download and upload folders in the temporary folder. Use it as a class fixture.
    /// </summary>
    public sealed class VendorServerFixture : IDisposable
    {
        private readonly Process m_Process;
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "VendorServer_" + Guid.NewGuid().ToString("N"));

        public VendorServerFixture()
        {
            this.Port = FreePort();
            this.DownloadDirectory = Directory.CreateDirectory(Path.Combine(m_Folder, "download")).FullName;
            this.UploadDirectory = Directory.CreateDirectory(Path.Combine(m_Folder, "upload")).FullName;

            ProcessStartInfo startInfo = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet");

            startInfo.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "VendorServer.dll"));
            startInfo.ArgumentList.Add(this.Port.ToString());
            startInfo.ArgumentList.Add(this.DownloadDirectory);
            startInfo.ArgumentList.Add(this.UploadDirectory);
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;

            using (ManualResetEventSlim listening = new ManualResetEventSlim())
            {
                m_Process = new Process() { StartInfo = startInfo };
                m_Process.OutputDataReceived += (sender, e) =>
                {
                    if (e.Data != null && e.Data.StartsWith("Listening")) listening.Set();
                };
                m_Process.Start();
                m_Process.BeginOutputReadLine();
                if (!listening.Wait(TimeSpan.FromSeconds(30)))
                {
                    this.Dispose();
                    throw new InvalidOperationException("VendorServer did not start.");
                }
            }
        }

        public int Port { get; private set; }

        /// <summary>
        /// http://127.0.0.1:port, without a slash at the end.
        /// </summary>
        public string BaseUrl
        {
            get { return "http://127.0.0.1:" + this.Port; }
        }

        /// <summary>
        /// The files served under /download/.
        /// </summary>
        public string DownloadDirectory { get; private set; }

        /// <summary>
        /// Uploads to /upload/ land in a folder named after the user here.
        /// </summary>
        public string UploadDirectory { get; private set; }

        /// <summary>
        /// A port of 127.0.0.1 on which nothing listens at the moment.
        /// </summary>
        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            if (!m_Process.HasExited)
            {
                m_Process.Kill();
                m_Process.WaitForExit();
            }
            m_Process.Dispose();
            Directory.Delete(m_Folder, true);
        }
    }
}
