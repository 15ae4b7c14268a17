// Stand-in for NGUI: UIAnchor, naming the screen edge its children hang from (nothing moves: there is no screen).
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	// Numbered as NGUI numbers them; the game casts to and from these numbers.
	public enum Side { Top = 3, Bottom = 7, Center = 8 }

	public Side side = Side.Center;
	public bool runOnlyOnce = true;
}
