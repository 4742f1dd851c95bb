using System.Collections;

namespace ZenbeVel.SPGen
{
	/// <summary>
	/// A database entry of Configuration.xml (connection fields and procedure naming rules) and the
	/// tables chosen from it.
	/// </summary>
	public class Database
	{
		public string DatabaseName;
		public string DatabaseType;
		public string ServiceName;
		public string LoginName;
		public string Password;
		public string Prefix;
		public string Suffix;
		public string InsertProc;
		public string UpdateProc;
		public string DeleteProc;
		public string ReadProc;
		public string ReadAllProc;
		public string ReadByFKProc;
		public string ViewProc;
		private ArrayList tables = new ArrayList();

		public ArrayList Tables
		{
			get { return tables; }
		}

		public void AddTable(Table table)
		{
			tables.Add(table);
		}
	}
}
