using System.ComponentModel;
using System.Security.Cryptography;

namespace ZenbeVel.SPGen
{
	/// <summary>
	/// Class to start the License Provider 
	/// </summary>
	public class DratanorLicense : License
	{
		private string key;
		private string owner;
		private string company;
		private bool evaluation = false;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="key"></param>
		/// <param name="owner"></param>
		/// <param name="company"></param>
		public DratanorLicense(string key, string owner, string company)
		{
			this.owner = owner;
			this.key = key;
			this.company = company;
			// Only an exact, case-sensitive owner of "Evaluation" marks a demo license. Any other
			// owner, null included, is treated as a full license.
			if (owner == "Evaluation")
			{
				evaluation = true;
			}
		}

		/// <summary>
		/// Abstract Method
		/// </summary>
		public override void Dispose()
		{
			
		}

		/// <summary>
		/// Abstract Property
		/// </summary>
		public override string LicenseKey
		{
			get { return this.key; }
		}

		/// <summary>
		/// Gets the Company
		/// </summary>
		public string Company
		{
			get{return this.company;}
		}

		/// <summary>
		/// Gets the Owner
		/// </summary>
		public string Owner
		{
			get {return this.owner;}
		}
			
		/// <summary>
		/// Returns whether its an evaluation version
		/// </summary>
		public bool IsDemo
		{
			get {return this.evaluation;}
		}
	}
}
