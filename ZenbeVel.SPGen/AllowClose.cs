using System;

namespace ZenbeVel.SPGen
{
	/// <summary>
	/// Tells whether the wizard may be closed.
	/// </summary>
	public enum AllowClose : int
	{
		Ask = 0,
		/// <summary>
		/// Kept for existing callers; it now means the same as Ask.
		/// </summary>
		[Obsolete("Use AllowClose.Ask instead")]
		AskIfNotFinish = 1,
		AlwaysAllow = 2,
	}
}
