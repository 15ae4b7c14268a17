/*
 * Draws the viewer's on-screen IMGUI controls each frame and turns clicks into SendMessage calls
 * on other viewer objects, which it finds by exact name: the model interface, bundle loader,
 * model, camera and map manager. Update recomputes width and height scale factors from the screen
 * size, and OnGUI and the Draw methods use them to size buttons, so the layout follows the window.
 * The Set methods and properties hold the current model, motion, motion bundle, map and weapon
 * names. The motion bundle name feeds the motion-set button label, and the map manager writes
 * MapName.
 */
using UnityEngine;

public class ModelViewerGUI : MonoBehaviour
{
	/// <summary>
	/// Base button height in pixels before scaling by mOffsetHeightScale; on a 1200-pixel-high
	/// screen it stays 100.
	/// </summary>
	private const float BUTTON_HEIGHT = 100;
	
	private string modelName = null;
	private string motionName = null;
	private string motionBundleName = null;
	
	private string mapName = null;
	
	private string weaponName = null;
	
	/// <summary>
	/// Screen-size multipliers set in Update; both stay 1.0 until the first Update runs.
	/// </summary>
	private float mOffsetWidthScale = 1.0f;
	private float mOffsetHeightScale = 1.0f;


	public string ModelName {
		get { return modelName; }
	}
	public string MotionName {
		get { return motionName; }
	}
	public string MotionBundleName {
		get { return motionBundleName; }
	}
	
	/// <summary>
	/// True only for a non-null, non-empty motion bundle name; it picks between the named label and
	/// the default label on the motion-set button.
	/// </summary>
	private bool IsMotionBundle {
		get {
			if (motionBundleName == null)
				return false;
			return motionBundleName.Length > 0 ? true : false;
		}
	}
	
	public string MapName {
		get { return mapName; }
		set { mapName = value; }
	}

	public string WeaponName {
		get { return weaponName; }
		set { weaponName = value; }
	}


	// Use this for initialization
	void Start ()
	{
		modelName = null;
		motionName = null;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The two steps reduce to Screen.width / 1600 because the current resolution cancels out;
		// an 800-pixel-wide window gives 0.5, which halves every scaled width.
		float sw = Screen.width;
		float dw = Screen.currentResolution.width;
		mOffsetWidthScale = sw / dw;//画面解像度によって倍率違う
		mOffsetWidthScale *= dw / 1600f;//フォントサイズと矩形で倍率が違うから調整
		
		
		// Likewise reduces to Screen.height / 1200, so a 600-pixel-high window gives 0.5 and a
		// button height of 50.
		float sh = Screen.height;
		float dh = Screen.currentResolution.height;
		mOffsetHeightScale = sh / dh;
		mOffsetHeightScale *= dh / 1200f;
	}


	void OnGUI ()
	{
		// The layout area is the bottom 800 pixels of the screen; each Draw method gets 800 as
		// ButtonTop, the bottom edge of that area, and stacks rows upward from it.
		GUILayout.BeginArea (new Rect(0, Screen.height - 800f, Screen.width, 800f));
		
		DrawModelButton (800f, BUTTON_HEIGHT * mOffsetHeightScale);
		
		// Head buttons appear only while the model-type selector exists and reports Character.
		GameObject go = GameObject.Find ("ModelTypeEvent");
		if (go) {
			ModelViewerModelTypeEvent Component = go.GetComponent<ModelViewerModelTypeEvent>();
			if(Component.mModelType == ModelViewerModelTypeEvent.nModelType.Character)
			{
				DrawWeaponButton(800f, BUTTON_HEIGHT* mOffsetHeightScale);
			}
		}
		
		DrawImageEffectGUI(800f, BUTTON_HEIGHT* mOffsetHeightScale);
		
		DrawMapGUI(800f, BUTTON_HEIGHT* mOffsetHeightScale);
		
		GUILayout.EndArea ();
	}
	
	
	public void SetModelName(string name)
	{
		modelName = name;
	}
	public void SetMotionName(string name)
	{
		motionName = name;
	}
	public void SetMotionBundleName(string name)
	{
		motionBundleName = name;
	}
	
