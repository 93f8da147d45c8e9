// Stand-in for SpriteStudio's SsAssetDatabase: the one list of loaded SsAnimations, looked up by name.
using System.Collections.Generic;
using UnityEngine;

public class SsAssetDatabase : MonoBehaviour
{
	private static SsAssetDatabase _instance;
	private readonly List<SsAnimation> _animeList = new List<SsAnimation>();

	public static SsAssetDatabase Instance
	{
		get
		{
			if (_instance == null)
			{
				// The project always holds its database, an asset that outlives every level; make it
				// when none is live yet.
				GameObject go = new GameObject("SsAssetDatabase");
				DontDestroyOnLoad(go);
				SsAssetDatabase database = go.AddComponent<SsAssetDatabase>();
				if (_instance == null)
				{
					_instance = database;
				}
			}
			return _instance;
		}
	}

	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public SsAnimation GetAnime(string name)
	{
		foreach (SsAnimation anime in _animeList)
		{
			if (anime != null && anime.name == name)
			{
				return anime;
			}
		}
		return null;
	}

	public void AddAnime(SsAnimation anime)
	{
		SsAnimation old = GetAnime(anime.name);
		if (old != null)
		{
			_animeList.Remove(old);
		}
		_animeList.Add(anime);
	}

	// Drops the animations that were unloaded or destroyed.
	public void CleanupAnimeList()
	{
		_animeList.RemoveAll(anime => anime == null);
	}
}
