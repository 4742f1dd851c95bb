using System.ComponentModel;

namespace ZenbeVel.SPGen
{
	public class DratanorLicense : License
	{
		string owner;
		string key;
		string company;
		bool isDemo;

		public DratanorLicense(string key, string owner, string company)
		{
			this.owner = owner;
			this.key = key; 
			this.company = company;
			// Only the exact, case-sensitive owner "Evaluation" marks a demo license.
			if (owner == "Evaluation")
			{
				isDemo=true;
			}
			else
			{
				isDemo=false;
			}
		}

		public override void Dispose(){}

		public override string LicenseKey
		{
			get	{ return key; }
		}
		
		public string Company
		{
			get { return company; }
		}

		public string Owner
		{
			get { return owner; }
		}

		public bool IsDemo
		{
			get { return isDemo; }
		}
	}
}
