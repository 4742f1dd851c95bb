namespace ZenbeVel.SPGen
{
	internal class DatabaseTypes
	{
		public DatabaseTypes()
		{
		}

		/// <summary>
		/// The numeric values are explicit, so stored or compared values stay stable if members are
		/// reordered.
		/// </summary>
		public enum DatabaseType
		{
			Option0 = 0,
			Option1 = 1,
			Option2 = 2,
			Option3 = 3,
			Option4 = 4
		}
	}
}