	private void DrawModelButton(float ButtonTop, float ButtonHeight)
	{		
		// Rows count up from ButtonTop: the first row starts one button height plus a gap above
		// it, e.g. 800 - (100 + 5) = 695 at scale 1, and the bundle row sits one button height
		// higher.
		float spaceH = 5f *mOffsetHeightScale;
		float spaceW = 5f * mOffsetWidthScale;
		
		float ButtonWidth = 320f * mOffsetWidthScale;
		
		if ( GUI.Button (new Rect (spaceW, ButtonTop - ( ButtonHeight + spaceH) , ButtonWidth, ButtonHeight), "Chage\nModel" ) ) 
		{
			// The weapon is removed before any model or bundle switch.
			ModelViewerUtil.DeleteWeapon();

			GameObject go = GameObject.Find("LoadmodelInterface(Clone)");
			if (go) {
				go.SendMessage("NextModel");
			}
		}

		if ( GUI.Button (new Rect (spaceW, ButtonTop - ( ButtonHeight + spaceH) - ButtonHeight , ButtonWidth, ButtonHeight), "Prev Bundle" ) ) 
		{
			ModelViewerUtil.DeleteWeapon();
			
			GameObject go = GameObject.Find("ModelViewerBundleLoader(Clone)");
			if (go) {
				// true steps backward and false steps forward, as with NextMotion below.
				go.SendMessage("NextBundle",true);
			}
		}
		if ( GUI.Button (new Rect (ButtonWidth + spaceW * 2f, ButtonTop - ( ButtonHeight + spaceH) - ButtonHeight , ButtonWidth, ButtonHeight), "Next Bundle" ) ) 
		{
			ModelViewerUtil.DeleteWeapon();
			
			GameObject go = GameObject.Find("ModelViewerBundleLoader(Clone)");
			if (go) {
				go.SendMessage("NextBundle",false);
			}
		}
		
		if ( GUI.Button (new Rect (Screen.width - (ButtonWidth + spaceW), ButtonTop - ( ButtonHeight + spaceH) , ButtonWidth, ButtonHeight), "Next Motion" ) ) 
		{
			GameObject go = GameObject.Find("ModelForViewer(Clone)");
			if (go) {
				go.SendMessage("NextMotion", false);
			}
		}
		
		if ( GUI.Button (new Rect (Screen.width - (ButtonWidth + spaceW) * 2f, ButtonTop - ( ButtonHeight + spaceH) , ButtonWidth, ButtonHeight), "Prev Motion" ) ) 
		{
			GameObject go = GameObject.Find("ModelForViewer(Clone)");
			if (go) {
				go.SendMessage("NextMotion", true);
			}
		}
		
		if ( GUI.Button (new Rect (Screen.width - (ButtonWidth + spaceW) * 1f, ButtonTop - ( ButtonHeight + spaceH) * 2f, ButtonWidth, ButtonHeight), "Replay\nMotion" ) ) 
		{
			GameObject go = GameObject.Find("ModelForViewer(Clone)");
			if (go) {
				go.SendMessage("ReplayMotion");
			}
		}
		
		if ( GUI.Button (new Rect (ButtonWidth + spaceW * 2f, ButtonTop - ( ButtonHeight + spaceH), ButtonWidth, ButtonHeight), "Reset\nCamera" ) )
		{
			ResetCamera();
		}

		if ( GUI.Button (new Rect (Screen.width - (ButtonWidth * 2f + spaceW * 2f), ButtonTop - ( ButtonHeight + spaceH) * 3f, ButtonWidth, ButtonHeight / 2f), "Body Tex" ) )
		{			
			GameObject go = GameObject.Find("ModelViewerBundleLoader(Clone)");
			if (go) {
				go.SendMessage("NextTexture", false);
			}
		}
		
		if ( GUI.Button (new Rect (Screen.width - (ButtonWidth * 1f + spaceW * 2f), ButtonTop - ( ButtonHeight + spaceH) * 3f, ButtonWidth, ButtonHeight / 2f), "Head Tex" ) )
		{			
			GameObject go = GameObject.Find("ModelViewerBundleLoader(Clone)");
			if (go) {
				go.SendMessage("NextHeadTexture");
			}
		}
		
		
		string bundleName = IsMotionBundle ? string.Format("MotionSet\n[{0}]",motionBundleName): "MotionSet\n[(Default)]";
		if ( GUI.Button (new Rect (Screen.width - (ButtonWidth * 1f + spaceW * 2f), ButtonTop - ( ButtonHeight + spaceH) * 4f, ButtonWidth, ButtonHeight), bundleName ) )
		{			
			GameObject go = GameObject.Find("ModelForViewer(Clone)");
			if (go) {
				go.SendMessage("NextMotionSet");
			}
		}
	}

