using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

[assembly: InternalsVisibleTo("ObraZo.Utils.RemoteWorker")]

namespace ObraZo.Utils.Remoting
{
    /// <summary>
    /// The loop of a worker process started by <see cref="RemoteInstanceContainer"/>: it connects
    /// back, creates the requested instance and answers calls on it until the connection closes
    /// or the parent process ends, and then ends the process.
    /// </summary>
    internal static class RemoteInstanceWorker
    {
        private static string implementationDirectory;

        /// <summary>
        /// Runs the worker with the command line &lt;port&gt; &lt;parent process id&gt; &lt;token&gt;;
        /// never returns.
        /// </summary>
        internal static void Run(string[] args)
        {
            int port;
            int parentId;
            if (args.Length != 3 || !int.TryParse(args[0], out port) || !int.TryParse(args[1], out parentId))
            {
                Console.Error.WriteLine("Usage: ObraZo.Utils.RemoteWorker <port> <parent process id> <token>");
                Environment.Exit(2);
                return;
            }

            AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
            WatchParent(parentId);
            var exitCode = 0;
            try
            {
                Serve(port, args[2]);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("ObraZo.Utils.RemoteWorker: " + e);
                exitCode = 1;
            }
            Environment.Exit(exitCode);
        }

        private static void Serve(int port, string token)
        {
            using (var client = new TcpClient())
            {
                client.NoDelay = true;
                client.Connect(IPAddress.Loopback, port);
                var stream = client.GetStream();
                RemoteFrames.Write(stream, token);

                var instance = CreateInstance((object[])RemoteFrames.Read(stream), stream);
                if (instance == null)
                {
                    return;
                }

                while (true)
                {
                    var payload = RemoteFrames.ReadPayload(stream);
                    if (payload == null)
                    {
                        return;
                    }
                    Reply(stream, Call(instance, payload));
                }
            }
        }

        /// <summary>
        /// Loads the assembly and creates the instance that the first message names, and answers
        /// with null or the exception; returns null when that failed.
        /// </summary>
        private static object CreateInstance(object[] request, Stream stream)
        {
            var assemblyPath = (string)request[0];
            var typeName = (string)request[1];
            object instance = null;
            Exception error = null;
            try
            {
                implementationDirectory = Path.GetDirectoryName(assemblyPath);
                var type = Assembly.LoadFrom(assemblyPath).GetType(typeName, true);
                instance = Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                error = e.InnerException;
            }
            catch (Exception e)
            {
                error = e;
            }
            Reply(stream, new object[] { error });
            return instance;
        }

        /// <summary>
        /// Runs one request (the interface method and its arguments) and gives the reply: the
        /// exception, the return value and the values of the ref and out arguments.
        /// </summary>
        private static object[] Call(object instance, byte[] payload)
        {
            try
            {
                var request = (object[])RemoteFrames.Unpack(payload);
                var method = (MethodBase)request[0];
                var args = (object[])request[1] ?? new object[0];
                var result = method.Invoke(instance, args);
                var parameters = method.GetParameters();
                object[] byRef = null;
                for (var i = 0; i < parameters.Length; i++)
                {
                    if (parameters[i].ParameterType.IsByRef)
                    {
                        byRef = byRef ?? new object[args.Length];
                        byRef[i] = args[i];
                    }
                }
                return new[] { null, result, byRef };
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                return new object[] { e.InnerException, null, null };
            }
            catch (Exception e)
            {
                return new object[] { e, null, null };
            }
        }

        /// <summary>
        /// Sends a reply; one that cannot be serialized is replaced by an exception that tells
        /// why.
        /// </summary>
        private static void Reply(Stream stream, object[] reply)
        {
            byte[] frame;
            try
            {
                frame = RemoteFrames.Pack(reply);
            }
            catch (Exception e)
            {
                var original = reply[0] as Exception;
                var substitute = original != null
                                     ? new InvalidOperationException(string.Format("{0}: {1}{2}{3}", original.GetType().FullName, original.Message, Environment.NewLine, original.StackTrace))
                                     : new InvalidOperationException("The result of the remote call could not be sent back: " + e.Message);
                frame = RemoteFrames.Pack(new object[] { substitute, null, null });
            }
            stream.Write(frame, 0, frame.Length);
        }

        /// <summary>
        /// Ends this process within about a second after the parent process has ended, also
        /// while a call is still running.
        /// </summary>
        private static void WatchParent(int parentId)
        {
            DateTime? parentStart = null;
            try
            {
                parentStart = Process.GetProcessById(parentId).StartTime;
            }
            catch (Exception)
            {
                // Start time unknown: only the existence of the id is watched.
            }
            var watcher = new Thread(() =>
            {
                while (true)
                {
                    Thread.Sleep(1000);
                    if (!IsRunning(parentId, parentStart))
                    {
                        Environment.Exit(3);
                    }
                }
            });
            watcher.IsBackground = true;
            watcher.Name = "Parent watcher";
            watcher.Start();
        }

        private static bool IsRunning(int processId, DateTime? startTime)
        {
            try
            {
                using (var process = Process.GetProcessById(processId))
                {
                    return !process.HasExited && (startTime == null || process.StartTime == startTime.Value);
                }
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (Exception)
            {
                // Not inspectable, but it exists.
                return true;
            }
        }

        /// <summary>
        /// Lets deserialization find assemblies that were loaded from the implementation's
        /// directory (the load-from context), or are there.
        /// </summary>
        private static Assembly ResolveAssembly(object sender, ResolveEventArgs args)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.FullName == args.Name)
                {
                    return assembly;
                }
            }
            if (implementationDirectory == null)
            {
                return null;
            }
            string name;
            try
            {
                name = new AssemblyName(args.Name).Name;
            }
            catch (Exception)
            {
                return null;
            }
            foreach (var extension in new[] { ".dll", ".exe" })
            {
                var path = Path.Combine(implementationDirectory, name + extension);
                if (File.Exists(path))
                {
                    return Assembly.LoadFrom(path);
                }
            }
            return null;
        }
    }
}
