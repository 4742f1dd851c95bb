using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;

namespace ZenbeVel.SPGen
{
	/// <summary>
	/// Application window API.
	/// </summary>
	internal static class Win32API
	{
		/// <summary>
		/// Retrieves the window handle to the active window attached to the calling thread's message queue.
		/// </summary>
		/// <returns>The return value is the handle to the active window attached to the calling thread's message queue.</returns>
		[DllImport("user32.dll", ExactSpelling=true), ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success), SuppressUnmanagedCodeSecurity]
		internal static extern IntPtr GetActiveWindow();	


		/// <summary>
		/// COM IMalloc interface.
		/// </summary>
		[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("00000002-0000-0000-C000-000000000046")]
		public interface IMalloc
		{
			/// <summary>
			/// Allocates a block of memory.
			/// </summary>
			/// <param name="cb">The size, in bytes, of the allocation.</param>
			/// <returns>A pointer to the allocated memory block. This pointer value is 
			/// <see cref="IntPtr.Zero"/> if the operation failed.</returns>
			[PreserveSig]
			IntPtr Alloc(int cb); 
	
			/// <summary>
			/// Changes the size of a previously allocated memory block.
			/// </summary>
			/// <param name="pv">A pointer to the memory block that is to be reallocated. </param>
			/// <param name="cb">
			/// The size, in bytes, of the memory block requested. 
			/// This method adjusts the size of the memory block as necessary. 
			/// The memory chunk's current contents are unchanged up to the lesser of the new and old sizes.
			/// </param>
			/// <returns>A pointer to the reallocated memory block.</returns>
			/// <remarks>To reallocate memory, use a non-null value for pv. To allocate 
			/// memory, set pv to <see cref="IntPtr.Zero"/>. If you set pv to a non-null value and set cb to 
			/// zero, this method frees the memory pointed to by pv but does not allocate a 
			/// new, zero-length block.</remarks>
			[PreserveSig]
			IntPtr Realloc(IntPtr pv, int cb);
	
