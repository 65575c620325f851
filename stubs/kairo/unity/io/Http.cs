// Stand-in for the kairo framework's Http: every http URL is this machine's game server (server.GameServer,
// in-process); the last error (code, text, url) is kept for the Get/Pop calls.
using kairo.unity.util;

namespace kairo.unity.io
{
	public class Http
	{
		private static int errorCode_;
		private static string errorText_;
		private static string errorUrl_;

		// post: whether data is sent (the answer is the same either way here)
		public static byte[] Connect(string url, byte[] data, bool post)
		{
			SetError(0, null, null);
			byte[] r = url.StartsWith("http") ? server.GameServer.Handle(url, data) : null;
			if (r == null) {
				SetError(404, "无法通信。", url);
				throw new ConnectionException(404);
			}
			return r;
		}

		internal static void SetError(int code, string text, string url)
		{
			errorCode_ = code;
			errorText_ = text;
			errorUrl_ = url;
		}

		public static int GetErrorCode() { return errorCode_; }
		public static string GetErrorText() { return errorText_; }
		public static string GetErrorUrl() { return errorUrl_; }

		public static int PopErrorCode()
		{
			int c = errorCode_;
			errorCode_ = 0;
			return c;
		}

		public static string PopErrorText()
		{
			string t = errorText_;
			errorText_ = null;
			errorCode_ = 0;	// the error is taken (TitleForm then reads code 0 and adds its own text)
			return t;
		}
	}
}
