using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace DraneRia.Helper {
	/// <summary>
	/// P/Invoke wrapper around CreateFile for opening download files with explicit sharing flags.
	/// </summary>
	class Win32Helper {
		/// <summary>
		/// A failure returns an invalid handle instead of throwing. SetLastError keeps the Win32
		/// error for Marshal.GetLastWin32Error.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, EntryPoint = "CreateFile")]
		public static extern SafeFileHandle CreateFile(string lpFileName, EFileAccess dwDesiredAccess, EFileShareMode dwShareMode, IntPtr lpSecurityAttributes, ECreationDisposition dwCreationDisposition, EFileAttributes dwFlagsAndAttributes, IntPtr hTemplateFile);

		#region Objects

		#region CreationDisposition Flags

		/// <summary>
		/// Specifies what action to take when file already exists or not
		/// </summary>
		[Flags]
		internal enum ECreationDisposition : uint {
			/// <summary>
			/// Creates a new file, only if it does not already exist.
			/// </summary>
			New = 1,

			/// <summary>
			/// Creates a new file, always. 
			/// If the specified file exists and is writable, the function overwrites the file, the function succeeds, and last-error code is set to ERROR_ALREADY_EXISTS (183).
			/// If the specified file does not exist and is a valid path, a new file is created, the function succeeds, and the last-error code is set to zero.
			/// </summary>
			CreateAlways = 2,

			/// <summary>
			/// Opens a file, only if it exists.
			/// </summary>
			OpenExisting = 3,

			/// <summary>
			/// Opens a file and always, 
			/// If the specified file exists, the function succeeds and the last-error code is set to ERROR_ALREADY_EXISTS (183).
			/// If the specified file does not exist and is a valid path to a writable location, the function creates a file and the last-error code is set to zero.
			/// </summary>
			OpenAlways = 4,

			/// <summary>
			/// Opens a file and truncates it so that its size is zero bytes, only if it exists.
			/// </summary>
			TruncateExisting = 5
		}

		#endregion

		#region FileAccess Flags

		/// <summary>
		/// The File or Device descriptor identifier, used to specify the File Access Rights that are being sought.
		/// </summary>
		[Flags]
		internal enum EFileAccess : uint {
			/// <summary>
			/// Generic Read regardless of filesystem object
			/// </summary>
			GenericRead = 0x80000000,

			/// <summary>
			/// Generic rights map to the file's standard read, write and execute access.
			/// </summary>
			GenericWrite = 0x40000000,

			GenericExecute = 0x20000000,

			GenericAll = 0x10000000,

			Delete = 0x00010000,

			/// <summary>
			/// Query object's security descriptor.
			/// </summary>
			ReadControl = 0x00020000,

			/// <summary>
			/// Apply a DACl to file
			/// </summary>
			WriteDAC = 0x00040000,

			WriteOwner = 0x00080000,

			Synchronize = 0x00100000,

			/// <summary>
			/// StandardRightsRequired combines Delete, ReadControl, WriteDAC and WriteOwner
			/// (0x10000 | 0x20000 | 0x40000 | 0x80000 = 0xF0000), and StandardRightsAll adds
			/// Synchronize (0x100000).
			/// </summary>
			StandardRightsRequired = 0x000F0000,
			/// <summary>
			/// The read, write and execute standard rights are all equal to ReadControl.
			/// </summary>
			StandardRightsRead = ReadControl,
			StandardRightsWrite = ReadControl,
			StandardRightsExecute = ReadControl,
			StandardRightsAll = 0x001F0000,
			SpecificRightsAll = 0x0000FFFF,
			AccessSystemSecurity = 0x01000000,
			MaximumAllowed = 0x02000000
		}

		#endregion

		#region FileAttributes Flags

		/// <summary>
		/// Describes file attributes
		/// </summary>
		[Flags]
		internal enum EFileAttributes : uint {
			None = 0,
			Readonly = 0x00000001,
			Hidden = 0x00000002,
			System = 0x00000004,
			Directory = 0x00000010,
			Archive = 0x00000020,
			Device = 0x00000040,
			Normal = 0x00000080,
			Temporary = 0x00000100,
			SparseFile = 0x00000200,
			ReparsePoint = 0x00000400,
			Compressed = 0x00000800,
			Offline = 0x00001000,
			NotContentIndexed = 0x00002000,
			Encrypted = 0x00004000,
			/// <summary>
			/// These high-bit flags travel in the same dwFlagsAndAttributes argument as the
			/// attribute bits above.
			/// </summary>
			Write_Through = 0x80000000,
			Overlapped = 0x40000000,
			NoBuffering = 0x20000000,
			RandomAccess = 0x10000000,
			SequentialScan = 0x08000000,
			DeleteOnClose = 0x04000000,
			BackupSemantics = 0x02000000,
			PosixSemantics = 0x01000000,
			OpenReparsePoint = 0x00200000,
			OpenNoRecall = 0x00100000,
			FirstPipeInstance = 0x00080000
		}

		#endregion

		#region ShareMode Flags

		/// <summary>
		/// Describes how the file or device is to be shared
		/// </summary>
		[Flags]
		internal enum EFileShareMode : uint {
			/// <summary>
			/// Read.
			/// </summary>
			Read = 0x00000001,

			/// <summary>
			/// Write.
			/// </summary>
			Write = 0x00000002,
		}

		#endregion

		#endregion

		/// <summary>
		/// Opens the path for writing only, and other handles may also open it for writing while
		/// this one is open.
		/// </summary>
		public static FileStream Open( string path ) {
			SafeFileHandle file;

			try {
				file = CreateFile(
									path,
									EFileAccess.GenericWrite,
									EFileShareMode.Write,
									IntPtr.Zero,
									ECreationDisposition.OpenExisting,
									EFileAttributes.BackupSemantics,
									IntPtr.Zero);
				// CreateFile doesn't throw, so a file that isn't there yet is created below.
				if (file.IsInvalid)
					throw new IOException(path, Marshal.GetHRForLastWin32Error());
			}
			catch (Exception) {
				file = CreateFile(
									path,
									EFileAccess.GenericWrite,
									EFileShareMode.Write,
									IntPtr.Zero,
									ECreationDisposition.New,
									EFileAttributes.BackupSemantics,
									IntPtr.Zero);
			}

			// The FileStream takes ownership of the handle, and disposing the stream closes it.
			// This constructor throws when given an invalid handle.
			return new FileStream(file, FileAccess.Write);
		}

		/// <summary>
		/// Opens an existing file for reading only. While the handle is open, other opens asking
		/// for write access fail.
		/// </summary>
		public static SafeFileHandle CreateFileHandle( string path ) {
			return CreateFile(
									path,
									EFileAccess.GenericRead,
									EFileShareMode.Read,
									IntPtr.Zero,
									ECreationDisposition.OpenExisting,
									EFileAttributes.BackupSemantics,
									IntPtr.Zero);
		}
	}
}
