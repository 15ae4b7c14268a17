// Stand-in for the touch and gesture input plug-in's static Gesture hub: it raises the events the game subscribes to.
// No touches come from a device here; a host raises a gesture through the public methods below.
using UnityEngine;

public static class Gesture
{
	public delegate void TouchHandler(Vector2 position);
	public delegate void MultiTapHandler(Tap tap);
	public delegate void DraggingHandler(DragInfo dragInfo);
	public delegate void RotateHandler(RotateInfo rotateInfo);
	public delegate void PinchHandler(PinchInfo pinchInfo);
	public delegate void ChargeEndHandler(ChargedInfo chargedInfo);
	public delegate void SwipeHandler(SwipeInfo swipeInfo);

	public static event TouchHandler onTouchDownE;
	public static event TouchHandler onMouse1DownE;
	public static event MultiTapHandler onMultiTapE;
	public static event DraggingHandler onDraggingE;
	public static event DraggingHandler onMFDraggingE;
	public static event RotateHandler onRotateE;
	public static event PinchHandler onPinchE;
	public static event ChargeEndHandler onMFChargeEndE;
	public static event SwipeHandler onSwipeE;

	public static void TouchDown(Vector2 position)
	{
		if (onTouchDownE != null) onTouchDownE(position);
	}

	public static void Mouse1Down(Vector2 position)
	{
		if (onMouse1DownE != null) onMouse1DownE(position);
	}

	public static void MultiTap(Tap tap)
	{
		if (onMultiTapE != null) onMultiTapE(tap);
	}

	public static void Dragging(DragInfo dragInfo)
	{
		if (onDraggingE != null) onDraggingE(dragInfo);
	}

	public static void MFDragging(DragInfo dragInfo)
	{
		if (onMFDraggingE != null) onMFDraggingE(dragInfo);
	}

	public static void Rotate(RotateInfo rotateInfo)
	{
		if (onRotateE != null) onRotateE(rotateInfo);
	}

	public static void Pinch(PinchInfo pinchInfo)
	{
		if (onPinchE != null) onPinchE(pinchInfo);
	}

	public static void MFChargeEnd(ChargedInfo chargedInfo)
	{
		if (onMFChargeEndE != null) onMFChargeEndE(chargedInfo);
	}

	public static void Swipe(SwipeInfo swipeInfo)
	{
		if (onSwipeE != null) onSwipeE(swipeInfo);
	}
}
