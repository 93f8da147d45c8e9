/*
 * Adds an in-place Fisher–Yates shuffle to any IList, drawing swap indices from a fresh
 * System.Random.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class IListExt
{
	public static void Shuffle<T>(this IList<T> list)
	{
		System.Random rng = new System.Random();
		int n = list.Count;
		while (n > 1)
		{
			n--;
			int k = rng.Next(n + 1);
			T value = list[k];
			list[k] = list[n];
			list[n] = value;
		}
	}

}
