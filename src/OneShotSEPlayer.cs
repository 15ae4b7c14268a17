/*
 * Plays one sound effect once: in Start when wait is zero or less, otherwise after wait seconds
 * counted down in Update.
 */
using UnityEngine;

public class OneShotSEPlayer : MonoBehaviour
{
	public string seId = string.Empty;
	public float wait;
	private float mTime;

	private void Awake()
	{
		mTime = this.wait;
	}
	
	void Start()
	{
		if( this.wait <= 0f )
		{
            Toolbox.AudioManager.Play(this.seId);
		}
	}

	void Update()
	{
		if( this.wait > 0f )
		{
			this.mTime -= Time.deltaTime;
			if( this.mTime <= 0f )
			{
                Toolbox.AudioManager.Play(this.seId);
				// Zeroing wait stops Update from counting again, so the sound plays a single time.
				this.wait = this.mTime = 0f;
			}
		}
	}
}
