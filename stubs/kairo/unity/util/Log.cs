// Stand-in for the kairo framework's Log: writes to the error stream.
namespace kairo.unity.util
{
	public class Log
	{
		public static void Info(object msg)
		{
			System.Console.Error.WriteLine(msg);
		}

		public static void Info(string msg, object e)
		{
			System.Console.Error.WriteLine(e == null ? msg : msg + " " + e);
		}

		public static void Println(object msg)
		{
			System.Console.Error.WriteLine(msg);
		}
	}
}
