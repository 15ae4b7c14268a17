// Stand-in for the TouchScript library: NetworkManager.cs names the namespace TouchScript.Gestures.TransformGestures in a using line and uses nothing
// from it, so it holds this one plain component, enough for the namespace to exist.
namespace TouchScript.Gestures.TransformGestures
{
	public class TransformGesture : UnityEngine.MonoBehaviour
	{
	}
}
