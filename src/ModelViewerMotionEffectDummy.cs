using UnityEngine;

public class ModelViewerMotionEffectDummy : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	/// <summary>
	/// Has an empty body, so messages with this name are received and ignored.
	/// </summary>
	void EffectStart()
	{
	}
}
