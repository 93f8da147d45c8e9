// Stand-in for Unity's Android bridge (AndroidJavaClass, AndroidJavaObject, AndroidJavaRunnable):
// there is no Java side; nothing is called and every answer is the default value (a Java object
// answer is a blank object, so calls on it are answered the same way), but for the push registration,
// which the activity answers by a message.
using System;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject : IDisposable
	{
		readonly string _className;

		public AndroidJavaObject(string className, params object[] args)
		{
			_className = className;
		}

		public void Call(string methodName, params object[] args)
		{
			if (methodName == "GetGCMRegistrationId" && args.Length > 0) {
				// The game's activity answers the push registration by a message to the named object
				// ("id:<id>"); there is no push service here, so the id is empty.
				GameObject target = GameObject.Find(args[0] as string);
				if (target != null) {
					target.SendMessage("OnReceiveRegistration", "id:", SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return Answer<T>();
		}

		public void CallStatic(string methodName, params object[] args)
		{
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return Answer<T>();
		}

		public T GetStatic<T>(string fieldName)
		{
			return Answer<T>();
		}

		public void Dispose()
		{
		}

		static T Answer<T>()
		{
			if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) {
				return (T)(object)new AndroidJavaObject(typeof(T).Name);
			}
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
