namespace X_UniTMX
{
	/// <summary>
	/// A Tiled custom property; the value is kept as the text of the file.
	/// </summary>
	public class Property
	{
		public string Name;
		public string RawValue;

		public Property(string name, string rawValue)
		{
			Name = name;
			RawValue = rawValue;
		}
	}
}
