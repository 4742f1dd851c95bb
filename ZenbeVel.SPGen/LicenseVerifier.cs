using System;
using System.ComponentModel;
using System.Security.Cryptography;
using System.IO;

namespace ZenbeVel.SPGen
{
	/// <summary>
	/// Helper Class for License implementations
	/// </summary>
	internal class LicenseVerifier
	{
		// The signature file
		private const string LICENSE_FILE_NAME = "ZenbeVel.License";

		// The signed user info file
		private const string LICENSE_PROPERTY_NAME = "UserInfo.txt";

		// Demo license file
		private const string DEMO_FILE_NAME = "Demo.txt";
		
		/// <summary>
		/// Constructor
		/// </summary>
		public LicenseVerifier()
		{

		}

		/// <summary>
		///  Public key exponent and modulus stored in XML format
		///  When the public/private key is regenerated these keys need to be updated here
		/// </summary>
		private const string publicKeyXml =
			"<RSAKeyValue><Modulus>3bJL2wbaez/G9rdkWlDBjdTq28AYN8rw"
			+"5EN/Eiyx45bYOlUKnYuEFMvkK86GtjESordwWMH+"
			+"n0caWtiNZ7vOqGN2CEKvq5U9x83dl0Tg/QCRNrYtXbkEESILy4xUUj6M"
			+"DlinxjbtuqUyCLpUSKCZ3fpQNwl1ToKV6MO76gAKcn8=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";				
 
		/// <summary>
		/// Verify License
		/// </summary>
		/// <param name="licenseKeyXml"></param>
		/// <param name="signature"></param>
		/// <param name="encodedLicenseData"></param>
		/// <param name="path"></param>
		/// <returns></returns>
		private static bool VerifyLicense(string licenseKeyXml, byte[] signature, byte[] encodedLicenseData, string path)
		{
			bool result = false;

			//Get an instance of the RSACryptoServiceProvider class using the public key.
			System.Security.Cryptography.RSACryptoServiceProvider rCSP = new RSACryptoServiceProvider();

			rCSP.FromXmlString(licenseKeyXml);

			//Verify signature using SHA1 for hash.
			result = rCSP.VerifyData(encodedLicenseData, new SHA1CryptoServiceProvider(), signature);

			if (result)
			{
				ReadUserInfo(path);
			}
			

			return result;
		}

		/// <summary>
		/// Verify the validity of the UserInfo.txt key
		/// with the public key (XML) and the
		/// digital siganture
		/// </summary>
		/// <returns>Returns true if key is valid, false if it is not</returns>
		public static bool VerifyLicenseFolder(string path)
		{
			// First define the file paths
			string sourceLicensePath = path + "\\" + LICENSE_FILE_NAME;
			// UserInfo.txt holds the signed text and ZenbeVel.License holds the Base64 signature.
			// Only the first line of each is used.
			string destLicensePath = path + "\\" + LICENSE_PROPERTY_NAME;

			// The signed bytes are the first line of UserInfo.txt encoded as UTF-16
			// (Encoding.Unicode), without its line break. The signature must be made over exactly
			// these bytes, or verification fails.
			byte[] fileContents = GetBytes(destLicensePath, false);

			byte[] signedKeyBytes = GetBytes(sourceLicensePath, true);

			bool result = VerifyLicense(publicKeyXml, signedKeyBytes, fileContents, path);

				return (result);

		}

		/// <summary>
		/// Get the license key in text format, which will look like 
		/// "Owner:<name>;Company:<company>;<date>" where <date> is any arbitrary string
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public static string ReadUserInfo(string path)
		{
			// No separator is inserted here, unlike in VerifyLicenseFolder, so path must already
			// end with one.
			string destLicensePath = path + LicenseVerifier.LICENSE_PROPERTY_NAME;
			try
			{
				System.IO.StreamReader reader = System.IO.File.OpenText(destLicensePath);
				
				string licenseKey = reader.ReadToEnd();
				
				reader.Close();
				
				reader = null;

				return licenseKey;
			}
			catch(FileNotFoundException e)
			{
				throw new Exception("UserInfo.txt File Not Found", e);			
			}
		}
	
		/// <summary>
		/// GetBytes - gets the first line of the given file as bytes
		/// </summary>
		/// <param name="filepath"></param>
		/// <param name="isBase64"></param>
		/// <returns></returns>
		private static byte[] GetBytes(string filepath, bool isBase64)
		{
			string filecontents;
			// A missing file throws FileNotFoundException to the caller; it is not caught here.
			System.IO.StreamReader reader = new System.IO.StreamReader(filepath);
				
			// ReadLine returns null for an empty file, and both conversions below then throw
			// ArgumentNullException.
			filecontents = reader.ReadLine();

			reader.Close();
				
			reader = null;

			if (isBase64 == true)
			return System.Convert.FromBase64String(filecontents);
			else
			return System.Text.Encoding.Unicode.GetBytes(filecontents);
		}


	}
}
