using UnityEngine;

public class Support
{
	/// <summary>
	/// Makes a new GameObject named after T and adds a T to it.
	/// </summary>
	public static T CreateObject<T>() where T : Component
	{
		return new GameObject(typeof(T).Name).AddComponent<T>();
	}
}
