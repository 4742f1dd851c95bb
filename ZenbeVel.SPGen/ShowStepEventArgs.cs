using System;

namespace ZenbeVel.SPGen
{
	/// <summary>
	/// Tells a step which way the wizard moved when the step is shown.
	/// </summary>
	public class ShowStepEventArgs : EventArgs
	{
		private BaseWizard.StepDirection direction;

		public ShowStepEventArgs( BaseWizard.StepDirection direction )
		{
			this.direction = direction;
		}

		public BaseWizard.StepDirection Direction
		{
			get { return direction; }
		}
	}
}
