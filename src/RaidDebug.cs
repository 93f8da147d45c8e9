/*
 * CommonDebug's three logging methods accept a message and discard it; RaidDebug adds nothing.
 */
using UnityEngine;

public class CommonDebug {
	
	public static void Log(object message)
	{
	}
	
	public static void LogWarning(object message)
	{
	}
	
	public static void LogError(object message)
	{
	}
}


public class RaidDebug : MonoBehaviour {
	
}
