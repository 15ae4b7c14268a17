// Stand-in for NGUI: UIWidget, the base of every drawn UI element; it keeps colour, depth, size and pivot (nothing draws).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;
	[SerializeField] protected Material mMaterial;
	public bool autoResizeBoxCollider = false;

	public Color color { get { return mColor; } set { mColor = value; } }
	public float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

	public int width
	{
		get { return mWidth; }
		set { SetDimensions(value, mHeight); }
	}

	public int height
	{
		get { return mHeight; }
		set { SetDimensions(mWidth, value); }
	}

	public Material material { get { return mMaterial; } set { mMaterial = value; } }

	public void SetDimensions(int w, int h)
	{
		if (mWidth == w && mHeight == h) return;
		mWidth = w;
		mHeight = h;
		OnResize();
		if (autoResizeBoxCollider) ResizeCollider();
	}

	protected virtual void OnResize() { }

	// Fraction of the size that lies left of and below the widget's origin.
	protected Vector2 PivotOffset()
	{
		int p = (int)mPivot;
		return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
	}

	// Corners (left, bottom, right, top) in local coordinates around the pivot.
	public virtual Vector4 drawingDimensions
	{
		get
		{
			Vector2 offset = PivotOffset();
			float x0 = -offset.x * mWidth, y0 = -offset.y * mHeight;
			return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
		}
	}

	public virtual void MakePixelPerfect() { }

	public void ResizeCollider()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null) return;
		Vector4 d = drawingDimensions;
		box.center = new Vector3((d.x + d.z) * 0.5f, (d.y + d.w) * 0.5f, box.center.z);
		box.size = new Vector3(d.z - d.x, d.w - d.y, box.size.z);
	}
}
