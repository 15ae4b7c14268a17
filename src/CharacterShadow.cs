/*
 * Places blob shadow objects, instantiated from a Resources prefab, under the character's root
 * bone and under each bone listed in attach_lr_. Initialize finds the bones by child path and
 * creates and parents the shadows. Update then places each shadow at its bone's horizontal
 * position but at this object's height plus a small lift, copies the reference transform's local
 * rotation, and shrinks the shadow as the bone rises above the reference. Enable shows or hides
 * the shadows, and OnDestory destroys them and stops later initialization.
 */
using UnityEngine;

public class CharacterShadow : MonoBehaviour
{
	public string attach_reference_ = "reference";
	public string attach_root_ = "reference/root";
	public string[] attach_lr_ = {
		"reference/root/hips/l_upleg/l_leg/l_foot" , 
		"reference/root/hips/r_upleg/r_leg/r_foot" };
	
	public bool shadow_load_resouce_ = true;
	public string shadow_resouce_ = "Common/Shadow/Prefabs/ShadowPlane";
	
	public float root_shadow_y_ = 1.2f;
	public float root_shadow_scale_ = 45.0f;
	public float root_shadow_scale_max_ = 8.0f;
	public Vector3 root_offset_ = Vector3.zero;
	
	public float foot_shadow_y_ = 0.5f;
	public float foot_shadow_scale_ = 8.0f;
	public float foot_shadow_scale_max_ = 4.0f;
	public float foot_shadow_y_offset_ = 0.025f;
	public float foot_z_scale_ = 2.0f;
	public Vector3[] foot_offset_ = new Vector3[2];
	
	private Transform reference_;
	private Transform root_;
	private GameObject shadow_;
	private Transform[] foot_;
	private GameObject[] shadow_foot_;
	private bool is_destroy_ = false;
	
    // Use this for initialization
    void Start()
    {
		Initialize();
	}
		
	private void Initialize()
	{
		// is_destroy_ is set by OnDestory, and after that Initialize creates nothing.
		if( is_destroy_ ) return;
		
		//シャドウを破棄
		if( shadow_ != null )
		{
			Object.Destroy(shadow_);
		}		
		if( shadow_foot_ != null )
		{
			for( int i = 0; i < shadow_foot_.Length; i++ )
			{
				 Object.Destroy(shadow_foot_[i]);
			}
		}
		
		//キャラクターの指定
		reference_ = transform.FindChild(attach_reference_);
		
		// FindChild resolves slash-separated paths below this transform and returns null when any
		// segment is missing; a missing root skips the root shadow entirely.
		root_ = transform.FindChild(attach_root_);		
		if( root_ != null )
		{
			// When resource loading is off, no shadow is created here and the parenting and
			// sizing below are skipped.
			if( shadow_ == null && shadow_load_resouce_ )
			{
				shadow_ = Instantiate(Resources.Load(shadow_resouce_)) as GameObject;
			}
			else
			{
			}
			
			if( shadow_ != null ) shadow_.transform.parent = this.gameObject.transform;
			
			// This starting scale is replaced in the first Update, which recomputes it from the
			// bone's height.
			float root_scaled = root_.localPosition.y * root_shadow_scale_;
			
			if( shadow_ != null ) shadow_.transform.localScale = new Vector3(root_scaled,foot_shadow_y_offset_,root_scaled);
		}
		
		// The arrays are sized from attach_lr_, so each added path adds one foot shadow slot.
		foot_ = new Transform[attach_lr_.Length];
		shadow_foot_ = new GameObject[attach_lr_.Length];
		for( int i = 0; i < attach_lr_.Length; i++ )
		{
			foot_[i] = transform.FindChild(attach_lr_[i]);
			
			if( foot_[i] != null )
			{
				if( shadow_foot_[i] == null && shadow_load_resouce_ )
				{
					shadow_foot_[i] = Instantiate(Resources.Load(shadow_resouce_)) as GameObject;
				}
				else
				{
				}
				
				if( shadow_foot_[i] != null ) shadow_foot_[i].transform.parent = this.gameObject.transform;
				
				float root_scaled = root_.localPosition.y * foot_shadow_scale_;
				
				if( shadow_foot_[i] != null ) shadow_foot_[i].transform.localScale = new Vector3(root_scaled,foot_shadow_y_offset_,root_scaled * foot_z_scale_);
			}		
		}
	}
	
