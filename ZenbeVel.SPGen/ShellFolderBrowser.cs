namespace ZenbeVel.SPGen
{
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Runtime.InteropServices;
  using System.Security;
  using System.Security.Permissions;
  using System.Text;
  using System.Windows.Forms;

  /// <summary>
  /// Component that shows the shell folder browse dialog.
  /// </summary>
  [ToolboxBitmap(typeof (ZenbeVel.SPGen.ShellFolderBrowser))]
  public sealed class ShellFolderBrowser : System.ComponentModel.Component
  {
	#region Static Constants and Variables

	/// <summary>
	/// These values are cast to int and passed straight to SHGetSpecialFolderLocation as the folder
	/// number, so they must not be renumbered.
	/// </summary>
	public enum FolderID
	{
	  Desktop = 0,
	  Printers = 4,
	  MyDocuments = 5,
	  Favorites = 6,
	  Recent = 8,
	  SendTo = 9,
	  StartMenu = 11,
	  MyComputer = 17,
	  NetworkNeighborhood = 18,
	  Templates = 21,
	  MyPictures = 39,
	  NetAndDialUpConnections = 49,
	};

	/// <summary>
	/// 260 is the Windows MAX_PATH limit. It sizes the display-name buffer and the path
	/// StringBuilder.
	/// </summary>
	private static readonly int buflen = 260;

	// Browse dialog flags
	private const int BIF_RETURNONLYFSDIRS = 0x0001;
	private const int BIF_DONTGOBELOWDOMAIN = 0x0002;
	private const int BIF_RETURNFSANCESTORS = 0x0008;
	private const int BIF_EDITBOX = 0x0010;
	private const int BIF_VALIDATE = 0x0020;
	private const int BIF_NEWDIALOGSTYLE = 0x0040;
	private const int BIF_BROWSEFORCOMPUTER = 0x1000;
	private const int BIF_BROWSEFORPRINTER = 0x2000;
	private const int BIF_BROWSEINCLUDEFILES = 0x4000;

	#endregion // Static Constants and Variables

	#region Instance Constants and Variables

	// This variable id used to hold the license object for this component.
	private System.ComponentModel.License _license = null;

	// Returned info
	private string _directoryPath = string.Empty;

	// Options
	private FolderID _startLocation = FolderID.Desktop;
	/// <summary>
	/// These defaults match the DefaultValue attributes below: OnlyFilesystem is true and
	/// ShowNetworkFolders is false.
	/// </summary>
	private int _flags = BIF_RETURNONLYFSDIRS | BIF_DONTGOBELOWDOMAIN;
	/// <summary>
	/// This is kept apart from _flags so SetFlag can never clear it. It is OR'd in only when the
	/// dialog is shown.
	/// </summary>
	private int _flagsEx = BIF_NEWDIALOGSTYLE;
	private string _description = "Please select a folder below:";

	#endregion // Instance Constants and Variables

	#region Constructors and Destructors

	public ShellFolderBrowser()
	{
	}

	/// <summary> 
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
	  base.Dispose(disposing);
	}

	#endregion // Constructors and Destructors

	#region Instance Property Declarations

	[System.ComponentModel.DefaultValue(true),
	System.ComponentModel.Category("Navigation"),
	System.ComponentModel.Description("Only return file system directories. If the user selects folders that are not part of the file system, the OK button is grayed.")]
	public bool OnlyFilesystem
	{
	  get { return !((this._flags & BIF_RETURNONLYFSDIRS) == 0); }
	  set {SetFlag(BIF_RETURNONLYFSDIRS, value);}
	}

		
	[System.ComponentModel.DefaultValue(false),
	System.ComponentModel.Category("Navigation"),
	System.ComponentModel.Description("Include network folders below the domain level in the dialog box's tree view control.")]
	public bool ShowNetworkFolders
	{
	  // This property is inverted: true clears BIF_DONTGOBELOWDOMAIN, and false sets it.
	  get { return (this._flags & BIF_DONTGOBELOWDOMAIN) == 0; }
	  set {SetFlag(BIF_DONTGOBELOWDOMAIN, !value);}
	}


	[System.ComponentModel.DefaultValue(false),
	System.ComponentModel.Category("Navigation"),
	System.ComponentModel.Description("Only return file system ancestors. An ancestor is a subfolder that is beneath the root folder in the namespace hierarchy. If the user selects an ancestor of the root folder that is not part of the file system, the OK button is grayed.")]
	public bool OnlySubfolders
	{
	  get { return !((this._flags & BIF_RETURNFSANCESTORS) == 0); }
	  set {SetFlag(BIF_RETURNFSANCESTORS, value);}
	}


	[System.ComponentModel.DefaultValue(false),
	System.ComponentModel.Description("Include an edit control in the browse dialog box that allows the user to type the name of an item.")]
	public bool ShowTextBox
	{
	  get { return !((this._flags & BIF_EDITBOX) == 0); }
	  set {SetFlag(BIF_EDITBOX, value);}
	}


	[System.ComponentModel.DefaultValue(false),
	System.ComponentModel.Description("If the user types an invalid name into the edit box, the browse dialog box will call the application's BrowseCallbackProc with the BFFM_VALIDATEFAILED message. This flag is ignored if ShowTextBox is false.")]
	public bool ValidateUserInput
	{
	  get { return !((this._flags & BIF_VALIDATE) == 0); }
	  set {SetFlag(BIF_VALIDATE, value);}
	}


	[System.ComponentModel.DefaultValue(false),
	System.ComponentModel.Category("Selection Target"),
	System.ComponentModel.Description("Only return computers. If the user selects anything other than a computer, the OK button is grayed.")]
	public bool SelectComputer
	{
	  get { return !((this._flags & BIF_BROWSEFORCOMPUTER) == 0); }
	  set {SetFlag(BIF_BROWSEFORCOMPUTER, value);}
	}


	[System.ComponentModel.DefaultValue(false),
	System.ComponentModel.Category("Selection Target"),
	System.ComponentModel.Description("Only return printers. If the user selects anything other than a printer, the OK button is grayed.")]
	public bool SelectPrinter
	{
	  get { return !((this._flags & BIF_BROWSEFORPRINTER) == 0); }
	  set {SetFlag(BIF_BROWSEFORPRINTER, value);}
	}


	[System.ComponentModel.DefaultValue(false),
	System.ComponentModel.Category("Selection Target"),
	System.ComponentModel.Description("The browse dialog box will display files as well as folders.")]
	public bool SelectFiles
	{
	  get { return !((this._flags & BIF_BROWSEINCLUDEFILES) == 0); }
	  set {SetFlag(BIF_BROWSEINCLUDEFILES, value);}
	}


	[System.ComponentModel.Description("Contains the directory path of the folder the user picked.")]
	public string DirectoryPath
	{
	  get
	  {
		// Reading a picked path demands PathDiscovery for it, so a caller without that permission
		// gets a SecurityException instead of the path. Before any pick the path is empty.
		if (this._directoryPath.Length > 0)
			new FileIOPermission(FileIOPermissionAccess.PathDiscovery, this._directoryPath).Demand();
		return this._directoryPath;
	  }
	}


	[System.ComponentModel.DefaultValue(typeof (FolderID), "0"),
	System.ComponentModel.Category("Navigation"),
	System.ComponentModel.Description("Location of the root folder from which to start browsing. Only the specified folder and any subfolders beneath it in the namespace hierarchy will appear in the dialog box.")]
	public FolderID StartLocation
	{
	  get { return this._startLocation; }
	  set
	  {
		new UIPermission(UIPermissionWindow.AllWindows).Demand(); // Link Demand.
		this._startLocation = value;
	  }
	}


	[System.ComponentModel.DefaultValue("Please select a folder below:"),
	System.ComponentModel.Description("Description to be displayed above the folders tree view. It can provide instructions for selecting a folder.")]
	public string Description
	{
	  get { return this._description; }
	  set
	  {
		new UIPermission(UIPermissionWindow.AllWindows).Demand(); // Link Demand.
		// Null is stored as an empty string, so the title always marshals a string.
		this._description = (value == null) ? string.Empty : value;
	  }
	}

	#endregion // Instance Property Declarations

	#region Instance Methods


	/// <summary>
	/// Gets the OLE interface to the task memory allocator.
	/// </summary>
	/// <returns>Shell OLE interface.</returns>
	private static Win32API.IMalloc GetSHMalloc()
	{
	  Win32API.IMalloc malloc;
	  Win32API.Shell32.SHGetMalloc(out malloc);
	  return malloc;
	}


	/// <summary>
	/// Sets the specified flag.
	/// </summary>
	private void SetFlag(int type, bool val)
	{
	  // Only _flags is changed here; bits in _flagsEx are untouched.
	  if (val)
	  {
		// Value is to be set to true.
		this._flags |= type;
		return;
	  }

	  // Value is to be set to false.
	  this._flags &= ~type;
	}


	public System.Windows.Forms.DialogResult ShowDialog()
	{
	  return ShowDialog(null);
	}


	/// <summary>
	/// Shows the folder browse dialog.
	/// </summary>
	/// <param name="owner"></param>
	/// <returns></returns>
	public System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.IWin32Window owner)
	{
	  IntPtr rootLocation = IntPtr.Zero;
	  IntPtr ownerHandle;

	  if (owner != null)
	  {
		// Show with parent window that the caller provided.
		ownerHandle = owner.Handle;
	  }
	  else
	  {
		// No parent window specified, so use active window. This ensures
		// that our dialog is attached to another window (ie. it will not
		// show up in a separate window in the task bar).
		ownerHandle = Win32API.GetActiveWindow();
	  }

	  // Get the start location
	  Win32API.Shell32.SHGetSpecialFolderLocation(ownerHandle, (int) this._startLocation, out rootLocation);
	  // This return comes before the try block, so the finally block does not run and nothing is
	  // freed.
	  if (rootLocation == IntPtr.Zero)
	  {
		// There is no folder to browse. This should never happen unless the 
		// user has no Desktop.
		return DialogResult.Cancel;
	  }

	  // Make sure we have visual styles.
	  int flags = this._flags | this._flagsEx;
	  // _flagsEx always carries BIF_NEWDIALOGSTYLE, so OLE is always initialized here. The calling
	  // thread must be STA for this to succeed.
	  if ((flags & BIF_NEWDIALOGSTYLE) != 0)
	  {
		// We need to initialize OLE before showing the new standard dialog.
		Application.OleRequired();
	  }

	  IntPtr selectedPidl = IntPtr.Zero;
	  try
	  {
		// Allocate native heap memory for the buffer.
		Win32API.Shell32.BROWSEINFO browse = new Win32API.Shell32.BROWSEINFO();
		// The display name written into this buffer is never read; the path comes from
		// SHGetPathFromIDList instead.
		IntPtr pszPath = Marshal.AllocHGlobal(ShellFolderBrowser.buflen);

		// Set the folders at the root level.
		browse.pidlRoot = rootLocation;
		browse.hwndOwner = ownerHandle;
		browse.pszDisplayName = pszPath;
		browse.lpszTitle = this._description;
		browse.ulFlags = flags;

		// Allow COM to show the shell folder browse dialog.
		selectedPidl = Win32API.Shell32.SHBrowseForFolder(ref browse);
		Marshal.FreeHGlobal(pszPath);
		// On cancel, DirectoryPath keeps the value from the previous successful selection.
		if (selectedPidl == IntPtr.Zero)
		{
		  // User has cancelled.
		  return DialogResult.Cancel;
		}

		StringBuilder path = new StringBuilder(ShellFolderBrowser.buflen);
		// This returns 0 when the selection has no file system path, as with virtual folders such
		// as Printers. DirectoryPath is then left unchanged.
		if (Win32API.Shell32.SHGetPathFromIDList(selectedPidl, path) == 0)
		{
		  // User has not chosen a valid folder path.
		  return DialogResult.Cancel;
		}

		// Assign user-selected path.
		this._directoryPath = path.ToString();
	  }
	  finally
	  {
		// Always free the root.
		Win32API.IMalloc malloc = GetSHMalloc();
		// Both PIDLs are allocated by the shell and must be freed through its IMalloc. This runs
		// on every return from inside the try block, the cancel paths included.
		malloc.Free(rootLocation);
		if (selectedPidl != IntPtr.Zero)
		{
		  // This can be 0 if the user has cancelled.
		  malloc.Free(selectedPidl);
		}
	  }

	  // User has selected a folder.
	  return DialogResult.OK;
	}

	#endregion // Instance Methods
  }
}
