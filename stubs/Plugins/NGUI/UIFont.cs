// Stand-in for NGUI: UIFont, a bitmap font asset a label can use (no glyphs: nothing draws).
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
