/*
 * On first use of Instance, creates a GameObject that is kept across scene loads, adds one T
 * component to it and returns that component afterwards.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Component
{
	private static T instance;
	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject obj = new GameObject();
				DontDestroyOnLoad(obj);
				instance = obj.AddComponent<T>();
				instance.name = typeof(T).ToString();
			}
			return instance;
		}
	}
}