			/// <summary>
			/// Frees a block of memory.
			/// </summary>
			/// <param name="pv">A pointer to the memory block to be freed. The memory 
			/// block must have been allocated by a previous call to the <see cref="Alloc"/> or 
			/// <see cref="Realloc"/> method. If this pointer is null, this method does nothing.</param>
			[SuppressUnmanagedCodeSecurity, ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success), PreserveSig]
			void Free(IntPtr pv);
		}

		/// <summary>
		/// Provides access to Shell files, directories, or special shell objects.
		/// </summary>
		public static class Shell32
		{
			/// <summary>
			/// Retrieves the shell's IMalloc interface.
			/// </summary>
			/// <param name="ppMalloc">The shell's IMalloc interface.</param>
			/// <returns>If the function succeeds, it returns S_OK, indicating that the allocator was successfully retrieved. If the function fails, it returns an HRESULT error code.</returns>
			[DllImport("Shell32.dll", CharSet=CharSet.Auto), ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success), SuppressUnmanagedCodeSecurity, PreserveSig]
			public static extern int SHGetMalloc(out Win32API.IMalloc ppMalloc);
			
			/// <summary>
			/// Retrieves the path of a folder as an PIDL.
			/// </summary>
			/// <param name="hwnd">The hwnd.</param>
			/// <param name="nFolder">The friendly tagname of the requested folder, which may be a virtual folder.</param>
			/// <param name="pidl">The ppidl.</param>
			/// <returns>If the function succeeds, it returns NOERROR. If the function fails, it returns an OLE-defined error result.</returns>
			/// <remarks>SHGetSpecialFolderLocation reads the registry to get the physical, or path, name for the requested folder.
			/// SHGetSpecialFolderLocation allocates a pointer to the item identifier list (PIDL) structure for the folder. 
			/// If the folder is not persisted, ppidl is returned unchanged and SHGetSpecialFolderLocation returns NOERROR. 
			/// The caller is responsible for freeing the returned PIDL structure using the shell's IMalloc interface.</remarks>
			/// <seealso href="http://msdn.microsoft.com/en-us/library/bb762203.aspx">MSDN Reference</seealso>
			[DllImport("shell32.dll", CharSet=CharSet.Auto), ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success), PreserveSig, SuppressUnmanagedCodeSecurity]
			public static extern int SHGetSpecialFolderLocation(IntPtr hwnd, int nFolder, out IntPtr pidl);
			
			/// <summary>
			/// Displays a dialog box that enables the user to select a Shell folder. 
			/// </summary>
			/// <param name="lpbi">Pointer to a BROWSEINFO structure that contains parameters for the dialog box.</param>
			/// <returns>A PIDL identifying the folder selected by the user. NULL if the user chooses the Cancel button, or if an error occurs.</returns>
			/// <remarks>
			/// A folder's friendly name or a pointer to an item identifier list can be used to identify the folder.
			/// Most applications only need to retrieve the browser's selection and pass it to an Shell function to manipulate the file system name space.
			/// To convert the ITEMIDLIST structure to a path name, use SHGetPathFromIDList.
			/// </remarks>
			[DllImport("shell32.dll", CharSet=CharSet.Auto), ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success), PreserveSig, SuppressUnmanagedCodeSecurity]
			public static extern IntPtr SHBrowseForFolder([In]ref BROWSEINFO lpbi);
			
			/// <summary>
			/// Converts an item identifier list to a file system path.
			/// </summary>
			/// <param name="pidl">Address of an item identifier list that specifies a file or directory location relative to the root of the namespace (the desktop). </param>
			/// <param name="pszPath">Address of a buffer to receive the file system path.</param>
			/// <returns>Returns TRUE if successful, or FALSE otherwise.</returns>
			[DllImport("shell32.dll", CharSet = CharSet.Auto), ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success), SuppressUnmanagedCodeSecurity]
			public static extern int SHGetPathFromIDList(IntPtr pidl, StringBuilder pszPath);
			
			/// <summary>
			/// Sequential layout passes the fields in declared order, so their order and types must
			/// match the native BROWSEINFO structure exactly. Pointers are IntPtr so the layout is
			/// right in both 32- and 64-bit processes. CharSet.Auto marshals lpszTitle in the same
			/// character set that the DllImport on SHBrowseForFolder selects, so the two must keep
			/// the same CharSet. pidlRoot limits the tree to that folder and what lies below it.
			/// pszDisplayName points to a caller-owned buffer that the shell writes into, so it
			/// must stay allocated until SHBrowseForFolder returns. A zero lpfn means no callback
			/// is installed, so the dialog sends no messages back to managed code. ulFlags takes
			/// the BIF_ values combined with bitwise OR.
			/// </summary>
			[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
			public struct BROWSEINFO 
			{
				/// <summary>
				/// Owner window handle.
				/// </summary>
				public IntPtr hwndOwner;
		
				/// <summary>
				/// Root folder - PIDL pointing to parent folder.
				/// </summary>
				public IntPtr pidlRoot;
		
				/// <summary>
				/// Buffer to hold the display name of the folder selected by the user.
				/// </summary>
				public IntPtr pszDisplayName;
		
				/// <summary>
				/// The title of the dialog box.
				/// </summary>
				[MarshalAs(UnmanagedType.LPTStr)]
				public String lpszTitle;
		
				/// <summary>
				/// A set of flags that specify the options for the dialog box.
				/// </summary>
				public int ulFlags;
		
				/// <summary>
				/// The callback function that the dialog box calls when an event occurs.
				/// </summary>
				public IntPtr lpfn;
		
				/// <summary>
				/// An application-defined value that the system passes to the callback function.
				/// </summary>
				public IntPtr lParam;
		
				/// <summary>
				/// The image to be displayed.
				/// </summary>
				public int iImage;
			}
		}
	}
}
