using UnityEngine;

/// <summary>
/// Destroys its own GameObject once the countdown started by SetEraseTime runs out.
/// </summary>
public class EffectEraser : MonoBehaviour
{
		/// <summary>
		/// 消すまでの時間
		/// </summary>
		public float timer;
		public bool isStart = false;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (isStart) {
			timer -= Time.deltaTime;
			// isStart is cleared so the destroy call is issued only once.
			if (timer <= 0) {
				Object.DestroyObject (gameObject);
				isStart = false;
			}
		}
	}

	/// <summary>
	/// A value of zero or less destroys the object on the next Update.
	/// </summary>
	public void SetEraseTime (float t)
	{
		timer = t;
		isStart = true;
	}
}
