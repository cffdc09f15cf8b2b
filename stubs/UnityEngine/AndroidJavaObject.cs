// Stand-in for UnityEngine.AndroidJavaObject (no Java runtime here): every call does nothing and answers default
// (null for a string), unless the host installs a responder.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		/// <summary>
		/// Host and tests: answers Call/Call&lt;T&gt; in place of the Java class, given (object, method, args).
		/// Null (the default) means every call answers default.
		/// </summary>
		public static Func<AndroidJavaObject, string, object[], object> responder;

		public AndroidJavaObject(string className, params object[] args) { }

		public void Call(string methodName, params object[] args)
		{
			if (responder != null) responder(this, methodName, args);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			if (responder == null) return default(T);
			object r = responder(this, methodName, args);
			return r is T t ? t : default(T);
		}

		public void Dispose() { }
	}
}
