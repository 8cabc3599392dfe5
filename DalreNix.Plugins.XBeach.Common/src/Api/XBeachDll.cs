/*
 * Declares P/Invoke bindings to the native XBeach library, loaded from a fixed relative path, plus
 * a few static wrapper overloads. Every entry point uses the cdecl calling convention, and all but
 * assignlogdelegate return an int. The native entry points cover initialization, stepping, output,
 * finalization, parameter reads, array reads, one array write and logging. Native functions that
 * take a name also take its length as a separate int. The wrappers at the bottom fill that length
 * in from name.Length, so callers pass only the name.
 */
using System;
using System.Runtime.InteropServices;

namespace DalreNix.Plugins.XBeach.Common.Api
{
    public class XBeachDll
    {
        /// <summary>
        /// Fields are marshalled in declared order, since C# structs default to sequential layout,
        /// so reordering them changes what the native side reads. The data itself stays behind the
        /// array pointer and is not copied into the struct.
        /// </summary>
        public struct FArrayType
        {
            public int rank;
            public byte btype;
            public byte type;
            public IntPtr array;
        }

        /// <summary>
        /// Callback signature for native log messages, passed through assignlogdelegate. The caller
        /// must keep a reference to the delegate instance for as long as native code may call it;
        /// otherwise the garbage collector can collect it.
        /// </summary>
        [UnmanagedFunctionPointerAttribute(CallingConvention.Cdecl)]
        public delegate void MyDelegate(ref int code, string message, ref int len);

        /// <summary>
        /// The native side writes the parameter value through the ref argument; the int result is
        /// whatever the native function returns.
        /// </summary>
        [DllImport(@".\XBeach\XBeach.Library.dll", EntryPoint = "getdoubleparameter", CallingConvention = CallingConvention.Cdecl)]
        public static extern int getdoubleparameter(string name, ref double value, int len);

        [DllImport(@".\XBeach\XBeach.Library.dll", EntryPoint = "getintparameter", CallingConvention = CallingConvention.Cdecl)]
        public static extern int getintparameter(string name, ref int value, int len);

        [DllImport(@".\XBeach\XBeach.Library.dll", EntryPoint = "init", CallingConvention = CallingConvention.Cdecl)]
        public static extern int init();

        [DllImport(@".\XBeach\XBeach.Library.dll", EntryPoint = "outputext", CallingConvention = CallingConvention.Cdecl)]
        public static extern int outputext();

        [DllImport(@".\XBeach\XBeach.Library.dll", EntryPoint = "executestep", CallingConvention = CallingConvention.Cdecl)]
        public static extern int executestep();

        [DllImport(@".\XBeach\XBeach.Library.dll", EntryPoint = "finalize", CallingConvention = CallingConvention.Cdecl)]
        public static extern int finalize();

        [DllImport(@".\XBeach\XBeach.Library.dll", EntryPoint = "getarray", CallingConvention = CallingConvention.Cdecl)]
        public static extern int getarray(string name, ref FArrayType array, int len);

        /// <summary>
        /// On return, the IntPtr holds an address in memory owned by the native side; nothing is
        /// copied at this point.
        /// </summary>
        [DllImport(@".\XBeach\XBeach.Library.dll", EntryPoint = "get1ddoublearray", CallingConvention = CallingConvention.Cdecl)]
        public static extern int get1ddoublearray([In] string name, [In, Out] ref IntPtr array, int len);

        [DllImport(@".\XBeach\XBeach.Library.dll", EntryPoint = "get2ddoublearray", CallingConvention = CallingConvention.Cdecl)]
        public static extern int get2ddoublearray(string name, ref IntPtr array, int len);

        [DllImport(@".\XBeach\XBeach.Library.dll", EntryPoint = "get3ddoublearray", CallingConvention = CallingConvention.Cdecl)]
        public static extern int get3ddoublearray(string name, ref double[,,] array, int len);

        [DllImport(@".\XBeach\XBeach.Library.dll", EntryPoint = "get4ddoublearray", CallingConvention = CallingConvention.Cdecl)]
        public static extern int get4ddoublearray(string name, ref double[,,,] array, int len);

        [DllImport(@".\XBeach\XBeach.Library.dll", EntryPoint = "get1dintarray", CallingConvention = CallingConvention.Cdecl)]
        public static extern int get1dintarray(string name, ref int[] array, int len);

        [DllImport(@".\XBeach\XBeach.Library.dll", EntryPoint = "get2dintarray", CallingConvention = CallingConvention.Cdecl)]
        public static extern int get2dintarray(string name, ref int[,] array, int len);

        [DllImport(@".\XBeach\XBeach.Library.dll", EntryPoint = "get3dintarray", CallingConvention = CallingConvention.Cdecl)]
        public static extern int get3dintarray(string name, ref int[,,] array, int len);

        [DllImport(@".\XBeach\XBeach.Library.dll", EntryPoint = "get4dintarray", CallingConvention = CallingConvention.Cdecl)]
        public static extern int get4dintarray(string name, ref int[,,,] array, int len);

        [DllImport(@".\XBeach\XBeach.Library.dll", EntryPoint = "set2ddoublearray", CallingConvention = CallingConvention.Cdecl)]
        public static extern int set2ddoublearray(string name, ref IntPtr array, int len);

        /// <summary>
        /// The delegate is marshalled as a raw function pointer.
        /// </summary>
        [DllImport(@".\XBeach\XBeach.Library.dll", EntryPoint = "assignlogdelegate", CallingConvention = CallingConvention.Cdecl)]
        public static extern void assignlogdelegate([MarshalAs(UnmanagedType.FunctionPtr)] MyDelegate del);

        [DllImport(@".\XBeach\XBeach.Library.dll", EntryPoint = "writetolog", CallingConvention = CallingConvention.Cdecl)]
        public static extern int writetolog();

        /// <summary>
        /// Overload resolution picks the native reader by the type of value, so a double goes to
        /// getdoubleparameter and an int to getintparameter.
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
        /// Copies exactly array.Length doubles from the native pointer into the caller's
        /// preallocated array, so the caller sizes it in advance. For example, a 100-element array
        /// receives the first 100 values at that address. The native return value is passed back,
        /// but it does not bound the copy.
        /// </summary>
        public static int get1ddoublearray(string name, ref double[] array)
        {
            var intPtrArray = new IntPtr();
            int len = get1ddoublearray(name, ref intPtrArray, name.Length);
            Marshal.Copy(intPtrArray, array, 0, array.Length);
            return len;
        }
        /// <summary>
        /// The pointer is passed through unchanged, and the caller reads whatever memory it refers
        /// to.
        /// </summary>
        public static int get2ddoublearray(string name, ref IntPtr array)
        {
            return get2ddoublearray(name, ref array, name.Length);
        }

        /// <summary>
        /// Passes the caller's pointer straight to the native setter, so the caller prepares the
        /// memory it points to.
        /// </summary>
        public static int set2ddoublearray(string name, ref IntPtr array)
        {
            return set2ddoublearray(name, ref array, name.Length); 
        }

    }
}
