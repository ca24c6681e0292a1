/*
 * Runs a throwaway HTTP server for the updater tests. The constructor walks up from the test's
 * base directory to find stubs/UpdateServer, copies it to a new temp folder, picks a free loopback
 * port and starts a background thread that answers from that copy. Tests point the updater at
 * Address and may edit files under Root or set Fail. Dispose stops the listener and deletes the
 * copy.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Tests.Updator
{
    /// <summary>
    /// Serves a temp copy of stubs/UpdateServer on 127.0.0.1 (GET and HEAD), or answers every
    /// request with 500 while Fail is set.
    /// </summary>
    public sealed class LocalUpdateServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// A new folder for each instance, so a test can change served files without touching the
        /// source folder.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "UpdateServer_" + Guid.NewGuid().ToString("N"));
        public readonly string Address;
        public bool Fail;

        public LocalUpdateServer()
        {
            string source = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs one parent at a time. If no folder up to the root holds stubs/UpdateServer,
            // GetDirectoryName yields null and the next Path.Combine throws.
            while (!Directory.Exists(Path.Combine(source, "stubs", "UpdateServer")))
                source = Path.GetDirectoryName(source.TrimEnd(Path.DirectorySeparatorChar));
            Copy(Path.Combine(source, "stubs", "UpdateServer"), Root);

            Address = "127.0.0.1:" + FreePort();
            listener.Prefixes.Add("http://" + Address + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Binding to port 0 lets the system choose an unused port. The probe is stopped at once,
        /// so the port is free again when it is returned. Tests also use it to build an address
        /// where nothing listens.
        /// </summary>
        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Copies the files first, then recurses into each subfolder. Root is new, so File.Copy
        /// never meets an existing file.
        /// </summary>
        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from))
                Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // Close in Dispose makes GetContext throw, and that ends the thread.
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                // The path is unescaped and its leading slash trimmed so that Path.Combine keeps
                // it under Root: "/Zenlaza/Update/Files/3002.zip" becomes
                // Root/Zenlaza/Update/Files/3002.zip.
                string path = Path.Combine(Root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/'));
                if (Fail)
                    context.Response.StatusCode = 500;
                else if (File.Exists(path))
                {
                    byte[] body = File.ReadAllBytes(path);
                    context.Response.ContentLength64 = body.Length;
                    // A HEAD request gets the Content-Length but no body.
                    if (context.Request.HttpMethod != "HEAD")
                        context.Response.OutputStream.Write(body, 0, body.Length);
                }
                else if (!Directory.Exists(path))
                    context.Response.StatusCode = 404;
                // A path that is a folder falls through to here with the default status 200 and an
                // empty body. A missing path gets 404.
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
            Directory.Delete(Root, true);
        }
    }
}
