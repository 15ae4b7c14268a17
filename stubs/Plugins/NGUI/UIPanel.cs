// Stand-in for NGUI: UIPanel, the root that batches its widgets; it keeps its starting render queue.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public int startingRenderQueue = 3000;
}
