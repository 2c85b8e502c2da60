namespace QUARONEX.LibGo.Helpers
{
	public static partial class FileHelpers
	{
		/// <summary>
		/// A random 8.3 name of letters and digits, valid as file and assembly name.
		/// </summary>
		public static string GetRandomFileName()
		{
			return Path.GetRandomFileName();
		}
	}
}
