/*
 * Declares cdecl P/Invoke entry points into the native XBeach library for stepping a run, reading
 * parameters and arrays, setting a 2D array and hooking a log callback. It also adds static
 * wrappers that fill in each name's length. Each name-taking import expects the name and its
 * character count as separate arguments, and the wrappers pass name.Length so callers give just
 * the name. Native return codes are handed back unchanged.
 */
using System;
using System.Runtime.InteropServices;

namespace DalreNix.Plugins.XBeach.Api
{
    /// <summary>
    /// Interface class for the XBeach DLL.
    /// </summary>
    public class XBeachDll
    {
        /// <summary>
        /// Callback signature for native log output; the message is marshalled as an ANSI string,
        /// while code and len arrive by reference.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void MyDelegate(ref int code, [MarshalAs(UnmanagedType.LPStr)] string message, ref int len);

        /// <summary>
        /// Descriptor that getarray fills in. As a C# struct it is laid out sequentially, so field
        /// order and types must match the native record, or rank, the type bytes and the pointer
        /// are read from the wrong offsets.
        /// </summary>
        public struct FArrayType
        {
            public int rank;
            public byte btype;
            public byte type;
            public IntPtr array;
        }

        [DllImport(@".\XBeach\XBeach.Library.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int init();

        [DllImport(@".\XBeach\XBeach.Library.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int outputext();

        [DllImport(@".\XBeach\XBeach.Library.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int executestep();

        [DllImport(@".\XBeach\XBeach.Library.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int finalize();

        [DllImport(@".\XBeach\XBeach.Library.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int getdoubleparameter(string name, ref double value, int len);

        [DllImport(@".\XBeach\XBeach.Library.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int getintparameter(string name, ref int value, int len);

        [DllImport(@".\XBeach\XBeach.Library.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int getarray(string name, ref FArrayType array, int len);

        [DllImport(@".\XBeach\XBeach.Library.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int get1ddoublearray([In] string name, [In, Out] ref IntPtr array, int len);

        [DllImport(@".\XBeach\XBeach.Library.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int get2ddoublearray(string name, ref IntPtr array, int len);

        [DllImport(@".\XBeach\XBeach.Library.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int get3ddoublearray(string name, ref double[,,] array, int len);

        [DllImport(@".\XBeach\XBeach.Library.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int get4ddoublearray(string name, ref double[,,] array, int len);

        [DllImport(@".\XBeach\XBeach.Library.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int get1dintarray(string name, ref int[] array, int len);

        [DllImport(@".\XBeach\XBeach.Library.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int get2dintarray(string name, ref int[,] array, int len);

        [DllImport(@".\XBeach\XBeach.Library.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int get3dintarray(string name, ref int[,,] array, int len);

        [DllImport(@".\XBeach\XBeach.Library.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int get4dintarray(string name, ref int[,,,] array, int len);

        [DllImport(@".\XBeach\XBeach.Library.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int set2ddoublearray(string name, ref IntPtr array, int len);

        /// <summary>
        /// The delegate is marshalled as a plain function pointer, which the native side can then
        /// call with log messages.
        /// </summary>
        [DllImport(@".\XBeach\XBeach.Library.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void assignlogdelegate([MarshalAs(UnmanagedType.FunctionPtr)] MyDelegate del);

        [DllImport(@".\XBeach\XBeach.Library.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int writetolog();

        /// <summary>
        /// The overload is picked by the type of value: a double reference goes to
        /// getdoubleparameter and an int reference to getintparameter. For the name "abc", len is
        /// 3.
        /// </summary>
        public static int getparameter(string name, ref double value)
        {
            return getdoubleparameter(name, ref value, name.Length);
        }

        public static int getparameter(string name, ref int value)
        {
            return getintparameter(name, ref value, name.Length);
        }

        public static int getarray(string name, ref FArrayType array)
        {
            return getarray(name, ref array, name.Length);
        }

        /// <summary>
        /// The native call only sets tmp to point at its buffer. The number of doubles copied comes
        /// from the caller's array, so it must be sized beforehand; a 10-element array takes 10
        /// values starting at tmp.
        /// </summary>
        public static int get1ddoublearray(string name, ref double[] array)
        {
            IntPtr tmp = new IntPtr();
            var result = get1ddoublearray(name, ref tmp, name.Length);
            Marshal.Copy(tmp, array, 0, array.Length);
            return result;
        }

        /// <summary>
        /// Unlike the 1D wrapper, this returns the native pointer to the caller as is, with no copy
        /// into managed memory.
        /// </summary>
        public static int get2ddoublearray(string name, ref IntPtr array)
        {
            return get2ddoublearray(name, ref array, name.Length);
        }

        /// <summary>
        /// The caller supplies the pointer, which is passed by reference with name.Length as len.
        /// </summary>
        public static int set2ddoublearray(string name, ref IntPtr array)
        {
            return set2ddoublearray(name, ref array, name.Length);
        }
    }
}
