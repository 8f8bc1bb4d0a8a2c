/*
 * Static helpers for Newtonsoft JSON conversion, time formatting and string shortening;
 * CopyJsonObj deep-copies by serializing and deserializing.
 */
using Newtonsoft.Json;
using UnityEngine;

public static class HelperMethods
{
	public static string ObjToJson(object obj)
	{
		return JsonConvert.SerializeObject(obj);
	}

	public static T JsonToObj<T>(string json)
	{
		return JsonConvert.DeserializeObject<T>(json);
	}

	/// <summary>
	/// Example: 3725 gives 01:02:05; hours are not wrapped at 24.
	/// </summary>
	public static string TimeToString(int timeInSecond)
	{
		int hours = timeInSecond / 3600;
		int minutes = (timeInSecond % 3600) / 60;
		int seconds = (timeInSecond % 60);
		return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
	}

	public static T CopyJsonObj<T>(T obj)
	{
		return JsonToObj<T>(ObjToJson(obj));
	}

	/// <summary>
	/// Dots are added only when cut, so results can reach len + 3 characters.
	/// </summary>
	public static string TrimStringToDot(string str, int len)
	{
		if (str.Length <= len)
			return str;
		return str.Substring(0, len) + new string('.', 3);
	}
}
