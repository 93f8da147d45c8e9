// Stand-in for NGUI's UpdateManager: calls the functions registered with it once a frame, in Update or
// LateUpdate, lowest updateOrder first, for as long as their behaviour is alive, enabled and active.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UpdateManager : MonoBehaviour
{
	public delegate void OnUpdate(float delta);

	class Entry
	{
		public MonoBehaviour mb;
		public int updateOrder;
		public OnUpdate func;
	}

	static UpdateManager _instance;
	readonly List<Entry> _updates = new List<Entry>();
	readonly List<Entry> _lateUpdates = new List<Entry>();

	static UpdateManager Get()
	{
		if (_instance == null)
		{
			GameObject go = new GameObject("_UpdateManager");
			DontDestroyOnLoad(go);
			_instance = go.AddComponent<UpdateManager>();
		}
		return _instance;
	}

	static void Add(List<Entry> list, MonoBehaviour mb, int updateOrder, OnUpdate func)
	{
		int index = 0;
		while (index < list.Count && list[index].updateOrder <= updateOrder)
		{
			++index;
		}
		list.Insert(index, new Entry { mb = mb, updateOrder = updateOrder, func = func });
	}

	public static void AddUpdate(MonoBehaviour mb, int updateOrder, OnUpdate func)
	{
		Add(Get()._updates, mb, updateOrder, func);
	}

	public static void AddLateUpdate(MonoBehaviour mb, int updateOrder, OnUpdate func)
	{
		Add(Get()._lateUpdates, mb, updateOrder, func);
	}

	/// <summary>
	/// Calls the function every frame from a coroutine on the behaviour itself, so it ends with it.
	/// </summary>
	public static void AddCoroutine(MonoBehaviour mb, int updateOrder, OnUpdate func)
	{
		mb.StartCoroutine(CoUpdate(func));
	}

	static IEnumerator CoUpdate(OnUpdate func)
	{
		while (true)
		{
			func(Time.deltaTime);
			yield return null;
		}
	}

	static void Run(List<Entry> list)
	{
		list.RemoveAll(entry => entry.mb == null);
		foreach (Entry entry in list.ToArray())
		{
			if (entry.mb != null && entry.mb.enabled && entry.mb.gameObject.activeInHierarchy)
			{
				entry.func(Time.deltaTime);
			}
		}
	}

	void Update()
	{
		Run(_updates);
	}

	void LateUpdate()
	{
		Run(_lateUpdates);
	}
}
