using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZenbeVel.SPGen
{
	/// <summary>
	/// Wizard form: a header with the step's title, description and logo, the panel that shows the
	/// current step, and the Cancel, Back and Next buttons. Steps are added by name in LoadSteps
	/// and followed through their NextStep and PreviousStep names.
	/// </summary>
	public class BaseWizard : Form
	{
		/// <summary>
		/// The way the wizard moved to the step being shown.
		/// </summary>
		public enum StepDirection
		{
			Next,
			Back
		}

		protected Panel wizardTop;
		protected Button cancel;
		protected Button back;
		protected Button next;
		protected Panel panelStep;
		private Panel buttonPanel;
		private Label title;
		private Label subtitle;
		private PictureBox logo;
		private Hashtable steps = new Hashtable();
		private BaseStep currentStep;
		private string firstStepName;

		/// <summary>
		/// Raised when the form loads; the handler adds the steps.
		/// </summary>
		public event EventHandler LoadSteps;

		public BaseWizard()
		{
			this.wizardTop = new Panel();
			this.title = new Label();
			this.subtitle = new Label();
			this.logo = new PictureBox();
			this.panelStep = new Panel();
			this.buttonPanel = new Panel();
			this.cancel = new Button();
			this.back = new Button();
			this.next = new Button();

			this.title.Font = new Font("Tahoma", 9F, FontStyle.Bold);
			this.title.Location = new Point(16, 8);
			this.title.Size = new Size(400, 18);
			this.subtitle.Location = new Point(32, 28);
			this.subtitle.Size = new Size(400, 32);
			this.logo.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.logo.Location = new Point(480, 4);
			this.logo.Size = new Size(56, 56);
			this.logo.SizeMode = PictureBoxSizeMode.StretchImage;
			this.wizardTop.BackColor = SystemColors.Window;
			this.wizardTop.Dock = DockStyle.Top;
			this.wizardTop.Size = new Size(544, 64);
			this.wizardTop.Controls.AddRange(new Control[] { this.title, this.subtitle, this.logo });

			this.cancel.Text = "Cancel";
			this.cancel.Location = new Point(10, 8);
			this.cancel.Click += new EventHandler(this.cancel_Click);
			this.back.Text = "< Back";
			this.back.Location = new Point(298, 8);
			this.back.Click += new EventHandler(this.back_Click);
			this.next.Text = "Next >";
			this.next.Location = new Point(394, 8);
			this.next.Click += new EventHandler(this.next_Click);
			this.buttonPanel.Dock = DockStyle.Bottom;
			this.buttonPanel.Height = 40;
			this.buttonPanel.Controls.AddRange(new Control[] { this.cancel, this.back, this.next });

			this.panelStep.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.Controls.AddRange(new Control[] { this.panelStep, this.buttonPanel, this.wizardTop });
		}

		/// <summary>
		/// The name of the step shown when the wizard opens.
		/// </summary>
		public string FirstStepName
		{
			get { return firstStepName; }
			set { firstStepName = value; }
		}

		public void AddStep(string name, BaseStep step)
		{
			step.Wizard = this;
			step.Visible = false;
			step.Dock = DockStyle.Fill;
			steps[name] = step;
			this.panelStep.Controls.Add(step);
		}

		/// <summary>
		/// The step added under the name, or null.
		/// </summary>
		public BaseStep GetStep(string name)
		{
			return name == null ? null : steps[name] as BaseStep;
		}

		/// <summary>
		/// Shows the current step's NextStep.
		/// </summary>
		public void MoveNext()
		{
			ShowStep(currentStep.NextStep, StepDirection.Next);
		}

		/// <summary>
		/// Shows the current step's PreviousStep.
		/// </summary>
		public void MoveBack()
		{
			ShowStep(currentStep.PreviousStep, StepDirection.Back);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (LoadSteps != null)
			{
				LoadSteps(this, EventArgs.Empty);
			}
			ShowStep(FirstStepName, StepDirection.Next);
		}

		private void ShowStep(string name, StepDirection direction)
		{
			BaseStep step = GetStep(name);
			if (step == null)
			{
				return;
			}
			if (currentStep != null)
			{
				currentStep.Visible = false;
			}
			currentStep = step;
			this.title.Text = step.StepTitle;
			this.subtitle.Text = step.StepDescription;
			this.logo.Image = step.Logo;
			step.Visible = true;
			UpdateButtons();
			step.RaiseShowStep(new ShowStepEventArgs(direction));
			UpdateButtons();
		}

		private void UpdateButtons()
		{
			this.back.Enabled = GetStep(currentStep.PreviousStep) != null;
			this.next.Enabled = GetStep(currentStep.NextStep) != null;
		}

		private void next_Click(object sender, EventArgs e)
		{
			currentStep.PerformNext();
		}

		private void back_Click(object sender, EventArgs e)
		{
			currentStep.PerformBack();
		}

		private void cancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}
	}

	/// <summary>
	/// One page of the wizard.
	/// </summary>
	public class BaseStep : UserControl
	{
		private BaseWizard wizard;
		private string nextStep;
		private string previousStep;
		private string stepTitle;
		private string stepDescription;
		private Image logo;
		protected Label Description;

		/// <summary>
		/// Raised each time the wizard shows the step.
		/// </summary>
		public event ShowStepEventHandler ShowStep;

		/// <summary>
		/// Raised by Next before the wizard moves on; a handler may cancel the move.
		/// </summary>
		public event CancelEventHandler ValidateStep;

		public BaseStep()
		{
			this.Description = new Label();
			this.Description.Location = new Point(8, 8);
			this.Description.Visible = false;
			this.Controls.Add(this.Description);
		}

		public BaseWizard Wizard
		{
			get { return wizard; }
			set { wizard = value; }
		}

		public string NextStep
		{
			get { return nextStep; }
			set { nextStep = value; }
		}

		public string PreviousStep
		{
			get { return previousStep; }
			set { previousStep = value; }
		}

		public string StepTitle
		{
			get { return stepTitle; }
			set { stepTitle = value; }
		}

		public string StepDescription
		{
			get { return stepDescription; }
			set { stepDescription = value; }
		}

		public Image Logo
		{
			get { return logo; }
			set { logo = value; }
		}

		internal void PerformNext()
		{
			OnNext();
		}

		internal void PerformBack()
		{
			OnBack();
		}

		internal void RaiseShowStep(ShowStepEventArgs e)
		{
			if (ShowStep != null)
			{
				ShowStep(this, e);
			}
		}

		/// <summary>
		/// Next: moves on unless a ValidateStep handler cancels.
		/// </summary>
		protected virtual void OnNext()
		{
			CancelEventArgs e = new CancelEventArgs();
			if (ValidateStep != null)
			{
				ValidateStep(this, e);
			}
			if (!e.Cancel)
			{
				Wizard.MoveNext();
			}
		}

		protected virtual void OnBack()
		{
			Wizard.MoveBack();
		}
	}

	/// <summary>
	/// A step with a side bar image at its left.
	/// </summary>
	public class BaseExteriorStep : BaseStep
	{
		private PictureBox sideBar;

		public BaseExteriorStep()
		{
			this.sideBar = new PictureBox();
			this.sideBar.Dock = DockStyle.Left;
			this.sideBar.Width = 164;
			this.sideBar.SizeMode = PictureBoxSizeMode.StretchImage;
			this.Controls.Add(this.sideBar);
		}

		public Image SideBarImage
		{
			get { return sideBar.Image; }
			set { sideBar.Image = value; }
		}
	}
}
