// Stand-in for Unity's Android bridge (plugin.Config, plugin.Utility, plugin.WebBox, com.unity3d.player.UnityPlayer):
// each call is printed and answered plainly (no value, no view; no other app is installed).
namespace UnityEngine
{
	public class AndroidJavaObject
	{
		protected string name_;

		public AndroidJavaObject(string name)
		{
			name_ = name;
		}

		public T Call<T>(string method, params object[] args)
		{
			Print(method, args);
			if (method == "getApplicationInfo") {
				throw new System.Exception("NameNotFoundException: " + args[0]);
			}
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(method) : default(T);
		}

		protected void Print(string method, object[] args)
		{
			System.Console.WriteLine("[android] " + name_ + "." + method + "(" + string.Join(", ", args) + ")");
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string name) : base(name)
		{
		}

		public void CallStatic(string method, params object[] args)
		{
			Print(method, args);
		}

		public T CallStatic<T>(string method, params object[] args)
		{
			Print(method, args);
			return default(T);
		}

		public T GetStatic<T>(string field)
		{
			return (T)(object)new AndroidJavaObject(field);
		}
	}
}
