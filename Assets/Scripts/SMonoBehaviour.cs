/*
 * Gives subclass T a static Instance that searches the scene whenever the cached one is null, then
 * reuses it.
 */
using UnityEngine;

// Singleton-Pattern
public class SMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	
	private static T instance = null;

	public static T Instance 
	{
		get
		{
			if(instance==null) 
			{
				instance = (T)FindObjectOfType(typeof(T));
				Debug.Log(typeof(T)+" is nothing");	
			}
			return instance;
		}
	}
	
}
