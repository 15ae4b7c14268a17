// Stand-in for Unity's engine (UnityEngine): Animator and RuntimeAnimatorController; moves nothing, keeps its controller and the state last played.
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object { }

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1f;
		internal string currentState;

		public void Play(string stateName) { Play(stateName, -1); }
		public void Play(string stateName, int layer) { currentState = stateName; }
	}
}
