/*
 * Starts one worker process per instance, waits for it to connect back over loopback and send a
 * random token, then sends the implementation's file path and type name and reads one reply whose
 * first element is the construction exception or null. On success the connection and process are
 * wrapped in a RemoteInstanceProxy, kept in a lock-guarded set, and the caller gets its
 * transparent proxy. RemoveInstance takes a proxy out of the set before shutting it down, and
 * process exit or domain unload abandons every proxy still in the set. A failure during start or
 * construction kills the worker before the exception reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Remoting;
using System.Runtime.Serialization;
using System.Threading;

namespace ObraZo.Utils.Remoting
{
    /// <summary>
    /// Creates instances in separate worker processes (ObraZo.Utils.RemoteWorker.exe, beside
    /// ObraZo.Utils.dll) and hands out proxies whose calls run there; arguments, results and
    /// exceptions cross as BinaryFormatter payloads over a loopback connection, so they must be
    /// serializable. A worker ends with <see cref="RemoveInstance"/>, when its connection closes
    /// or when the calling process ends.
    /// </summary>
    public static class RemoteInstanceContainer
    {
        private const string WorkerFileName = "ObraZo.Utils.RemoteWorker.exe";
        /// <summary>
        /// Limit on waiting for a connection that passes the handshake; it is checked between
        /// polls, so a slow handshake can stretch the wait by up to ten more seconds.
        /// </summary>
        private static readonly TimeSpan StartTimeout = TimeSpan.FromSeconds(60);
        private static readonly object registryLock = new object();
        /// <summary>
        /// Proxies handed out and not yet removed or abandoned; guarded by registryLock.
        /// </summary>
        private static readonly HashSet<RemoteInstanceProxy> proxies = new HashSet<RemoteInstanceProxy>();

        static RemoteInstanceContainer()
        {
            // Both handlers run AbandonAll, which empties the set, so whichever fires second finds
            // nothing left.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => AbandonAll();
            AppDomain.CurrentDomain.DomainUnload += (s, e) => AbandonAll();
        }

        /// <summary>
        /// Starts a worker process, creates a TImpl there with its parameterless constructor and
        /// returns a proxy to it; exceptions of the constructor are rethrown here.
        /// </summary>
        public static TInterface CreateInstance<TInterface, TImpl>() where TImpl : TInterface
        {
            var interfaceType = typeof(TInterface);
            // The result is a transparent proxy cast to TInterface, so only interfaces qualify;
            // this is checked before any process starts.
            if (!interfaceType.IsInterface)
            {
                throw new ArgumentException(interfaceType.FullName + " is not an interface.", "TInterface");
            }
            var implType = typeof(TImpl);
            if (implType.IsAbstract || implType.IsInterface)
            {
                throw new ArgumentException(implType.FullName + " cannot be instantiated.", "TImpl");
            }

            TcpClient client;
            // StartWorker kills its own process when it fails, so the cleanup below covers only
            // construction.
            var process = StartWorker(out client);
            Exception error;
            try
            {
                // FileOf can throw for an assembly not loaded from a file; the general catch below
                // takes that too, so the worker is still killed.
                RemoteFrames.Write(client.GetStream(), new object[] { FileOf(implType.Assembly), implType.FullName });
                error = ((object[])RemoteFrames.Read(client.GetStream()))[0] as Exception;
            }
            catch (Exception e) when (e is IOException || e is SocketException)
            {
                // A closed or reset connection means the worker ended during construction; the
                // socket error stays as the inner exception.
                error = new RemotingException("The worker process ended while it created " + implType.FullName + ".", e);
            }
            catch (Exception e)
            {
                error = e;
            }
            if (error != null)
            {
                client.Close();
                Kill(process);
                // ExceptionDispatchInfo rethrows with the stack trace the exception already has,
                // not one starting here.
                ExceptionDispatchInfo.Capture(error).Throw();
            }

            var proxy = new RemoteInstanceProxy(interfaceType, process, client);
            lock (registryLock)
            {
                // Registered only after construction succeeded, so a failed creation never leaves
                // an entry behind.
                proxies.Add(proxy);
            }
            return (TInterface)proxy.GetTransparentProxy();
        }

        /// <summary>
        /// Ends the worker process of a proxy made by <see cref="CreateInstance{TInterface,TImpl}"/>
        /// and forgets it; later calls on the proxy throw. Anything else, and a proxy removed
        /// before, is ignored.
        /// </summary>
        public static void RemoveInstance(object instance)
        {
            // Plain objects and proxies of other kinds are ignored without error.
            if (instance == null || !RemotingServices.IsTransparentProxy(instance))
            {
                return;
            }
            var proxy = RemotingServices.GetRealProxy(instance) as RemoteInstanceProxy;
            if (proxy == null)
            {
                return;
            }
            lock (registryLock)
            {
                // Remove returning false means an earlier removal or AbandonAll already took the
                // proxy, so a repeated call does nothing; Shutdown then runs outside the lock.
                if (!proxies.Remove(proxy))
                {
                    return;
                }
            }
            proxy.Shutdown();
        }

        private static Process StartWorker(out TcpClient client)
        {
            var workerPath = Path.Combine(Path.GetDirectoryName(FileOf(typeof(RemoteInstanceContainer).Assembly)), WorkerFileName);
            if (!File.Exists(workerPath))
            {
                throw new FileNotFoundException("The worker program of RemoteInstanceContainer is missing beside ObraZo.Utils.dll.", workerPath);
            }

            // Port 0 makes the system pick a free port, which is read back and passed on the
            // worker's command line.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Process process = null;
            try
            {
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                // A new token per start; a connection that does not send it first is closed, and
                // the wait goes on.
                var token = Guid.NewGuid().ToString("N");
                // Worker command line: port, this process's id (which the worker watches), then
                // the token.
                var arguments = string.Format("{0} {1} {2}", port, Process.GetCurrentProcess().Id, token);
                process = Process.Start(CreateStartInfo(workerPath, arguments));
                var clock = Stopwatch.StartNew();
                while (true)
                {
                    // Polling Pending instead of blocking in Accept lets the loop notice an exited
                    // worker and the timeout between connection attempts.
                    if (listener.Pending())
                    {
                        var candidate = listener.AcceptTcpClient();
                        if (Handshake(candidate, token))
                        {
                            client = candidate;
                            return process;
                        }
                        candidate.Close();
                        continue;
                    }
                    // A worker that ends before connecting fails at once with its exit code
                    // instead of after the full timeout.
                    if (process.HasExited)
                    {
                        throw new InvalidOperationException(string.Format(
                            "The worker process {0} ended with exit code {1} before it connected.", workerPath, process.ExitCode));
                    }
                    if (clock.Elapsed > StartTimeout)
                    {
                        throw new TimeoutException(string.Format(
                            "The worker process {0} did not connect within {1} seconds.", workerPath, StartTimeout.TotalSeconds));
                    }
                    Thread.Sleep(5);
                }
            }
            catch
            {
                // Kill accepts null, which covers a failure before Process.Start returned.
                Kill(process);
                throw;
            }
            finally
            {
                // Stopping the listener leaves an accepted client open, so it runs on every path.
                listener.Stop();
            }
        }

        /// <summary>
        /// Checks that a connection comes from the started worker: its first message is the token
        /// of the command line.
        /// </summary>
        private static bool Handshake(TcpClient candidate, string token)
        {
            try
            {
                candidate.NoDelay = true;
                // Bounds the wait for the token from a peer that never sends; it is reset to 0 (no
                // limit) because later calls may run for any time.
                candidate.ReceiveTimeout = 10000;
                // A first message that is not a string becomes null through the cast, and Equals
                // then returns false.
                var ok = token.Equals(RemoteFrames.Read(candidate.GetStream()) as string);
                candidate.ReceiveTimeout = 0;
                return ok;
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is SerializationException)
            {
                return false;
            }
        }

        /// <summary>
        /// Under Mono the worker runs with the same mono as this process; under .NET Framework
        /// it runs directly.
        /// </summary>
        private static ProcessStartInfo CreateStartInfo(string workerPath, string arguments)
        {
            // The type Mono.Runtime exists only under Mono; there the worker path is quoted so
            // that a directory with spaces stays one argument.
            var startInfo = Type.GetType("Mono.Runtime") == null
                                ? new ProcessStartInfo(workerPath, arguments)
                                : new ProcessStartInfo(FindMono(), "\"" + workerPath + "\" " + arguments);
            // Starting directly without the shell is needed to hide the window.
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            return startInfo;
        }

        private static string FindMono()
        {
            try
            {
                var main = Process.GetCurrentProcess().MainModule.FileName;
                // The host executable counts as mono only if its file name starts with "mono".
                if (Path.GetFileName(main).StartsWith("mono", StringComparison.OrdinalIgnoreCase))
                {
                    return main;
                }
            }
            catch (Exception e) when (e is InvalidOperationException || e is NotSupportedException || e is Win32Exception)
            {
                // Fall back to the mono of the installation that holds mscorlib.
            }
            // mscorlib lives in <prefix>/lib/mono/4.5/, mono in <prefix>/bin/.
            var frameworkDirectory = Path.GetDirectoryName(typeof(object).Assembly.Location);
            // Three levels up from the directory of mscorlib; null when that path has fewer
            // levels.
            var prefix = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(frameworkDirectory)));
            if (prefix != null)
            {
                foreach (var name in new[] { "mono", "mono.exe" })
                {
                    var candidate = Path.Combine(Path.Combine(prefix, "bin"), name);
                    if (File.Exists(candidate))
                    {
                        return candidate;
                    }
                }
            }
            // Last resort: the name alone, found through the search path.
            return "mono";
        }

        /// <summary>
        /// The file an assembly was loaded from; its original place when assemblies are shadow
        /// copied, since the worker and the dependencies are there.
        /// </summary>
        private static string FileOf(Assembly assembly)
        {
            // Under shadow copying, Location is the cached copy, whose directory does not hold the
            // worker or the neighbouring assemblies.
            if (AppDomain.CurrentDomain.ShadowCopyFiles)
            {
                var codeBase = new Uri(assembly.CodeBase);
                if (codeBase.IsFile && File.Exists(codeBase.LocalPath))
                {
                    return codeBase.LocalPath;
                }
            }
            // Empty for assemblies loaded from bytes or made at run time.
            if (string.IsNullOrEmpty(assembly.Location))
            {
                throw new NotSupportedException("The assembly " + assembly.FullName + " was not loaded from a file, so a worker process cannot load it.");
            }
            return assembly.Location;
        }

        private static void Kill(Process process)
        {
            if (process == null)
            {
                return;
            }
            try
            {
                // The process may exit between this check and Kill, which then throws; both that
                // case and a denied Kill are ignored.
                if (!process.HasExited)
                {
                    process.Kill();
                }
            }
            catch (Exception e) when (e is InvalidOperationException || e is Win32Exception)
            {
            }
            // The handle is released even when killing failed.
            process.Dispose();
        }

        private static void AbandonAll()
        {
            RemoteInstanceProxy[] remaining;
            lock (registryLock)
            {
                // Only the copy and the clearing run under the lock, so a slow Abandon does not
                // block other callers.
                remaining = new RemoteInstanceProxy[proxies.Count];
                proxies.CopyTo(remaining);
                proxies.Clear();
            }
            foreach (var proxy in remaining)
            {
                proxy.Abandon();
            }
        }
    }
}
