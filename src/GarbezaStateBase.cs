using UnityEngine;

/// <summary>
/// Subclasses are switched by GarbezaStateMachine, which matches each one's full type name to the
/// state name.
/// </summary>
public abstract class GarbezaStateBase : MonoBehaviour {

	// Use this for initialization
	void Awake () {
	
	}
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public abstract void Enter( string before );
	public abstract void Exec();
	public abstract void Exit( string next );
}
