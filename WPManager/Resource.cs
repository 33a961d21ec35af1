/*
 * Pairs a file name with a display name; ToString returns only the display name.
 */
namespace WPManager
{
	public struct Resource
	{
		public string filename;
		public string name;

		public Resource(string filename, string name)
		{
			this.filename = filename;
			this.name = name;
		}

		public override string ToString()
		{
			return name;
		}
	}
}