	/// <summary>
	/// GUI.Button is the left operand of &amp;&amp;, so both head buttons are drawn on each call
	/// that reaches them, but a click is dropped while the model interface reports loading.
	/// </summary>
	private void DrawWeaponButton(float ButtonTop, float ButtonHeight)
	{
		float spaceH = 5f *mOffsetHeightScale;
		float spaceW = 5f * mOffsetWidthScale;
		
		float ButtonWidth = 390f * mOffsetWidthScale;
		
		GameObject go = GameObject.Find("LoadmodelInterface(Clone)");
		if (go == null) {
			return;
		}
		LoadmodelInterface component = go.GetComponent<LoadmodelInterface> ();
		if (component == null) {
			return;
		}

		ButtonWidth = 320f * mOffsetWidthScale;
		if ( GUI.Button (new Rect (Screen.width - (ButtonWidth + spaceW), ButtonTop - ( (ButtonHeight *2.5f)+ (spaceH * 2f) ) , ButtonWidth , ButtonHeight / 2f), "Head next" ) && component.IsLoading() == false )
		{
			go.SendMessage("NextHead", false);
		}
		
		if ( GUI.Button (new Rect (Screen.width - (ButtonWidth * 2f + spaceW * 2f), ButtonTop - ( (ButtonHeight *2.5f)+ (spaceH * 2f) ) , ButtonWidth , ButtonHeight / 2f), "Head prev" ) && component.IsLoading() == false )
		{
			go.SendMessage("NextHead", true);
		}
	}
	
	/// <summary>
	/// Both map buttons act only while the map manager is in its wait state, so a click during a
	/// map load does nothing.
	/// </summary>
	private void DrawMapGUI(float ButtonTop, float ButtonHeight)
	{
		float spaceH = 5f *mOffsetHeightScale;
		float spaceW = 5f * mOffsetWidthScale;
		
		float ButtonWidth = 320f * mOffsetWidthScale;
		
		GameObject go = GameObject.Find("ModelViewerMapManager(Clone)");
		ModelViewerMapManager component = go.GetComponent<ModelViewerMapManager> ();
		if ( GUI.Button (new Rect (spaceW, ButtonTop - ( ButtonHeight + spaceH) - (ButtonHeight *2f) , ButtonWidth , ButtonHeight ), "Map On/Off" ) && component.IsWait() ) 
		{			
			component.SwitchDraw();
		}
		
		if ( GUI.Button (new Rect (spaceW, ButtonTop - ( ButtonHeight + spaceH) - (ButtonHeight *3f) , ButtonWidth , ButtonHeight ), "Change Map" ) && component.IsWait() ) 
		{
			component.NextMap();
		}
	}
	
	private void DrawImageEffectGUI(float buttonTop, float buttonHeight)
	{
		GameObject go = GameObject.Find("ViewerCamera");
		if (go == null) {
			return;
		}
		
		float spaceH = 5f *mOffsetHeightScale;
		float spaceW = 5f * mOffsetWidthScale;
		
		float ButtonWidth = 390f * mOffsetWidthScale;

		Rect r = new Rect(Screen.width - (ButtonWidth + spaceW), buttonTop - ((buttonHeight * 4f) + (spaceH * 5f)) , ButtonWidth, buttonHeight);
	}
	
	
	
	/// <summary>
	/// Asks the object named ViewerCamera to Reset; the Reset Camera button calls this.
	/// </summary>
	private void ResetCamera()
	{
		GameObject go = GameObject.Find("ViewerCamera");
		if (go) {
			go.SendMessage("Reset");
		}
	}
}
