/*
 * Declares a managed view of a COM shortcut object, so .NET code can read its full name and read
 * or set its arguments and target path. Member order mirrors the native vtable, so reordering
 * members breaks every later call.
 */
namespace IWshRuntimeLibrary
{
    using System;
    using System.CodeDom.Compiler;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B"), DefaultMember("FullName"), TypeIdentifier]
    public interface IWshShortcut
    {
        [DispId(0)]
        string FullName { [DispId(0), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0x3e8)]
        string Arguments { [DispId(0x3e8), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] [DispId(0x3e8), MethodImpl(MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// Reserves seven vtable slots between Arguments and TargetPath so TargetPath binds to its
        /// native slot; it must stay in place and never be called.
        /// </summary>
        void _VtblGap1_7();
        [DispId(0x3ed)]
        string TargetPath { [DispId(0x3ed), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] [DispId(0x3ed), MethodImpl(MethodImplOptions.InternalCall)] set; }
    }
}
