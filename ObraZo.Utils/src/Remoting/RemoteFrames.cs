using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace ObraZo.Utils.Remoting
{
    /// <summary>
    /// The framing between a remote instance proxy and its worker process: each message is a
    /// 4-byte little-endian length followed by that many bytes of BinaryFormatter payload.
    /// </summary>
    internal static class RemoteFrames
    {
        /// <summary>
        /// Serializes the message into one whole frame, so that it can be sent with a single
        /// write. Serialization errors leave the connection untouched.
        /// </summary>
        public static byte[] Pack(object message)
        {
            using (var memory = new MemoryStream())
            {
                memory.Position = 4;
                new BinaryFormatter().Serialize(memory, message);
                var frame = memory.ToArray();
                var length = BitConverter.GetBytes(frame.Length - 4);
                if (!BitConverter.IsLittleEndian)
                {
                    Array.Reverse(length);
                }
                Buffer.BlockCopy(length, 0, frame, 0, 4);
                return frame;
            }
        }

        /// <summary>
        /// Sends the message as one frame.
        /// </summary>
        public static void Write(Stream stream, object message)
        {
            var frame = Pack(message);
            stream.Write(frame, 0, frame.Length);
        }

        /// <summary>
        /// Reads the payload of the next frame; null when the stream ended cleanly before it.
        /// </summary>
        public static byte[] ReadPayload(Stream stream)
        {
            var header = new byte[4];
            if (!ReadExactly(stream, header, true))
            {
                return null;
            }
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(header);
            }
            var length = BitConverter.ToInt32(header, 0);
            if (length < 0)
            {
                throw new InvalidDataException("A remote message has a negative length.");
            }
            var payload = new byte[length];
            ReadExactly(stream, payload, false);
            return payload;
        }

        /// <summary>
        /// Deserializes a payload read by <see cref="ReadPayload"/>.
        /// </summary>
        public static object Unpack(byte[] payload)
        {
            using (var memory = new MemoryStream(payload, false))
            {
                return new BinaryFormatter().Deserialize(memory);
            }
        }

        /// <summary>
        /// Reads the next frame and deserializes it; throws EndOfStreamException when the stream
        /// has ended.
        /// </summary>
        public static object Read(Stream stream)
        {
            var payload = ReadPayload(stream);
            if (payload == null)
            {
                throw new EndOfStreamException("The remote side closed the connection.");
            }
            return Unpack(payload);
        }

        private static bool ReadExactly(Stream stream, byte[] buffer, bool endAllowed)
        {
            var done = 0;
            while (done < buffer.Length)
            {
                var read = stream.Read(buffer, done, buffer.Length - done);
                if (read <= 0)
                {
                    if (done == 0 && endAllowed)
                    {
                        return false;
                    }
                    throw new EndOfStreamException("The remote side closed the connection in the middle of a message.");
                }
                done += read;
            }
            return true;
        }
    }
}