    // Update is called once per frame
    void Update()
	{
		if( root_ != null )
		{
			Vector3 pos = root_.position;
			// The shadow sits at this object's own height plus foot_shadow_y_offset_, not at the
			// bone height, so it stays on the floor while the bone moves up.
			pos.y = this.gameObject.transform.position.y + foot_shadow_y_offset_;
			
			if( shadow_ != null )
			{
				float diff_root_y = root_.position.y - reference_.position.y;
				// Scale falls linearly with the bone's height above reference_ and is clamped to
				// between 0 and the maximum. With the defaults, a root 1.0 above gives
				// (1.2-1.0)*45 = 9, clamped to 8; at 1.2 or higher the scale is 0 and the shadow
				// vanishes.
				float scaling_root = (root_shadow_y_ - diff_root_y) * root_shadow_scale_;
				scaling_root = Mathf.Clamp(scaling_root,0.0f,root_shadow_scale_max_);
				shadow_.transform.localScale = new Vector3(scaling_root,1.0f,scaling_root);
				
				//キャラクターの傾きに比例して回転
				shadow_.transform.localRotation = reference_.localRotation;
				shadow_.transform.position = pos + root_offset_;
			}
		}

		if( foot_ != null )
		{
			for( int i = 0; i < foot_.Length; i++ )
			{	
				if( foot_[i] != null )
				{
					Vector3 pos = foot_[i].position;
					pos.y = this.gameObject.transform.position.y + foot_shadow_y_offset_;
					
					float diff_root_y = foot_[i].position.y - reference_.position.y;
					// Foot shadows follow the same rule: a foot 0.1 above reference gives
					// (0.5-0.1)*8 = 3.2, and z is stretched by foot_z_scale_ to 6.4.
					float scaling_foot = (foot_shadow_y_  - diff_root_y) * foot_shadow_scale_;
					scaling_foot = Mathf.Clamp(scaling_foot,0.0f,foot_shadow_scale_max_);
					
					if( shadow_foot_[i] != null )
					{
						// foot_offset_ may be shorter than the foot list; feet without an entry
						// get no offset.
						Vector3 offset = foot_offset_.Length > i ? foot_offset_[i] : Vector3.zero;
						shadow_foot_[i].transform.localScale = new Vector3(scaling_foot,1.0f,scaling_foot * foot_z_scale_);
						shadow_foot_[i].transform.localRotation = reference_.localRotation;
						shadow_foot_[i].transform.position = pos + offset;
					}
				}
			}
		}
	}
	
	//機能を有効/無効
	public void Enable(bool enable)
	{
		if( root_ != null )
		{
			shadow_.SetActive(enable);
		}
		
		if( foot_ != null )
		{
			for( int i = 0; i < foot_.Length; i++ )
			{
				if( foot_[i] != null )
				{
					shadow_foot_[i].SetActive(enable);
				}
			}
		}
	}
	
	//機能を有効/無効
	public void Enable(int enable)
	{
		// Any non-zero value enables the shadows and only 0 disables them.
		Enable(enable == 0 ? false : true);
	}
	
	public void OnDestory()
	{
		//シャドウを破棄
		if( shadow_ != null )
		{
			Object.Destroy(shadow_);
		}
		if( shadow_foot_ != null )
		{
			for( int i = 0; i < shadow_foot_.Length; i++ )
			{
				 Object.Destroy(shadow_foot_[i]);
			}
		}
		// Set after destroying the shadows, so a later Initialize call returns at once.
		is_destroy_ = true;
	}
}
