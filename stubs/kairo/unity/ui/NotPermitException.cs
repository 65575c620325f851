// Stand-in for the kairo framework's NotPermitException: the application may not start; DisplayMessage says why.
namespace kairo.unity.ui
{
	public class NotPermitException : System.Exception
	{
		public NotPermitException(string message) : base(message) { }

		public string DisplayMessage { get { return Message; } }
	}
}
