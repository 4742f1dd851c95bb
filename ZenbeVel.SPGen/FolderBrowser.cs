using System;
using System.ComponentModel;
using System.Drawing;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;

namespace ZenbeVel.SPGen
{
	#region FolderBrowser Class
	/// <summary>
	/// Represents a common dialog box that allows the user to select a folder.
	/// </summary>
	[ToolboxBitmap(typeof(FolderBrowser))]
	public sealed class FolderBrowser : Component
	{
		// ----------  Member Variables ----------

		/// <summary>Represents size of the path buffer used by several unmanaged calls.</summary>
		private static readonly int PATH_BUFFER_SIZE = 260;
		/// <summary>Member variable for the initial <see cref="FolderID"/></summary>
		private FolderID    m_rootFolder;
		/// <summary>License in case this control is ever licensed</summary>
		private License		m_license;
		/// <summary>Browse option flags.</summary>
		private int         m_flags = 0x00000001 | 0x00000002; // BIF_RETURNONLYFSDIRS | BIF_DONTGOBELOWDOMAIN
		/// <summary>Member varaible for the flags used by the browse dialog.</summary>
		private int         m_browserFlags = 0x00000040; // BIF_NEWDIALOGSTYLE
		/// <summary>Member variable for <see cref="Description"/></summary>
		private string      m_descriptionText = "Please select a folder below:";
		/// <summary>Member variable for <see cref="DirectoryPath"/></summary>
		private string		m_directoryPath = string.Empty;

