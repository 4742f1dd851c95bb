using System;
using System.ComponentModel;
using System.Security.Cryptography;
using System.IO;

namespace ZenbeVel.SPGen
{
	/// <summary>
	/// License provider that implements the SPGen license scheme
	/// </summary>
	public class DratanorLicenseProvider: LicenseProvider
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public DratanorLicenseProvider() : base(){}

		private bool VerifyLicense(string path)
		{
			return LicenseVerifier.VerifyLicenseFolder(path);
		}

		/// <summary>
		/// Reads the first line of the user info file
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		private string ReadUserInfo(string path)
		{
			// The path is the application base directory, which ends with a separator, so the file
			// name is appended directly.
			string userInfoPath = path + "UserInfo.txt";
			try
			{
				System.IO.StreamReader reader = System.IO.File.OpenText(userInfoPath);

				string userInfo = reader.ReadLine();

				reader.Close();

				return userInfo;
			}
			catch(FileNotFoundException e)
			{
				throw new Exception("UserInfo.txt File Not Found", e);
			}
		}

		/// <summary>
		///  Returns the license read from the user info file when it is verified
		/// </summary>
		/// <param name="context"></param>
		/// <param name="type"></param>
		/// <param name="instance"></param>
		/// <param name="allowExceptions"></param>
		/// <returns>License</returns>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			DratanorLicense license = null;
			string owner;
			string company;
			string key = "";
			string path;
			path = AppDomain.CurrentDomain.BaseDirectory;
			
			if (context!=null)
			{
				// A license is returned only at runtime after the signature check passes. A null
				// context, design-time use, or a failed check all return null.
				if( context.UsageMode==LicenseUsageMode.Runtime)
				{
				if (VerifyLicense(path))
				{
				string licenseKey = ReadUserInfo(path);
				string[] keys;

				// Only the first line is read, so all three fields must be on it, separated by
				// ';'. Each field loses a fixed-length prefix of 5, 8 and 3 characters. Fewer than
				// three fields throws IndexOutOfRangeException, and a field shorter than its
				// prefix throws ArgumentOutOfRangeException.
				keys = licenseKey.Split(new char[]{';'});
				owner = keys[0].Substring(5);
				company = keys[1].Substring(8);
				key = keys[2].Substring(3);

				return new DratanorLicense(key, owner, company);

				}
				}
			}
			return license;
		} 

		
		
	}
}
