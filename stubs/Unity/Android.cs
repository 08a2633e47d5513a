// Stand-in for Unity's Android bridge (AndroidJavaClass, AndroidJavaObject): it keeps what an
// intent is given, and startActivity prints one line saying what the device would share.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		private readonly string className;
		private readonly object[] args;
		private readonly List<string> extras = new List<string>();

		public AndroidJavaObject(string className, params object[] args) { this.className = className; this.args = args; }

		public T GetStatic<T>(string fieldName)
		{
			object value = typeof(T) == typeof(string) ? (object)(className + "." + fieldName) : new AndroidJavaObject(className + "." + fieldName);
			return (T)value;
		}

		public T CallStatic<T>(string methodName, params object[] args) { return (T)(object)new AndroidJavaObject(className + "." + methodName, args); }

		public T Call<T>(string methodName, params object[] args)
		{
			if (methodName == "exists") return (T)(object)File.Exists((string)this.args[0]);
			extras.Add(methodName + "(" + string.Join(", ", args) + ")");
			return (T)(object)this;
		}

		/// <summary>
		/// Instead of invoking the Java method, as Unity's AndroidJavaObject.Call does on a device,
		/// this prints the extras kept on its first argument.
		/// </summary>
		public void Call(string methodName, params object[] args)
		{
			Console.WriteLine("[device] " + methodName + ": " + string.Join("; ", ((AndroidJavaObject)args[0]).extras));
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
