/*
 * Delegate type for the handlers a wizard step runs when it is shown.
 */
namespace ZenbeVel.SPGen
{
	public delegate void ShowStepEventHandler(object sender, ShowStepEventArgs e);
}
