using UnityEngine;

/// <summary>
/// Reaches the one component of type T in the scene through Instance.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	/// <summary>
	/// Found in the scene on first use and kept while it lives.
	/// </summary>
	public static T Instance
	{
		get {
			if (instance == null) {
				instance = (T)FindObjectOfType(typeof(T));
			}
			return instance;
		}
	}
}
