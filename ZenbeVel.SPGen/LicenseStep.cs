/*
 * Runs the wizard's first step. The constructor validates a license through LicenseManager with
 * the provider named in the attribute. When a key is present, it shows the company and, for owners
 * in a short list, an evaluation notice, and points NextStep at "Step2". IsRestricted stays true
 * unless the owner falls outside that list; IsAgreed mirrors the agreement check box, and the link
 * handlers start a browser process.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;

using System.Security.Cryptography;  

namespace ZenbeVel.SPGen
{
	[LicenseProvider(typeof(DratanorLicenseProvider))]
	internal partial class LicenseStep : BaseExteriorStep
	{
		private System.Windows.Forms.Label	label8;
		private System.Windows.Forms.CheckBox			checkBoxLicense;
		private System.ComponentModel.IContainer components = null;
		private DratanorLicense license;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBoxLicense;
		private System.Windows.Forms.LinkLabel linkUrl;
		private System.Windows.Forms.LinkLabel linkUserManual;
		private System.Windows.Forms.LinkLabel linkBuy;
		/// <summary>
		/// Starts true, so a failed validation or a license without a key leaves the step
		/// restricted.
		/// </summary>
		private bool isRestricted = true;

		public LicenseStep()
		{
			this.InitializeComponent();
			this.SideBarImage = new System.Drawing.Bitmap(typeof(LicenseStep),"customSideBarImage.jpg");
			ValidateLicense();   
		}


		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			// The license is disposed whatever the disposing flag is, and nulled so a second
			// Dispose does not dispose it again.
			if (license != null) 
			{
				license.Dispose();
				license = null;
			}
			base.Dispose(disposing);
		}


		private void ValidateLicense()
		{			
			String str1,strLic;
			String strExceedingUser = "";

			try
			{
				// LicenseManager.Validate throws when no valid license is granted, and then
				// license stays null; the catch below shows the error instead.
				license = (DratanorLicense)LicenseManager.Validate(typeof(LicenseStep), this);
				if (license.LicenseKey != null)
				{				
					str1 = license.Company + "\r\n";

					strLic = license.Owner.Trim();
					// The only place this step assigns a next step name, so without a key it keeps
					// none from here.
					NextStep = "Step2";

					// The single & still evaluates all four comparisons, with the same result as
					// &&; the comparisons are exact and case-sensitive after trimming, and any
					// other owner lifts the restriction.
					if (strLic != "Evaluation" & strLic != "IBuySpy" & strLic != "Dratanor.Portal" & strLic != "Dratanor.DataMapper")
					{
						 isRestricted = false;
					}
					else
					{
						 strExceedingUser = "Evaluation Version\r\nLimited to three database tables(views)\r\n";
					}
					System.Text.StringBuilder str3 = new System.Text.StringBuilder();
					
					str3.Append(str1);

					// The box shows the company line, plus the evaluation lines only for a
					// restricted owner.
					if (strExceedingUser!= string.Empty)
						{str3.Append(strExceedingUser);}

					textBoxLicense.Text = str3.ToString();
				}
			}
			catch (System.Exception)
			{
				System.Windows.Forms.MessageBox.Show(this, "License Key is not valid. Please contact ZenbeVel.example", "License Validate Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		  
		private void linkUrl_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Starts the browser by executable name and passes the address as its argument.
			Process.Start("IExplore"," http://www.zenbevel.example");
		}

		private void linkUserManual_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Process.Start("IExplore"," http://www.zenbevel.example/downloads/QuillonSPGenUserManual.pdf");
		}

		private void linkBuy_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Process.Start("IExplore"," https://secure.shareit.com/shareit/cart.html?PRODUCT[YOUR_PRODUCT_ID]=1&languageid=1&stylefrom=YOUR_PRODUCT_ID");
		}

		public bool IsAgreed
		{
			get{return checkBoxLicense.Checked;}
			set{checkBoxLicense.Checked=value;}
		}

		public bool IsRestricted
		{
			get{return isRestricted;}
		}

		
	}
}