		// ----------  Constructors ---------
		/// <summary>
		/// Instantiates a new instance of the <see cref="FolderBrowser"/> class.
		/// </summary>
		public FolderBrowser() : base()
		{
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">If true is passed, clean up managed resources</param>
		protected override void Dispose(bool disposing)
		{
			// Nothing of this class's own is released here; disposal is left to Component.
			base.Dispose( disposing );
		}

		/// <summary>
		/// Sets or clears bit flags used to display various options.
		/// </summary>
		/// <param name="flag">A combination of the FolderBrowserFlags.</param>
		private void SetOption(int flag, bool value )
		{
			// Sets or clears only the given bits and leaves every other bit in m_flags as it was.
			if ( value )
				m_flags |= flag;
			else
				m_flags &= ~flag;
		}

		#region Properties
		/// <summary>
		/// Only return file system directories. If the user selects
		/// folders that are not part of the file system, the OK button is
		/// grayed.
		/// </summary>
		[Description("Only return file system directories. If the user selects folders that are not part of the file system, the OK button is grayed."),
		Category("Navigation"),
		DefaultValue(true)]
		public bool OnlyFilesystem
		{
			// Bit 0x1 is on in the default m_flags, so this reads true until it is turned off.
			get { return (m_flags & 0x00000001) != 0 ; }
			set { SetOption( 1 , value ); }
		}

		/// <summary>
		/// Include network folders below the domain level in the dialog
		/// box's tree view control.
		/// </summary>
		[Description("Include network folders below the domain level in the dialog box's tree view control."),
		DefaultValue( false ),
		Category("Navigation")]
		public bool ShowNetworkFolders
		{
			// The logic is inverted. The stored bit 0x2 hides folders below the domain, so this is
			// true only when that bit is clear. It is set by default, so the default is false.
			get { return (m_flags & 0x00000002) == 0 ; }
			// Stores the negation, so setting true clears bit 0x2.
			set { SetOption( 2 , ! value ); }
		}

		/// <summary>
		/// Only return file system ancestors. An ancestor is a subfolder
		/// that is beneath the root folder in the namespace hierarchy. If
		/// the user selects an ancestor of the root folder that is not part
		/// of the file system, the OK button is grayed.
		/// </summary>
		[Description("Only return file system ancestors. An ancestor is a subfolder that is beneath the root folder in the namespace hierarchy. If the user selects an ancestor of the root folder that is not part of the file system, the OK button is grayed."),
		DefaultValue( false ),
		Category("Navigation")]
		public bool OnlySubfolders
		{
			get { return (m_flags & 0x00000008) != 0 ; }
			set { SetOption( 8 , value ); }
		}

		/// <summary>
		/// Include an edit control in the browse dialog box that allows the
		/// user to type the name of an item.
		/// </summary>
		[Description("Include an edit control in the browse dialog box that allows the user to type the name of an item."),
		DefaultValue( false ) ]
		public bool	ShowTextBox
		{
			// Bit 0x10 also decides whether ValidateUserInput has any effect.
			get { return (m_flags & 0x00000010) != 0 ; }
			set { SetOption( 0x00000010 , value ); }
		}

		/// <summary>
		/// If the user types an invalid name into the edit box, the browse
		/// dialog box will call the application's BrowseCallbackProc with
		/// the BFFM_VALIDATEFAILED message. This flag is ignored if
		/// ShowTextBox is false.
		/// </summary>
		[Description("If the user types an invalid name into the edit box, the browse dialog box will call the application's BrowseCallbackProc with the BFFM_VALIDATEFAILED message. This flag is ignored if ShowTextBox is false."),
		DefaultValue( false ) ]
		public bool ValidateUserInput
		{
			get { return (m_flags & 0x00000020) != 0 ; }
			set { SetOption( 0x00000020 , value ); }
		}
	
		/// <summary>
		/// Only return computers. If the user selects anything other than a
		/// computer, the OK button is grayed.
		/// </summary>
		[Description("Only return computers. If the user selects anything other than a computer, the OK button is grayed."),
		DefaultValue( false ),
		Category("Selection Target")]
		public bool SelectComputer
		{
			get { return ( m_flags & 0x00001000 ) != 0 ; }
			// The extra leading zero does not change the value; it is the same 0x1000 bit that the
			// getter tests.
			set { SetOption( 0x000001000 , value ); }
		}

		/// <summary>
		/// Only return printers. If the user selects anything other than a
		/// printer, the OK button is grayed.
		/// </summary>
		[Description("Only return printers. If the user selects anything other than a printer, the OK button is grayed."),
		DefaultValue( false ),
		Category("Selection Target")]
		public bool SelectPrinter
		{
			get { return ( m_flags & 0x00002000 ) != 0 ; }
			set { SetOption( 0x00002000 , value ); }
		}

		/// <summary>
		/// The browse dialog box will display files as well as folders.
		/// </summary>
		[Description("The browse dialog box will display files as well as folders."),
		DefaultValue( false ),
		Category("Selection Target")]
		public bool SelectFiles
		{
			get { return ( m_flags & 0x00004000 ) != 0 ; }
			set { SetOption( 0x00004000 , value ); }
		}

		/// <summary>
		/// The actual directory path
		/// </summary>
		[ Description("Contains the directory path of the folder the user picked.")]
		public string DirectoryPath
		{
			get
			{
				// Every read of a picked path demands path discovery for it. A caller without it
				// gets a SecurityException instead of the path. Before any pick the path is empty.
				if( m_directoryPath.Length > 0 )
					new FileIOPermission( FileIOPermissionAccess.PathDiscovery , m_directoryPath ).Demand();
				return m_directoryPath;
			}
		}

		/// <summary>
		/// The root folder where the browsing starts from.
		/// </summary>
		[
			Description("Location of the root folder from which to start browsing. Only the specified folder and any subfolders beneath it in the namespace hierarchy will appear in the dialog box."),
			Category("Navigation"),
			DefaultValue( FolderID.Desktop )
		]
		public FolderID StartLocation
		{
			get { return m_rootFolder; }
			set
			{
				// Changing the root needs unrestricted window permission; reading it does not.
				new UIPermission( UIPermissionWindow.AllWindows ).Demand();
				m_rootFolder = value;
			}
		}

		/// <summary>
		/// Gets or Sets the description text to show.
		/// </summary>
		[
			Description("Description to be displayed above the folders tree view. It can provide instructions for selecting a folder."),
			DefaultValue( "Please select a folder below:" )
		]
		public string Description
		{
			set
			{
				new UIPermission( UIPermissionWindow.AllWindows ).Demand();
				// Null is stored as an empty string, so the title passed to the dialog is never
				// null.
				m_descriptionText = value == null ? string.Empty : value;
			}
			get { return m_descriptionText; }
		}
		#endregion
		#region Methods
		/// <summary>
		/// Returns the shell's IMalloc interface. This can be used by calling code to 
		/// free the <see cref="System.IntPtr"/> structures returned by the <see cref="FolderBrowser"/> class.
		/// </summary>
		/// <returns>A <see cref="Win32API.IMalloc"/> representing the shell's IMalloc interface.</returns>
		private static Win32API.IMalloc GetSHMalloc()
		{
			Win32API.IMalloc malloc;
			// PIDLs from the shell must be freed through this allocator, not with
			// Marshal.FreeHGlobal.
			Win32API.Shell32.SHGetMalloc(out malloc);
			return malloc;
		}

		/// <summary>
		/// A wrapper function for FolderBrowser that mimics the
		/// styles of FileDialog.
		/// </summary>
		/// <returns>One of the <see cref="System.Windows.Forms.DialogResult"/> values.</returns>
		public DialogResult ShowDialog()
		{
			// A null owner makes the currently active window the owner.
			return ShowDialog( null );
		}

		/// <summary>
		/// Displays a dialog box from which the user can select a folder.
		/// </summary>
		/// <param name="owner">Any <see cref="System.Windows.Forms.IWin32Window"/> that represents the top-level window will own the dialog box.</param>
		/// <returns>One of the <see cref="System.Windows.Forms.DialogResult"/> values.</returns>
		public DialogResult ShowDialog(IWin32Window owner)
		{
			// To get the root folder, we need to convert the CSIDL into a PIDL
			IntPtr pidlRoot = IntPtr.Zero;
			// The same handle serves as the dialog owner and as the window for the folder lookup.
			IntPtr ownerWnd = owner == null ? Win32API.GetActiveWindow() : owner.Handle;
			// This turns the CSIDL value of StartLocation into a PIDL. If that fails, pidlRoot
			// stays zero and we return before anything is allocated, so the finally block never
			// sees a zero root.
			Win32API.Shell32.SHGetSpecialFolderLocation( ownerWnd , (int)m_rootFolder , out pidlRoot);
			if ( pidlRoot == IntPtr.Zero )
				return DialogResult.Cancel;

			// Setting the flags.
			int flags = m_flags | m_browserFlags;
			// The new dialog style needs OLE on the calling thread, so it is initialized before
			// the dialog is shown. m_browserFlags always carries this bit.
			if ( (flags & 0x00000040) != 0 ) // BIF_NEWDIALOGSTYLE
				Application.OleRequired ();

			// These var's need to be initialized for the finally block
			IntPtr pidlRet = IntPtr.Zero;
			// Declared outside the try block so that the finally block can reach the PIDLs.
			Win32API.Shell32.BROWSEINFO bi;
			IntPtr pidlPath;
			StringBuilder path;
			Win32API.IMalloc malloc;

			try
			{
				// Setting up the BROWSEINFO struct
				bi = new Win32API.Shell32.BROWSEINFO();
				// This is a 260-byte buffer that receives only the display name. Nothing reads it
				// afterwards, and it is freed as soon as the dialog closes.
				pidlPath = System.Runtime.InteropServices.Marshal.AllocHGlobal(PATH_BUFFER_SIZE);

				bi.pidlRoot = pidlRoot;
				bi.hwndOwner = ownerWnd;
				bi.pszDisplayName = pidlPath;
				bi.lpszTitle = m_descriptionText;
				bi.ulFlags = flags;

				// Showing the Dialog.
				pidlRet = Win32API.Shell32.SHBrowseForFolder(ref bi);
				
				// Freeing path structure string
				System.Runtime.InteropServices.Marshal.FreeHGlobal(pidlPath);

				// Canceled
				if (pidlRet == IntPtr.Zero)
				{
					return DialogResult.Cancel;
				}

				// Converting PIDL to a display string.
				path = new StringBuilder(PATH_BUFFER_SIZE);

				// This returns 0 when the selected item has no file system path, for example a
				// computer or printer. The result is then Cancel and DirectoryPath keeps its old
				// value.
				if (Win32API.Shell32.SHGetPathFromIDList(pidlRet, path) == 0)
				{
					return DialogResult.Cancel;
				}

				// Assigned only on success, so a cancelled dialog leaves the previous path in
				// place.
				m_directoryPath = path.ToString();
			}
			finally
			{
				// Freeing the unmanaged memory.
				malloc = GetSHMalloc();
				// This runs for every return inside the try block, including both Cancel paths, so
				// the root PIDL is always released.
				malloc.Free(pidlRoot);

				// pidlRet stays zero when the user cancels, and then there is nothing to free.
				if (pidlRet != IntPtr.Zero)
				{
					malloc.Free(pidlRet);
				}
			}

			// We have a selection
			return DialogResult.OK;
		}
		#endregion

		#region Enumerations
		
		/// <summary>
		/// Indicates the type of a folder, specified by using the CSIDL structure.
		/// </summary>
		public enum FolderID
		{
			/// <summary>
			/// The logical Desktop.
			/// </summary>
			Desktop				= 0x0000 ,	// <desktop>
			/// <summary>
			/// The virtual folder that contains installed printers.
			/// </summary>
			Printers			= 0x0004 ,	// <logical "Desktop">\::{2227A280-3AEA-1069-A2DE-08002B30309D}
			/// <summary>
			/// The file system directory that serves as a common repository for documents.
			/// </summary>
			MyDocuments			= 0x0005 ,	// My Documents desktop icon
			/// <summary>
			/// The file system directory that serves as a common repository for the user's favorite items.
			/// </summary>
			Favorites			= 0x0006 ,	// <user name>\Favorites
			/// <summary>
			/// The file system directory that contains shortcuts to the user's most recently used documents.
			/// </summary>
			Recent				= 0x0008 ,	// <user name>\Recent
			/// <summary>
			/// The file system directory that contains the Send To menu items.
			/// </summary>
			SendTo				= 0x0009 ,	// <user name>\SendTo
			/// <summary>
			/// The file system directory that contains start menu items.
			/// </summary>
			StartMenu			= 0x000b ,	// <user name>\Start Menu
			/// <summary>
			/// The virtual folder representing My Computer, containing everything on the local computer: storage devices, printers and Control Panel.  The folder may also contain mapped network drives.
			/// </summary>
			MyComputer			= 0x0011 ,	// My Computer desktop icon
			/// <summary>
			/// A virtual folder representing Network Neighborhood, the root of the network namespace hierarchy.
			/// </summary>
			NetworkNeighborhood = 0x0012 ,	// Network Neighborhood desktop icon
			/// <summary>
			/// The file system directory that contains templates.
			/// </summary>
			Templates			= 0x0015 ,	// <user name>\Templates
			/// <summary>
			/// The file system directory that serves as a common repository for image files.
			/// </summary>
			MyPictures			= 0x0027 ,	// <user name>\My Pictures
			/// <summary>
			/// <para>The virtual folder that represents network connections such as dialup and VPN connections.</para>
			/// <para>This CSIDL is supported by the redistributable Shfolder.dll for systems that do not have the Microsoft Internet Explorer 4.0 integrated Shell installed.</para>
			/// </summary>
			NetAndDialUpConnections = 0x0031  	// Network and Dial-up Connections	
		}

		#endregion

    }
	#endregion
}
