// Stand-in for Unity's engine (UnityEngine): Light, a holder of its colour that lights nothing.
namespace UnityEngine
{
	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
	}
}
