namespace ZenbeVel.SPGen
{
	/// <summary>
	/// The layout of a wizard page.
	/// </summary>
	public enum PageLayout : int
	{
		InteriorPage = 0,
		ExteriorPage = 1,
		None = 2,
	}
}
