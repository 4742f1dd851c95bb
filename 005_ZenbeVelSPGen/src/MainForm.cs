using System.Windows.Forms;

//Namespace: fully quallified name is --> nameSpaceName[.nested[.next[etc]]]
namespace ZenbeVel.SPGen
{
	/// <summary>
	/// Abstract factory for step items and server connections, letting callers avoid naming
	/// concrete types.
	/// </summary>
	internal abstract class AbstractFactory
	{
		public AbstractFactory ()
		{}

		public abstract StepItem CreateStepItem ();
		public abstract DatabaseConnection CreateConnection ();
	}

	internal class DefaultFactory : AbstractFactory
	{		
		public DefaultFactory () : base()
		{}

		public override StepItem CreateStepItem()
		{		
			return new DefaultStepItem();
		}

		public override DatabaseConnection CreateConnection()
		{		
			return new DefaultServerConnection();
		}
	}
}
