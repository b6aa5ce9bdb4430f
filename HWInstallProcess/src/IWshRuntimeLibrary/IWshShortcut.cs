/*
 * Gives managed code a typed view of a Windows Script Host shortcut object. Callers can Load an
 * existing link or set its target, arguments, icon, hotkey and working directory and then Save it.
 * String accessors marshal as BSTR in both directions.
 */
using System.Reflection;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// COM shortcut interface from the Windows Script Host library; the GUID and DispIds must match
    /// the registered type library, and the members keep its order, because early-bound calls go
    /// through the vtable slot of each member.
    /// </summary>
    [ComImport, Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable), DefaultMember("FullName")]
    public interface IWshShortcut
    {
        /// <summary>
        /// DispId 0 makes FullName the dispatch default member, matching the DefaultMember
        /// attribute above; it is read-only.
        /// </summary>
        [DispId(0)]
        string FullName { [DispId(0)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(1000)]
        string Arguments { [DispId(1000)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1000)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(1001)]
        string Description { [DispId(1001)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1001)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(1002)]
        string Hotkey { [DispId(1002)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1002)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(1003)]
        string IconLocation { [DispId(1003)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1003)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        /// <summary>
        /// RelativePath has only a setter, so it can be written but not read through this
        /// interface.
        /// </summary>
        [DispId(1004)]
        string RelativePath { [DispId(1004)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(1005)]
        string TargetPath { [DispId(1005)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1005)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        /// <summary>
        /// WindowStyle is a plain int, so it needs no marshaling attribute.
        /// </summary>
        [DispId(1006)]
        int WindowStyle { [DispId(1006)] get; [DispId(1006)] [param: In] set; }

        [DispId(1007)]
        string WorkingDirectory { [DispId(1007)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1007)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        /// <summary>
        /// Reads an existing shortcut file from the given path into this object.
        /// </summary>
        [DispId(2000)]
        void Load([In, MarshalAs(UnmanagedType.BStr)] string pathLink);

        /// <summary>
        /// Writes the current property values out to the shortcut file.
        /// </summary>
        [DispId(2001)]
        void Save();
    }
}
