/*
 * Wraps a Core Foundation dictionary reference kept in the inherited typeRef. It can adopt an
 * existing handle or build a new dictionary from parallel arrays of string keys and native value
 * pointers, turning each key into a CFString first. Lookups and writes by key also convert the key
 * to a CFString before calling CFLibrary, and any exception they raise is caught and turned into
 * an empty-handle result or false. Implicit conversions let the wrapper stand in wherever an
 * IntPtr is expected.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.iTunesBackupDevice.COM
{
    public class CFDictionary : CFType
    {
        public CFDictionary()
        {
        }

        public CFDictionary(IntPtr dictionary)
            : base(dictionary)
        {
        }

        /// <summary>
        /// keys and values are parallel arrays, and keys.Length is passed as the entry count, so
        /// values needs at least as many entries as keys; a null keys array throws here.
        /// </summary>
        public CFDictionary(string[] keys, IntPtr[] values)
        {
            IntPtr[] keysptr = new IntPtr[keys.Length];
            for (int i = 0; i < keys.Length; i++)
            {
                // The implicit CFString-to-IntPtr conversion stores only the native handle; the
                // managed CFString wrapper is not kept.
                keysptr[i] = new CFString(keys[i]);
            }
         
            // Both callback structs are passed with every field at its default, so version is zero
            // and each delegate field is null.
            CFDictionaryKeyCallBacks keyCallBacks = new CFDictionaryKeyCallBacks();
            CFDictionaryValueCallBacks valueCallBacks = new CFDictionaryValueCallBacks();

            // IntPtr.Zero is passed as the allocator argument, and the count comes from
            // keys.Length.
            typeRef = CFLibrary.CFDictionaryCreate(IntPtr.Zero, keysptr, values, keys.Length, ref keyCallBacks, ref valueCallBacks);
        }

        public int Length
        {
            get
            {
                return CFLibrary.CFDictionaryGetCount(typeRef);
            }
        }

        /// <summary>
        /// 获取字典中key所对应的值
        /// </summary>
        /// <param name="value">key值</param>
        /// <returns>key指向的值,失败返回null</returns>
        /// <example>
        /// string value = (string)info.GetValue("CFBundleIconFile").ToString();
        /// </example>
        public CFType GetValue(string value)
        {
            try
            {
                // The lookup result is wrapped even when the native call returns a zero handle, so
                // a missing key yields a CFType over IntPtr.Zero rather than a null reference.
                return new CFType(CFLibrary.CFDictionaryGetValue(typeRef, new CFString(value)));
                
            }
            catch
            {
                // On an exception this returns a wrapper around IntPtr.Zero, not null, so callers
                // must test the handle.
                return new CFType(IntPtr.Zero);
            }
        }

        /// <summary>
        /// 设置key=value的关系
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool SetValue(string key, CFType value)
        {
            try
            {
                CFString cfKey = new CFString(key);
                // A zero handle means the key string could not be created, so the dictionary is
                // left untouched and false is returned.
                if (cfKey.typeRef != IntPtr.Zero)
                {
                    // A null value makes value.typeRef throw, and the catch below turns that into
                    // false.
                    CFLibrary.CFDictionarySetValue(typeRef, cfKey.typeRef, value.typeRef);
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        public bool RemoveAllValues()
        {
            try
            {
                CFLibrary.CFDictionaryRemoveAllValues(typeRef);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static implicit operator CFDictionary(IntPtr value)
        {
            return new CFDictionary(value);
        }

        public static implicit operator IntPtr(CFDictionary value)
        {
            return value.typeRef;
        }

        public static implicit operator string(CFDictionary value)
        {
            return value.ToString();
        }

        /// <summary>
        /// Sequential layout with Pack = 1 keeps the fields in declaration order for marshalling;
        /// the key struct has six fields, including hash.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CFDictionaryKeyCallBacks
        {
            private Int32 version;
            private CFDictionaryRetainCallBack retain;
            private CFDictionaryReleaseCallBack release;
            private CFDictionaryCopyDescriptionCallBack copyDescription;
            private CFDictionaryEqualCallBack equal;
            private CFDictionaryHashCallBack hash;
        }

        /// <summary>
        /// Same layout as the key callbacks but without the hash field, five fields in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CFDictionaryValueCallBacks
        {
            private Int32 version;
            private CFDictionaryRetainCallBack retain;
            private CFDictionaryReleaseCallBack release;
            private CFDictionaryCopyDescriptionCallBack copyDescription;
            private CFDictionaryEqualCallBack equal;
        }

        /// <summary>
        /// The delegate types below serve as the function-pointer field types of the callback
        /// structs and use the Cdecl calling convention.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate IntPtr CFDictionaryRetainCallBack(IntPtr allocator, IntPtr value);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void CFDictionaryReleaseCallBack(IntPtr allocator, IntPtr value);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate IntPtr CFDictionaryCopyDescriptionCallBack(IntPtr value);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate IntPtr CFDictionaryEqualCallBack(IntPtr value1,IntPtr value2);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate IntPtr CFDictionaryHashCallBack(IntPtr value);
    }
}
