// Stand-in for the kairo framework's UIException and ConnectionException: errors that carry a status.
namespace kairo.unity.util
{
	public class UIException : System.Exception
	{
		private int status_;

		public UIException(int status) : base("UIException " + status)
		{
			status_ = status;
		}

		public int GetStatus()
		{
			return status_;
		}
	}

	public class ConnectionException : System.Exception
	{
		private int status_;

		public ConnectionException(int status) : base("ConnectionException " + status)
		{
			status_ = status;
		}

		public int GetStatus()
		{
			return status_;
		}
	}
}
