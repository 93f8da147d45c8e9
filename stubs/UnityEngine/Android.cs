// Stand-in for Unity's Android bridge (AndroidJavaClass, AndroidJavaObject, AndroidJavaRunnable):
// there is no Java side; nothing is called and every answer is the default value (a Java object
// answer is a blank object, so calls on it are answered the same way), but for the push registration
// and the word check, which the activity answers by a message: the push registration with an empty id
// (no push service here), the word check a frame later with "true" (no NG-word list here, so no NG word
// is found), a serial's issue a frame later with a new serial, a serial's check a frame later with a failure
// (the partner app that would use it is not installed here). Booting another app answers false (no app is
// installed here); useSerial is not answered.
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
			if (methodName == "wordCheck" && args.Length > 1) {
				// wordCheck(word, name): the activity answers OnReceiveWordCheck to the named object.
				AnswerLater(args[1], "OnReceiveWordCheck", "true");
			}
			if (methodName == "issueSerial" && args.Length > 1) {
				// issueSerial(campKey, name): the activity issues a new serial and answers OnReceiveIssueSerial
				// ("success:<serial>") to the named object.
				AnswerLater(args[1], "OnReceiveIssueSerial", "success:" + Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant());
			}
			if (methodName == "refSerial" && args.Length > 2) {
				// refSerial(campKey, serial, name): the activity answers OnReceiveRefSerial to the named object,
				// its result word after the call's name ("refSerial fail:<reason>"); no partner app used the serial.
				AnswerLater(args[2], "OnReceiveRefSerial", "refSerial fail:連動APP尚未使用序號");
			}
		}

		/// A message from the Java side reaches the named object on the main thread, in a later frame.
		static void AnswerLater(object name, string methodName, string value)
		{
			GameObject target = GameObject.Find(name as string);
			MonoBehaviour script = target != null ? target.GetComponent<MonoBehaviour>() : null;
			if (script != null) {
				script.StartCoroutine(SendLater(target, methodName, value));
			}
		}

		static System.Collections.IEnumerator SendLater(GameObject target, string methodName, string value)
		{
			yield return null;
			target.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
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
