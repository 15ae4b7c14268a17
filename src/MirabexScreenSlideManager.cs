/*
 * Animates screen parts in and out. Registered labels and sprites fade their alpha, while
 * registered child objects slide horizontally from their recorded positions. FadeInParts and
 * FadeOutParts set the fade parameters and install StateFade as the per-frame state that Update
 * calls until the timer reaches 1, then run the callback. Parts whose root is named in the ignore
 * list are never registered or removed. While isStartingInit is true, newly added parts get the
 * first fade-in frame applied at once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MirabexScreenSlideManager : MonoBehaviour, IManager
{
	private List<string> ignoreList;

	private List<UILabel> uiLabelList;
	private List<UISprite> uiSpriteList;
	/// <summary>
	/// uiSlideObjList and uiSlidePosList are parallel lists: index i holds an object and the
	/// position it had when registered, which the slide uses as its base. Removals must drop both
	/// entries together.
	/// </summary>
	private List<GameObject> uiSlideObjList;
	private List<Vector3d> uiSlidePosList;

	private double timer;
	private Action funcState;

	private double leapStart;
	private double leapEnd;
	private double speed;
	private Vector3d startOffset;
	private Vector3d endOffset;

	private Action callbackFunc;

	private bool isFadeStart;
	/// <summary>
	/// isSlide starts false; only Clear or the IsSlide setter turn sliding on, and until then only
	/// alpha changes.
	/// </summary>
	private bool isSlide;

	private bool isStartingInit;
	
	public bool IsStartingInit
	{
		set
		{
			isStartingInit = value;
		}
	}

	public bool IsSlide
	{
		set
		{
			isSlide = value;
		}
	}

	void Awake()
	{
		// The manager registers in Awake, but the lists are built in Start; between the two, the
		// null-guarded Add and Remove methods return without effect.
		Toolbox.ScreenSlideManager = this;
	}

	void Start()
	{
		uiLabelList = new List<UILabel>();
		uiSpriteList = new List<UISprite>();
		uiSlideObjList = new List<GameObject>();
		uiSlidePosList = new List<Vector3d>();
		startOffset = Vector3d.zero;
		endOffset = Vector3d.zero;

		isStartingInit = true;

		ignoreList = new List<string>();
		ignoreList.Add("HomeTop");
		ignoreList.Add("HomeBottom");
		ignoreList.Add("HomeBg");
		ignoreList.Add("HomeTitle");
		ignoreList.Add("RaidBg");
	}

	void Update()
	{
		if(funcState != null) {
			funcState();
		}
	}

	public void Clear()
	{
		if(uiLabelList != null) {
			uiLabelList.Clear();
		}
		if(uiSpriteList != null) {
			uiSpriteList.Clear();
		}
		if(uiSlideObjList != null) {
			uiSlideObjList.Clear();
		}
		if(uiSlidePosList != null) {
			uiSlidePosList.Clear();
		}

		isStartingInit = true;
		isSlide = true;
		isFadeStart = false;
	}

	public bool IsFade()
	{
		return (funcState != null);
	}

	public void AddFadeParts(MirabexUIPartsRootManager man)
	{
		if(IsCheckScreenParts(man)) {
			return;
		}
		AddFadeParts(man.gameObject);
	}

	public void AddFadeParts(GameObject obj)
	{
		if(uiLabelList == null) {
			return;
		}
		if(uiSpriteList == null) {
			return;
		}
		if(uiSlideObjList == null) {
			return;
		}
		if(uiSlidePosList == null) {
			return;
		}
		if(obj == null) {
			return;
		}

		if(IsCheckScreenParts(obj)) {
			return;
		}

		uiLabelList.AddRange(new List<UILabel>(obj.GetComponentsInChildren<UILabel>()));
		uiSpriteList.AddRange(new List<UISprite>(obj.GetComponentsInChildren<UISprite>()));

		for(int i = 0; i < obj.transform.childCount; ++i) {
			Transform trans = obj.transform.GetChild(i);
			uiSlideObjList.Add(trans.gameObject);
			uiSlidePosList.Add(new Vector3d(trans.localPosition));
		}

		// During startup, unless a fade is already running, the fade-in parameters are set and
		// StateFade runs once without advancing time. With the timer at 0, the new parts get alpha
		// 0 and the screen-width start offset.
		if(isStartingInit == true) {
			if(isFadeStart == false) {
				timer = 0;
				leapStart = 0;
				leapEnd = 1;
				speed = 4;
				startOffset = new Vector3d(Screen.width, 0, 0);
				endOffset = Vector3d.zero;
			}
			StateFade();
		}
	}

	public void AddUILabel(UILabel label)
	{
		if(uiLabelList == null) {
			return;
		}
		
		uiLabelList.Add(label);
	}

	public void AddUISprite(UISprite sprite)
	{
		if(uiSpriteList == null) {
			return;
		}
		
		uiSpriteList.Add(sprite);
	}

	public void AddSlideObject(GameObject obj)
	{
		uiSlideObjList.Add(obj);
		uiSlidePosList.Add(new Vector3d(obj.transform.localPosition));
	}

	public void RemoveFadeParts(MirabexUIPartsRootManager man)
	{
		if(IsCheckScreenParts(man)) {
			return;
		}
		RemoveFadeParts(man.gameObject);
	}

	public void RemoveFadeParts(GameObject obj)
	{
		if(uiLabelList == null) {
			return;
		}
		if(uiSpriteList == null) {
			return;
		}
		if(uiSlideObjList == null) {
			return;
		}
		if(uiSlidePosList == null) {
			return;
		}
		if(obj == null) {
			return;
		}

		if(IsCheckScreenParts(obj)) {
			return;
		}

		List<UILabel> labelList = new List<UILabel>(obj.GetComponentsInChildren<UILabel>());
		foreach(UILabel label in labelList) {
			uiLabelList.Remove(label);
		}
		List<UISprite> spriteList = new List<UISprite>(obj.GetComponentsInChildren<UISprite>());
		foreach(UISprite sprite in spriteList) {
			uiSpriteList.Remove(sprite);
		}
		
		for(int i = 0; i < obj.transform.childCount; ++i) {
			Transform trans = obj.transform.GetChild(i);
			// IndexOf is taken before Remove so that the recorded position at the same index is
			// dropped too, keeping the two lists aligned.
			if(uiSlidePosList.Count > 0 && uiSlideObjList.Count > 0) {
				if( uiSlideObjList.IndexOf(trans.gameObject) >= 0 ) {
					uiSlidePosList.RemoveAt(uiSlideObjList.IndexOf(trans.gameObject));
				}
				uiSlideObjList.Remove(trans.gameObject);
			}
		}
	}

	public void RemoveUILabel(UILabel label)
	{
		if(label == null) {
			return;
		}
		if(uiLabelList == null) {
			return;
		}
		
		uiLabelList.Remove(label);
	}

	public void RemoveUISprite(UISprite sprite)
	{
		if(uiSpriteList == null) {
			return;
		}
		
		uiSpriteList.Remove(sprite);
	}

	public void RemoveSlideObject(GameObject obj)
	{
		if(obj == null) {
			return;
		}
		if(uiSlideObjList == null) {
			return;
		}
		
		if( uiSlideObjList.IndexOf(obj) >= 0 ) {
			uiSlidePosList.RemoveAt(uiSlideObjList.IndexOf(obj));
		}
		uiSlideObjList.Remove(obj);
	}

	public void FadeInParts(Action callback = null)
	{
		// isFadeStart lets StateFade advance the timer. Calling StateFade right away applies the
		// first step this frame instead of waiting for Update.
		isFadeStart = true;
		timer = 0;
		leapStart = 0;
		leapEnd = 1;
		speed = 4;
		startOffset = new Vector3d(Screen.width, 0, 0);
		endOffset = Vector3d.zero;

		callbackFunc = callback;
		funcState = StateFade;
		StateFade();
	}

	public void FadeOutParts(Action callback = null)
	{
		isFadeStart = true;
		timer = 0;
		leapStart = 1;
		leapEnd = 0;
		speed = 4;
		startOffset = Vector3d.zero;
		endOffset = new Vector3d(-Screen.width, 0, 0);

		callbackFunc = callback;
		funcState = StateFade;
		StateFade();
	}

	bool IsCheckScreenParts(MirabexUIPartsRootManager man)
	{
		// Checks the name of the object three levels above the part, so the part must sit at least
		// that deep or the parent access fails.
		return IsCheckScreenParts(man.gameObject.transform.parent.parent.parent.gameObject);
	}

	bool IsCheckScreenParts(GameObject obj)
	{
		if(ignoreList == null) {
			return false;
		}
		
		string name = obj.name;
		return ignoreList.Contains(name);
	}

	private void StateFade()
	{
		if(isFadeStart == true) {
			// With speed 4 a fade lasts 0.25 s: at 30 fps each frame adds about 0.133, reaching 1
			// on the eighth frame, where the timer is clamped.
			timer += Time.deltaTime * speed;
		}
		if(timer > 1) {
			timer = 1;
		}
		double lerp = Mathd.Lerp(leapStart, leapEnd, timer);

		for(int i = 0; i < uiLabelList.Count; ++i) {
			if(uiLabelList[i] == null) {
				continue;
			}
			Color color = uiLabelList[i].color;
			color.a = (float)lerp;
			uiLabelList[i].color = color;
		}
		for(int i = 0; i < uiSpriteList.Count; ++i) {
			if(uiSpriteList[i] == null) {
				continue;
			}
			Color color = uiSpriteList[i].color;
			color.a = (float)lerp;
			uiSpriteList[i].color = color;
		}
		if(isSlide == true) {
			for(int i = 0; i < uiSlideObjList.Count; ++i) {
				if(uiSlideObjList[i] == null) {
					continue;
				}
				// Fade-in moves from base plus screen width to base, and fade-out from base to
				// base minus screen width, following Interpolate.QuadraticCurveInv at the current
				// timer.
				uiSlideObjList[i].transform.localPosition =
					(Vector3)Interpolate.QuadraticCurveInv(uiSlidePosList[i] + startOffset, uiSlidePosList[i] + endOffset, timer, 3);
			}
		}

		// State is cleared before the callback runs, so the callback can start another fade
		// without it being cancelled.
		if(timer >= 1) {
			funcState = null;
			isStartingInit = false;
			isFadeStart = false;
			if(callbackFunc != null) {
				callbackFunc();
			}
		}
	}
}
