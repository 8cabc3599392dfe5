/*
 * Calls on the interface arrive in Invoke: methods of object are answered locally, and any other
 * call is packed as [method, arguments], sent through RemoteFrames over the TCP stream, and its
 * reply [exception, return value, by-ref values] is turned into a ReturnMessage. Exchange does one
 * write and then one read per call, so each reply pairs with its request. Two flags mark the end
 * of the worker: removed, set by Shutdown or Abandon, and failure, set by the first transport
 * error. After either flag is set, Exchange throws before it touches the stream.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace ObraZo.Utils.Remoting
{
    /// <summary>
    /// The proxy of an instance that lives in a worker process: every interface call is sent over
    /// the connection and answered there. Calls are serialized per proxy. Once the worker is gone
    /// every call throws, except Dispose, which then does nothing.
    /// </summary>
    internal sealed class RemoteInstanceProxy : RealProxy, IRemotingTypeInfo
    {
        private readonly object callLock = new object();
        private readonly Type interfaceType;
        private readonly Process process;
        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly int processId;
        /// <summary>
        /// Shutdown and Abandon write this without taking callLock. It is volatile so that Exchange
        /// and the Dispose check in Invoke see the change from other threads.
        /// </summary>
        private volatile bool removed;
        /// <summary>
        /// Holds the first transport error. Once it is set, Exchange wraps it in a
        /// RemotingException and does not use the stream again.
        /// </summary>
        private volatile Exception failure;

        public RemoteInstanceProxy(Type interfaceType, Process process, TcpClient client)
            : base(interfaceType)
        {
            this.interfaceType = interfaceType;
            this.process = process;
            this.client = client;
            stream = client.GetStream();
            // ProcessId, WorkerLost and ToString read this copy instead of the Process object,
            // which Shutdown disposes.
            processId = process.Id;
        }

        /// <summary>
        /// The id of the worker process.
        /// </summary>
        public int ProcessId
        {
            get { return processId; }
        }

        string IRemotingTypeInfo.TypeName
        {
            get { return interfaceType.AssemblyQualifiedName; }
            // The set is ignored, so the type name always stays that of the interface the proxy
            // was made for.
            set { }
        }

        bool IRemotingTypeInfo.CanCastTo(Type fromType, object o)
        {
            // A cast succeeds only to the interface itself or to a type it derives from, for
            // example IDisposable when the interface extends it.
            return fromType != null && fromType.IsAssignableFrom(interfaceType);
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var method = call.MethodBase;
            // GetHashCode, Equals, ToString and GetType never go to the worker.
            if (method.DeclaringType == typeof(object))
            {
                return InvokeLocally(call);
            }
            var isDispose = method.DeclaringType == typeof(IDisposable);
            try
            {
                // Dispose after removal or failure returns an empty result instead of reaching
                // Exchange, which would throw.
                if (isDispose && (removed || failure != null))
                {
                    return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
                }
                var reply = Exchange(new object[] { method, call.Args });
                var error = reply[0] as Exception;
                if (error != null)
                {
                    return new ReturnMessage(error, call);
                }
                // A reply without by-ref values gets one null slot per argument, because
                // ReturnMessage reads the out arguments by count.
                var byRef = reply[2] as object[] ?? new object[call.ArgCount];
                return new ReturnMessage(reply[1], byRef, byRef.Length, call.LogicalCallContext, call);
            }
            catch (RemotingException) when (isDispose && failure != null)
            {
                return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
            }
            catch (Exception e)
            {
                // Any other exception, including ObjectDisposedException after removal, is thrown
                // to the caller through the message.
                return new ReturnMessage(e, call);
            }
        }

        /// <summary>
        /// Ends the connection and the worker process: the worker ends by itself when the
        /// connection closes, and is killed when it has not within a few seconds.
        /// </summary>
        public void Shutdown()
        {
            // This is set before the connection is closed. A call blocked in Exchange then sees
            // removed, throws ObjectDisposedException and records no failure.
            removed = true;
            // The worker's read then ends, so its loop stops and the process exits.
            client.Close();
            try
            {
                if (!process.WaitForExit(5000))
                {
                    process.Kill();
                    process.WaitForExit(5000);
                }
            }
            catch (InvalidOperationException)
            {
                // The process was already gone.
            }
            catch (Win32Exception)
            {
                // The process could not be killed because it is ending.
            }
            process.Dispose();
        }

        /// <summary>
        /// Ends the connection and kills the worker without waiting, for when the calling process
        /// ends.
        /// </summary>
        public void Abandon()
        {
            removed = true;
            client.Close();
            try
            {
                if (!process.HasExited)
                {
                    process.Kill();
                }
            }
            catch (InvalidOperationException)
            {
            }
            catch (Win32Exception)
            {
            }
        }

        private object[] Exchange(object request)
        {
            // The lock is held from write to read, so a second thread cannot read the reply meant
            // for the first.
            lock (callLock)
            {
                if (removed)
                {
                    throw new ObjectDisposedException(interfaceType.Name,
                        "The remote instance has been removed from RemoteInstanceContainer.");
                }
                if (failure != null)
                {
                    throw WorkerLost(failure);
                }
                // Serialization happens before any byte is written. A request that cannot be
                // serialized throws here and leaves the stream in step with the worker.
                var frame = RemoteFrames.Pack(request);
                byte[] payload;
                try
                {
                    stream.Write(frame, 0, frame.Length);
                    payload = RemoteFrames.ReadPayload(stream);
                    if (payload == null)
                    {
                        // A clean end of stream in place of a reply is treated like any other lost
                        // connection.
                        throw new EndOfStreamException("The worker process closed the connection.");
                    }
                }
                catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
                {
                    if (removed)
                    {
                        throw new ObjectDisposedException(interfaceType.Name,
                            "The remote instance has been removed from RemoteInstanceContainer.");
                    }
                    // The stream may now be in the middle of a frame, so the client is closed and
                    // every later call fails at the failure check.
                    failure = e;
                    client.Close();
                    throw WorkerLost(e);
                }
                return (object[])RemoteFrames.Unpack(payload);
            }
        }

        private Exception WorkerLost(Exception cause)
        {
            return new RemotingException(string.Format(
                "The worker process {0} of the remote {1} has ended or can no longer be reached.",
                processId, interfaceType.FullName), cause);
        }

        private IMessage InvokeLocally(IMethodCallMessage call)
        {
            object result;
            switch (call.MethodName)
            {
                case "GetHashCode":
                    // This identity hash matches the reference equality that Equals uses below.
                    result = RuntimeHelpers.GetHashCode(this);
                    break;
                case "Equals":
                    // Equal only to this same transparent proxy, never to another proxy of the
                    // same worker.
                    result = ReferenceEquals(call.GetArg(0), GetTransparentProxy());
                    break;
                case "ToString":
                    result = string.Format("Remote {0} in worker process {1}", interfaceType.FullName, processId);
                    break;
                case "GetType":
                    result = interfaceType;
                    break;
                default:
                    return new ReturnMessage(new NotSupportedException(call.MethodName + " is not supported on a remote instance."), call);
            }
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }
}
