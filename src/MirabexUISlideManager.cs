/*
 * Drags a list of UI objects with a single touch, then lets them coast and spring back into range.
 * Update reads the first touch. On Began it records the start point. On later frames SlideProcess
 * moves the objects by the finger's frame-to-frame motion once the drag leaves a dead zone, and on
 * Ended TouchEnd clears the touch state. While no touch is active, Update applies the stored
 * Inertia, which shrinks each frame, and once Inertia is zero MoveRestitute pulls the list back
 * toward its bounds. SlideMode picks the horizontal, vertical, single-object vertical or
 * horizontal paging variant at each of these steps.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class MirabexUISlideManager : MonoBehaviour {
	public enum SlideMethod{
		ListHangerVertical,
		Vertical,
		Horizontal,
		HorizontalFixed
	}

	/// <summary>
	/// Amount, in local units, taken off the magnitude of Inertia on each coasting frame.
	/// </summary>
	public const float INERTIA_ATTENUATION = 2f;
	/// <summary>
	/// Largest step per frame, in local units, that MoveRestitute uses to pull the list back.
	/// </summary>
	public const float SLIDE_REVERSE_SPEED = 60f;
	/// <summary>
	/// Dead zone: the drag must move more than this from startScreenPos, after resolution scaling,
	/// before any object moves.
	/// </summary>
	public const float SLIDE_IGNORE_FRAME = 10;
	public const float SLIDE_CHANGE_THRESHOLD = 2f;
	public const float FLICK_END_TIME = 0.2f;
	public const float FLICK_LENGTH = 30f;
	/// <summary>
	/// Number of recent per-frame moves averaged into Inertia.
	/// </summary>
	public const int MAX_SLIDE_AVERAGE_NUM = 10;

	public enum SlideDirection{
		Center,
		Left,
		Right
	}
	/// <summary>
	/// Chooses the branch taken in SlideProcess, MoveInertia, MoveRestitute, CalculateMoveJamming
	/// and TouchEnd.
	/// </summary>
	public SlideMethod SlideMode;

	/// <summary>
	/// True from touch Began until TouchEndNonStep; while true, Update skips inertia and
	/// restitution and calls SlideProcess.
	/// </summary>
	public bool isTouchMoving;
	/// <summary>
	/// Set on touch Began in HorizontalFixed mode and cleared by EndFlick after FLICK_END_TIME
	/// seconds, so a release only counts as a flick within that window.
	/// </summary>
	public bool isFlick = false;

	/// <summary>
	/// Keeps the last read touch, so the Ended check in Update sees the touch read on that same
	/// frame.
	/// </summary>
	public Touch touch;
	public Vector2 startScreenPos;

	public Vector2 movingScreenPos;

	/// <summary>
	/// Screen position at the previous processed frame; the difference from movingScreenPos gives
	/// each frame's move.
	/// </summary>
	public Vector2 pastMovingScreenPos = new Vector2(0,0);

	/// <summary>
	/// Order matters: index 0 is treated as the first edge and the last index as the other edge.
	/// Most methods index element 0, so the list must not be empty while canSlide is true.
	/// </summary>
	private List<GameObject> SlideObject = new List<GameObject>();

	/// <summary>
	/// Local x or y of the first object after the latest drag or inertia step.
	/// </summary>
	public float slideReferencePoint;
	/// <summary>
	/// Drag distance from startScreenPos in resolution-scaled units, signed for horizontal modes
	/// and unsigned for the vertical ones.
	/// </summary>
	public float positionDiff;

	/// <summary>
	/// Per-frame move applied after release: the mean of speedList while dragging, then reduced by
	/// INERTIA_ATTENUATION each frame until it reaches zero.
	/// </summary>
	public float Inertia;

	/// <summary>
	/// When false, Update does nothing, so the list neither reacts to touch nor coasts.
	/// </summary>
	public bool canSlide = true;

	/// <summary>
	/// Sliding window of up to MAX_SLIDE_AVERAGE_NUM recent moves; cleared whenever a frame does
	/// not move the list.
	/// </summary>
	public List<float> speedList = new List<float>();

	public SlideDirection pastSlideDirection;

	/// <summary>
	/// ListStartPosition and ListEndPosition are the rest bounds MoveRestitute returns to and
	/// CalculateMoveJamming damps beyond; the Enable pair are the hard limits past which a drag or
	/// inertia step is refused.
	/// </summary>
	public float ListStartPosition;
	public float ListEndPosition;
	public float ListEnableStartPosition;
	public float ListEnableEndPosition;

	/// <summary>
	/// 1-based page index used only in HorizontalFixed mode; TouchEndStep keeps it between 1 and
	/// the object count, and MoveRestituteHorizontalFixed centers object selectedObjectNum-1.
	/// </summary>
	public int selectedObjectNum = 0;

	public bool isFingerMoving;


	/// <summary>
	/// Optional listener that receives the first object's y minus ListStartPosition whenever
	/// ScrollBarUpdate runs.
	/// </summary>
	public Action<float> scrollRate;

	/// <summary>
	/// Null objects are ignored; added objects keep insertion order, which defines the first and
	/// last edges.
	/// </summary>
	public void SetSlideObject(GameObject obj){
		if (obj != null) {
			SlideObject.Add (obj);
		}
	}

	public void RemoveSlideObject(){
		// Replaces the list with a new empty one rather than clearing the existing list.
		SlideObject = new List<GameObject> ();
	}
	public void RemoveSlideObject(GameObject obj){
		if (SlideObject.Contains (obj)) {
			SlideObject.Remove (obj);
		}
	}

	private void SlideProcess(){	

		// Reads the mouse position rather than the touch position; startScreenPos comes from the
		// touch.
		movingScreenPos = Input.mousePosition;
		switch (SlideMode) {
		case SlideMethod.Horizontal:
			SlideProcessHorizontal ();
			break;
		case SlideMethod.HorizontalFixed:
			SlideProcessHorizontal ();
			break;
		case SlideMethod.Vertical:
			SlideProcessVertical ();
			break;
		case SlideMethod.ListHangerVertical:
			SlideProcessListHangerVertical ();
			break;
		default:
			return;
		}
	}

	private void SlideProcessHorizontal(){

		// Only x counts: the distance is scaled to local units and then given the sign of the
		// drag, negative when the finger is left of where it started.
		positionDiff =
			Vector2.Distance (new Vector2(startScreenPos.x,0), new Vector2(movingScreenPos.x,0)) / GarbezaUIResolution.resolutionRateX;
		if (movingScreenPos.x < startScreenPos.x) {
			positionDiff = -positionDiff;
		}
		if (SLIDE_IGNORE_FRAME < Mathf.Abs (positionDiff)) {
			bool isAllowSlide = true;
			isFingerMoving = true;
			// The first move after the dead zone includes all motion since touch start, because
			// pastMovingScreenPos was not updated inside the dead zone. For example, with
			// resolutionRateX 1, a start at x=100 and a finger at x=112, the diff is 12 > 10 and
			// the move is 12.
			float moveValue = (movingScreenPos.x - pastMovingScreenPos.x) / GarbezaUIResolution.resolutionRateX;
			float firstObjectCurrentPosition = SlideObject [0].transform.localPosition.x + moveValue;
			float lastObjectCurrentPosition = SlideObject [SlideObject.Count - 1].transform.localPosition.x + moveValue;
			// The move is refused when the first object, less one baseSize width, would reach
			// ListEnableStartPosition, or the last object, plus that width, would reach
			// ListEnableEndPosition.
			if (ListEnableStartPosition <= firstObjectCurrentPosition - GarbezaUIResolution.baseSize.x || lastObjectCurrentPosition + GarbezaUIResolution.baseSize.x <= ListEnableEndPosition) {
				isAllowSlide = false;
			}
			if (isAllowSlide) {
				moveValue = CalculateMoveJamming (moveValue);
				foreach (GameObject obj in SlideObject) {
					obj.transform.localPosition = new Vector2 (obj.transform.localPosition.x + moveValue, 0);
				}
				slideReferencePoint = SlideObject [0].transform.localPosition.x;

				if (SlideMode == SlideMethod.Horizontal) {

					// Inertia is the mean of the last up to 10 moves, so a release inherits the
					// recent average speed rather than the last frame's move.
					speedList.Add (moveValue);
					if (MAX_SLIDE_AVERAGE_NUM < speedList.Count) {
						speedList.RemoveAt (0);
					}
					float maxSpeed = 0;
					foreach (float speed in speedList) {
						maxSpeed += speed;
					}
					maxSpeed /= speedList.Count;
					Inertia = maxSpeed;
				} else if (SlideMode == SlideMethod.HorizontalFixed) {
					// HorizontalFixed does not build inertia; it only records which way the drag
					// leans so TouchEndStep can pick a page.
					SlideProcessHorizontalFixed ();
				}
			} else {
				// A blocked frame clears the speed history, so inertia after release averages only
				// frames that actually moved.
				speedList.Clear ();
			}

			pastMovingScreenPos = movingScreenPos;
		} else {
			speedList.Clear ();
		}
	}
	public void SlideProcessHorizontalFixed(){
		if (canSlide) {
			// Half of baseSize.x times aspectRateX is the drag distance needed to choose a
			// neighbouring page. Below it the direction is Center, and if no branch matches, the
			// previous direction is kept.
			float arrowWith = GarbezaUIResolution.baseSize.x * GarbezaUIResolution.aspectRateX;
			if (Mathf.Abs (positionDiff) < arrowWith / 2) {
				pastSlideDirection = SlideDirection.Center;
			} else if (pastMovingScreenPos.x < movingScreenPos.x && arrowWith / 2 <= positionDiff) {
				pastSlideDirection = SlideDirection.Left;
			} else if (movingScreenPos.x < pastMovingScreenPos.x && positionDiff <= arrowWith / 2) {
				pastSlideDirection = SlideDirection.Right;
			}
			// Updates pastMovingScreenPos before the caller does, so the direction test compares
			// against the previous frame only.
			pastMovingScreenPos = movingScreenPos;
		}
	}
	private void SlideProcessVertical(){
		positionDiff = 
			Vector2.Distance (new Vector2(0,startScreenPos.y), new Vector2(0,movingScreenPos.y)) / GarbezaUIResolution.resolutionRateY;
		if (SLIDE_IGNORE_FRAME < positionDiff) {
			bool isAllowSlide = true;
			isFingerMoving = true;
			float moveValue = (movingScreenPos.y - pastMovingScreenPos.y) / GarbezaUIResolution.resolutionRateY;
			float firstObjectCurrentPosition = SlideObject [0].transform.localPosition.y + moveValue;
			float lastObjectCurrentPosition = SlideObject [SlideObject.Count - 1].transform.localPosition.y + moveValue;
			// Vertical limits are checked on both ends: the first object must stay above
			// ListEnableStartPosition and the last below ListEnableEndPosition.
			if (firstObjectCurrentPosition <= ListEnableStartPosition || ListEnableEndPosition <= lastObjectCurrentPosition) {
				isAllowSlide = false;
			}

			if (isAllowSlide) {
				moveValue = CalculateMoveJammingVertical (moveValue);
				foreach (GameObject obj in SlideObject) {
					obj.transform.localPosition = new Vector2 (0, obj.transform.localPosition.y + moveValue);
				}
				slideReferencePoint = SlideObject [0].transform.localPosition.y;
				ScrollBarUpdate ();
				speedList.Add (moveValue);
				if (MAX_SLIDE_AVERAGE_NUM < speedList.Count) {
					speedList.RemoveAt (0);
				}
				float maxSpeed = 0;
				foreach (float speed in speedList) {
					maxSpeed += speed;
				}
				maxSpeed /= speedList.Count;
				Inertia = maxSpeed;
			} else {
				speedList.Clear ();
			}
			pastMovingScreenPos = movingScreenPos;
		} else {
			speedList.Clear ();
		}
	}

	/// <summary>
	/// Same flow as SlideProcessVertical, but only the first object is moved and checked against
	/// the enable limits.
	/// </summary>
	private void SlideProcessListHangerVertical(){
		positionDiff = 
			Vector2.Distance (new Vector2(0,startScreenPos.y), new Vector2(0,movingScreenPos.y)) / GarbezaUIResolution.resolutionRateY;
		if (SLIDE_IGNORE_FRAME < positionDiff) {
			bool isAllowSlide = true;
			isFingerMoving = true;
			float moveValue = (movingScreenPos.y - pastMovingScreenPos.y) / GarbezaUIResolution.resolutionRateY;
			float firstObjectCurrentPosition = SlideObject [0].transform.localPosition.y + moveValue;
			if (firstObjectCurrentPosition <= ListEnableStartPosition || ListEnableEndPosition <= firstObjectCurrentPosition) {
				isAllowSlide = false;
			}
			if (isAllowSlide) {
				moveValue = CalculateMoveJammingListHangerVertical (moveValue);
				SlideObject [0].transform.localPosition = new Vector2 (0, SlideObject [0].transform.localPosition.y + moveValue);
				ScrollBarUpdate ();
				speedList.Add (moveValue);
				if (MAX_SLIDE_AVERAGE_NUM < speedList.Count) {
					speedList.RemoveAt (0);
				}
				float maxSpeed = 0;
				foreach (float speed in speedList) {
					maxSpeed += speed;
				}
				maxSpeed /= speedList.Count;
				Inertia = maxSpeed;
			} else {
				speedList.Clear ();
			}
			pastMovingScreenPos = movingScreenPos;
		} else {
			speedList.Clear ();
		}
	}

	private void MoveInertia(){

		switch (SlideMode) {
		case SlideMethod.Horizontal:
			MoveInertiaHorizontal ();
			break;
		case SlideMethod.HorizontalFixed:
			// Paging mode never coasts; its inertia stays zero because SlideProcessHorizontal does
			// not set it in this mode.
			break;
		case SlideMethod.Vertical:
			MoveInertiaVertical ();
			break;
		case SlideMethod.ListHangerVertical:
			MoveInertiaListHangerVertical ();
			break;
		default:
			return;
		}
	}

	private void MoveInertiaHorizontal(){


		bool isAllowSlide = true;
		float firstObjectCurrentPosition = SlideObject [0].transform.localPosition.x + Inertia;
		float lastObjectCurrentPosition = SlideObject [SlideObject.Count - 1].transform.localPosition.x + Inertia;
		// Inertia is skipped for a frame that would push the first object past
		// ListEnableStartPosition or the last past ListEnableEndPosition, but it still decays
		// below.
		if (ListEnableStartPosition < firstObjectCurrentPosition || lastObjectCurrentPosition < ListEnableEndPosition) {
			isAllowSlide = false;
		}
		if (isAllowSlide) {
			Inertia = CalculateMoveJammingHorizontal (Inertia);
			foreach (GameObject obj in SlideObject) {
				obj.transform.localPosition = new Vector2 (obj.transform.localPosition.x + Inertia, 0);
			}
			slideReferencePoint = SlideObject [0].transform.localPosition.x;
		}

		// Decay is per frame and not per second, and it snaps to zero instead of crossing it: 5
		// becomes 3, then 1, then 0.
		if(0<Inertia){
			Inertia = (0 < Inertia - INERTIA_ATTENUATION)? Inertia - INERTIA_ATTENUATION : 0;
		}else{
			Inertia = (Inertia + INERTIA_ATTENUATION < 0)? Inertia + INERTIA_ATTENUATION : 0;
		}

	}

	private void MoveInertiaVertical(){

		bool isAllowSlide = true;
		float firstObjectCurrentPosition = SlideObject [0].transform.localPosition.y + Inertia;
		float lastObjectCurrentPosition = SlideObject [SlideObject.Count - 1].transform.localPosition.y + Inertia;
		if (firstObjectCurrentPosition < ListEnableStartPosition || ListEnableEndPosition < lastObjectCurrentPosition) {
			isAllowSlide = false;
		}

		if (isAllowSlide) {
			float moveValue = CalculateMoveJammingVertical (Inertia);
			Inertia = moveValue;
			foreach (GameObject obj in SlideObject) {
				obj.transform.localPosition = new Vector2 (0, obj.transform.localPosition.y + Inertia);
			}
			slideReferencePoint = SlideObject [0].transform.localPosition.y;
			ScrollBarUpdate ();
		}

		if(0<Inertia){
			Inertia = (0 < Inertia - INERTIA_ATTENUATION)? Inertia - INERTIA_ATTENUATION : 0;
		}else{
			Inertia = (Inertia + INERTIA_ATTENUATION < 0)? Inertia + INERTIA_ATTENUATION : 0;
		}
	}

	private void MoveInertiaListHangerVertical(){
		
		bool isAllowSlide = true;
		float firstObjectCurrentPosition = SlideObject [0].transform.localPosition.y + Inertia;
		if (firstObjectCurrentPosition <= ListEnableStartPosition || ListEnableEndPosition <= firstObjectCurrentPosition) {
			isAllowSlide = false;
		}
		if (isAllowSlide) {
			// Damping here uses the vertical rule, based on the first and last objects in the
			// list.
			Inertia = CalculateMoveJammingVertical (Inertia);
			SlideObject [0].transform.localPosition = new Vector2 (0, SlideObject [0].transform.localPosition.y + Inertia);
			ScrollBarUpdate ();
		}

		if(0<Inertia){
			Inertia = (0 < Inertia - INERTIA_ATTENUATION)? Inertia - INERTIA_ATTENUATION : 0;
		}else{
			Inertia = (Inertia + INERTIA_ATTENUATION < 0)? Inertia + INERTIA_ATTENUATION : 0;
		}

	}

	private void MoveRestitute(){
		switch (SlideMode) {
		case SlideMethod.Horizontal:
			MoveRestituteHorizontal ();
			break;
		case SlideMethod.HorizontalFixed:
			MoveRestituteHorizontalFixed ();
			break;
		case SlideMethod.Vertical:
			MoveRestituteVertical ();
			break;
		case SlideMethod.ListHangerVertical:
			MoveRestituteListHangerVertical ();
			break;
		default:
			return;
		}
	}

	private void MoveRestituteHorizontal(){

		float restitute = 0;
		// When the first object sits right of ListStartPosition, it is moved 60 toward zero each
		// frame, or straight to zero once within 60. For example, x=150 becomes 90, then 30, then
		// 0.
		if (ListStartPosition < SlideObject[0].transform.localPosition.x) {
			restitute =  (0 < SlideObject[0].transform.localPosition.x-SLIDE_REVERSE_SPEED)? (SLIDE_REVERSE_SPEED) : SlideObject [0].transform.localPosition.x;
		} else if (SlideObject[SlideObject.Count-1].transform.localPosition.x < ListEndPosition) {
			// When the last object is left of ListEndPosition, it is moved 60 toward zero, or
			// straight to zero once within 60.
			restitute = 
				(SlideObject[SlideObject.Count-1].transform.localPosition.x+SLIDE_REVERSE_SPEED<0) ? (-60) : SlideObject [SlideObject.Count-1].transform.localPosition.x;
		}

		if (restitute != 0) {
			foreach (GameObject obj in SlideObject) {
				obj.transform.localPosition =  new Vector2(obj.transform.localPosition.x - restitute, 0) ;
			}
		}
	}
	private void MoveRestituteHorizontalFixed(){
		
		float restitute = 0;
		// Moves every object so that the selected page, at index selectedObjectNum-1, steps to x=0
		// by 60 per frame. For example, x=-130 becomes -70, then -10, then 0.
		if (ListStartPosition < SlideObject[selectedObjectNum-1].transform.localPosition.x) {
			restitute =  (0 < SlideObject[selectedObjectNum-1].transform.localPosition.x-SLIDE_REVERSE_SPEED)? (SLIDE_REVERSE_SPEED) : SlideObject [selectedObjectNum-1].transform.localPosition.x;
		} else {
			restitute = 
				(SlideObject[selectedObjectNum-1].transform.localPosition.x+SLIDE_REVERSE_SPEED<0) ? (-60) : SlideObject [selectedObjectNum-1].transform.localPosition.x;
		}

		if (restitute != 0) {
			foreach (GameObject obj in SlideObject) {
				obj.transform.localPosition =  new Vector2(obj.transform.localPosition.x - restitute, 0) ;
			}
		}
	}

	private void MoveRestituteVertical(){
		
		float restitute = 0;
		// The list is pushed up only when the first object is below the start and the last object
		// is not above the end; when both overshoot at once, nothing moves.
		if (SlideObject [0].transform.localPosition.y < ListStartPosition) {
			if (ListEndPosition < SlideObject [SlideObject.Count - 1].transform.localPosition.y) {
				restitute = 0;
			} else {
				// The push is 60 or the exact remainder. For example, a first object 100 below the
				// start moves +60 and then +40 to rest on ListStartPosition.
				restitute = 
				(SlideObject [0].transform.localPosition.y + SLIDE_REVERSE_SPEED < ListStartPosition) ? SLIDE_REVERSE_SPEED : (ListStartPosition - SlideObject [0].transform.localPosition.y);

			}
		} else if (ListEndPosition < SlideObject [SlideObject.Count - 1].transform.localPosition.y) {
			restitute = 
				(ListEndPosition < SlideObject [SlideObject.Count - 1].transform.localPosition.y - SLIDE_REVERSE_SPEED) ? -SLIDE_REVERSE_SPEED : (ListEndPosition - SlideObject [SlideObject.Count - 1].transform.localPosition.y);
		}

		if (restitute != 0) {
			foreach (GameObject obj in SlideObject) {
				obj.transform.localPosition = new Vector2 (0,obj.transform.localPosition.y + restitute) ;
			}
			ScrollBarUpdate ();
		}
	}

	private void MoveRestituteListHangerVertical(){
		
		float restitute = 0;
		// The pull back starts when the first object's y drops below zero, and it steps toward
		// ListStartPosition.
		if (SlideObject [0].transform.localPosition.y < 0) {
			restitute = 
				(SlideObject [0].transform.localPosition.y + SLIDE_REVERSE_SPEED < ListStartPosition) ? SLIDE_REVERSE_SPEED : (ListStartPosition - SlideObject [0].transform.localPosition.y);
		} else if (ListEndPosition < SlideObject [0].transform.localPosition.y) {
			restitute = 
				(ListEndPosition < SlideObject [0].transform.localPosition.y - SLIDE_REVERSE_SPEED) ? -SLIDE_REVERSE_SPEED : (ListEndPosition - SlideObject [0].transform.localPosition.y);
		}
			
		if (restitute != 0) {
			SlideObject [0].transform.localPosition = new Vector2 (0,SlideObject [0].transform.localPosition.y + restitute);
			ScrollBarUpdate ();
		}
	}

	/// <summary>
	/// Returns the frame move reduced by a resistance that grows with how far the list would pass
	/// its rest bounds; the move passes through unchanged when the list is inside them or moving
	/// back toward them.
	/// </summary>
	private float CalculateMoveJamming(float moveValue){
		switch(SlideMode){
		case SlideMethod.Horizontal:
			return CalculateMoveJammingHorizontal (moveValue);
		case SlideMethod.HorizontalFixed:
			return CalculateMoveJammingHorizontal(moveValue);
		case SlideMethod.Vertical:
			return CalculateMoveJammingVertical (moveValue);
		case SlideMethod.ListHangerVertical:
			return CalculateMoveJammingListHangerVertical(moveValue);
		default:
			return 0;
		}
	}

	private float CalculateMoveJammingHorizontal(float moveValue){
		
		float firstPosition = SlideObject [0].transform.localPosition.x + moveValue;
		float lastPosition = SlideObject [SlideObject.Count - 1].transform.localPosition.x + moveValue;

		float position = 0;
		float current = 0;
		bool isPastEdge = false;

		if (ListStartPosition < firstPosition && 0 < moveValue) {
			position = ListStartPosition;
			current = firstPosition;
			isPastEdge = true;

		} else if (lastPosition < ListEndPosition && moveValue < 0) {
			position = ListEndPosition;
			current = lastPosition;
			isPastEdge = true;
		}

		if (isPastEdge) {
			// The divisor is the 16th root of the overshoot, so resistance grows very slowly. An
			// overshoot of 16 divides the move by about 1.19, and an overshoot of 65536 halves it.
			float value = Mathf.Sqrt (Mathf.Sqrt (Mathf.Sqrt (Mathf.Sqrt (Mathf.Abs (Mathf.Abs (position) - Mathf.Abs (current))))));

			moveValue /= value;
			return moveValue;
		} else {
			return moveValue;
		}
	}


	private float CalculateMoveJammingVertical(float moveValue){
		
		float firstPosition = SlideObject [0].transform.localPosition.y + moveValue;
		float lastPosition = SlideObject [SlideObject.Count - 1].transform.localPosition.y + moveValue;

		float position = 0;
		float current = 0;
		bool isPastEdge = false;

		if (firstPosition < ListStartPosition && moveValue < 0) {
			position = ListStartPosition;
			current = firstPosition;
			isPastEdge = true;

		} else if (ListEndPosition < lastPosition && 0 < moveValue) {
			position = ListEndPosition;
			current = lastPosition;
			isPastEdge = true;
		}

		if (isPastEdge) {
			// The vertical divisor is the fourth root of the overshoot: an overshoot of 16 turns a
			// move of 10 into 5, and 81 turns it into about 3.3.
			float value = Mathf.Sqrt (Mathf.Sqrt (Mathf.Abs (Mathf.Abs (position) - Mathf.Abs (current))));

			moveValue /= value;
			return moveValue;
		} else {
			return moveValue;
		}
	}
	private float CalculateMoveJammingListHangerVertical(float moveValue){

		float objposition = SlideObject [0].transform.localPosition.y + moveValue;

		float position = 0;
		float current = 0;
		bool isPastEdge = false;

		// The lower bound here is a y of zero rather than ListStartPosition; the upper bound is
		// ListEndPosition.
		if (objposition < 0 && moveValue < 0) {
			position = 0;
			current = objposition;
			isPastEdge = true;

		} else if (ListEndPosition < objposition && 0 < moveValue) {
			position = ListEndPosition;
			current = objposition;
			isPastEdge = true;
		}

		if (isPastEdge) {
			float value = Mathf.Sqrt (Mathf.Sqrt (Mathf.Abs (Mathf.Abs (position) - Mathf.Abs (current))));
			moveValue /= value;
			return moveValue;
		} else {
			return moveValue;
		}
	}




	/// <summary>
	/// Only HorizontalFixed chooses a page on release; every mode then clears the drag state, and
	/// any Inertia left from the drag is kept so the list can coast.
	/// </summary>
	private void TouchEnd(){

		switch (SlideMode) {
		case SlideMethod.Horizontal:
			TouchEndNonStep ();
			break;
		case SlideMethod.HorizontalFixed:
			TouchEndStep ();
			break;
		case SlideMethod.Vertical:
			TouchEndNonStep ();
			break;
		case SlideMethod.ListHangerVertical:
			TouchEndNonStep ();
			break;
		default:
			return;
		}
	}

	private void TouchEndStep(){
		
		// A quick flick of more than FLICK_LENGTH moves one page against the drag direction: a
		// rightward flick (positive diff) goes to the previous page and a leftward one to the
		// next, clamped to 1..Count.
		if (isFlick && FLICK_LENGTH < Mathf.Abs (positionDiff)) {
			if (0 < positionDiff) {

				if (1 < selectedObjectNum) {
					selectedObjectNum--;
				}
			} else if (positionDiff < 0) {
				if (selectedObjectNum < SlideObject.Count) {
					selectedObjectNum++;
				}
			}


			isFlick = false;
		}else if(pastSlideDirection == SlideDirection.Left && 1 < selectedObjectNum){
			selectedObjectNum--;
		}else if(pastSlideDirection == SlideDirection.Right && selectedObjectNum < SlideObject.Count){
			selectedObjectNum++;
		}
		// Resetting to Center stops the next touch from reusing this drag's direction.
		pastSlideDirection = SlideDirection.Center;
		TouchEndNonStep ();
	}

	private void TouchEndNonStep(){
		// Clears the positions and the speed history but not Inertia, which Update then spends
		// while isTouchMoving is false.
		positionDiff = 0;
		startScreenPos = new Vector2 (0, 0);
		movingScreenPos = new Vector2 (0, 0);
		isTouchMoving = false;
		pastMovingScreenPos = new Vector2 (0,0);
		speedList.Clear ();
		ScrollBarUpdate ();
	}

	public void EndFlick(){
		isFlick = false;
	}

	/// <summary>
	/// Reports the first object's vertical offset from ListStartPosition, even in horizontal modes.
	/// </summary>
	private void ScrollBarUpdate(){
		if (scrollRate != null) {
			scrollRate (SlideObject [0].transform.localPosition.y - ListStartPosition);
		}
	}


	void Update () {

		if (canSlide) {
			// Coasting and restitution run only between touches, and restitution waits until
			// Inertia has decayed to zero.
			if (!isTouchMoving) {
				if (Inertia != 0) {
					MoveInertia ();
				} else {
					MoveRestitute ();
				}
			}

			if (0 < Input.touchCount) {
				touch = Input.GetTouch (0);
				if (touch.phase == TouchPhase.Began) {

					startScreenPos = touch.position;
					// Seeding the previous position with the start lets the first frame past the
					// dead zone apply the whole distance since touch start.
					pastMovingScreenPos = startScreenPos;
					isTouchMoving = true;
					// A new touch stops any coasting at once and starts a fresh speed average.
					Inertia = 0;
					speedList.Clear ();
					if (SlideMode == SlideMethod.HorizontalFixed) {
						isFlick = true;
						// isFlick stays true for FLICK_END_TIME seconds after touch start;
						// releases after that rely on the drag direction instead.
						Invoke ("EndFlick", FLICK_END_TIME);
					}
				}	
			} else {
				// With no touch, the method returns here, so the Ended and SlideProcess checks
				// below run only on frames that read a touch.
				return;
			}

			if (touch.phase == TouchPhase.Ended) {
				isFingerMoving = false;
				// TouchEnd clears isTouchMoving first, so SlideProcess is skipped on the release
				// frame.
				TouchEnd ();
			} 

			if (isTouchMoving) {
				SlideProcess ();
			}
		}
	}




		
}
