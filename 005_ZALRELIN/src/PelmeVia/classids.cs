/*
 * Maps interface types to class GUIDs and calls a native export to create objects for them. The
 * static constructor registers exactly two types, IDeviceManager and IDeviceSession. Any other
 * type makes CreateInstance return null and CreateInstancePointer return IntPtr.Zero.
 * CreateInstance wraps the returned interface pointer in a runtime callable wrapper, while
 * CreateInstancePointer gives the raw pointer to the caller. The GUIDs come from ResourceStrings
 * when ClassIds is first used.
 */
namespace PelmeVia
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;

    public static class MobileDeviceFactory
    {
        private static Hashtable classIds;

        [DllImport("SEiMobileDevice.dll", EntryPoint = "CreateMobileDevMgr", ExactSpelling = true)]
        public static extern int CreateMobileDevMgr([MarshalAs(UnmanagedType.LPStruct)] Guid classId, out IntPtr instance);

        static MobileDeviceFactory()
        {
            classIds = new Hashtable();
            classIds.Add(typeof(IDeviceManager), ClassIds.DeviceManager);
            classIds.Add(typeof(IDeviceSession), ClassIds.DeviceSession);
        }

        public static object CreateInstance(Type type)
        {
            if (classIds.ContainsKey(type))
            {
                object instance;
                if (CreateObject((Guid)classIds[type], out instance) == 0)
                {
                    return instance;
                }
            }

            return null;
        }

        public static IntPtr CreateInstancePointer(Type type)
        {
            if (classIds.ContainsKey(type))
            {
                IntPtr instance;
                // Unlike CreateObject, this path does no Release, so the reference returned by the
                // native call stays with the caller.
                if (CreateMobileDevMgr((Guid)classIds[type], out instance) == 0)
                {
                    return instance;
                }
            }

            return IntPtr.Zero;
        }

        private static int CreateObject(Guid classId, out object instance)
        {
            IntPtr pointer;
            int result = CreateMobileDevMgr(classId, out pointer);
            if (result == 0)
            {
                // GetObjectForIUnknown gives the wrapper its own reference, so the reference
                // returned by the native call is released on the next line.
                instance = Marshal.GetObjectForIUnknown(pointer);
                int refCount = Marshal.Release(pointer);
            }
            else
            {
                instance = null;
            }

            return result;
        }
    }

    public static class ClassIds
    {
        /// <summary>
        /// Each GUID is parsed from the string at that offset. The Guid constructor throws
        /// FormatException if the text is not a valid GUID, which would fail ClassIds'
        /// initialization.
        /// </summary>
        public static readonly Guid Common = new Guid(ResourceStrings.Get(744));
        public static readonly Guid DeviceManager = new Guid(ResourceStrings.Get(821));
        public static readonly Guid DeviceSession = new Guid(ResourceStrings.Get(898));
    }
}
