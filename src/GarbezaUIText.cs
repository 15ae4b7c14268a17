/*
 * Shows text on an NGUI UILabel that it gets or adds in Awake, and keeps serialized style values
 * that the property setters push to the label once it exists. With useScrollDisp on, Update steps
 * a state machine that reveals the text one character per waitTime milliseconds. PlayScroll starts
 * the reveal, StopScroll jumps to the end, and the end step calls scrollFinished and can show an
 * arrow that then bobs. The text revealed is whatever the label holds when the reveal starts, so
 * set Text before calling PlayScroll.
 */
using UnityEngine;
using static Toolbox;

public class GarbezaUIText : MonoBehaviour
{
	private UILabel m_label;
	
	[SerializeField]
	private Color m_color = Color.white;
	
	public UILabel Label
	{	get { return m_label; }	}
	
	public Color TextColor
	{
		get { return m_color; }
		set
		{
			m_color = value;
			if(m_label != null)
			{
				m_label.color = m_color;
				
				// Only the alpha is copied onto the effect color, so fading the text also fades
				// its shadow or outline, while that effect keeps its own RGB.
				var effectColor = m_label.effectColor;
				effectColor.a = value.a;
				m_label.effectColor = effectColor;
			}
		}
	}
	
	[SerializeField]
	private string m_systemID = string.Empty;
	
	public string SystemID
	{
		get { return m_systemID; }
		set 
		{
			m_systemID = value;
			// An empty ID, or one equal to "default" in any letter case, leaves the label's
			// current text alone.
			if(m_systemID.Length > 0 && !IsDefaultLabel())
			{
				Text = SystemText.Get(m_systemID);
			}
		}
	}
	
	bool IsDefaultLabel()
	{
		if(SystemID.Length <= 0) return false;
		return SystemID.ToLower().CompareTo("default") == 0 ? true : false;	
	}
	
	public string Text
	{
		get
		{
			return m_label != null ? m_label.text : string.Empty;
		}
		
		set
		{
			if(m_label != null)
			{	m_label.text = value;	}
		}
	}
	
	[SerializeField]
	private UIFont m_bitmapFont;
	
	public UIFont BitmapFont
	{
		get { return m_bitmapFont; }
		set
		{
			m_bitmapFont = value;
			if(m_label != null)
			{	m_label.bitmapFont = m_bitmapFont;	}
		}
	}
	
	[SerializeField]
	private Font m_truetypeFont;
	
	public Font TruetypeFont
	{
		get { return m_truetypeFont; }
		set
		{
			m_truetypeFont = value;
			if(m_label != null)
			{	m_label.trueTypeFont = m_truetypeFont;	}
		}
	}
	
	[SerializeField]
	private NGUIText.Alignment m_alignment = NGUIText.Alignment.Center;
	
	public NGUIText.Alignment Alignment
	{
		get { return m_alignment; }
		set 
		{	
			m_alignment = value;
			if(m_label != null)
			{	m_label.alignment = m_alignment;	}
		}
	}
	
	[SerializeField]
	private int m_size = 26;
	
	public int Size
	{
		get { return m_size; }
		set
		{
			m_size = value;
			if(m_label != null)
			{	m_label.fontSize = m_size;	}
		}
	}
	
	[SerializeField]
	private UILabel.Overflow m_overflow = UILabel.Overflow.ClampContent;
	
	public UILabel.Overflow Overflow
	{
		get { return m_overflow; }
		set
		{
			m_overflow = value;
			if(m_label != null)
			{	m_label.overflowMethod = m_overflow;	}
		}
	}
	
	/**
	 * 文字列スクロール表示
	 */
	public bool useScrollDisp = false;
	public System.Action scrollFinished;
	private string strTargetText;
	private System.DateTime dispTime;
	private int iStrSkip;
	private System.DateTime waitDateTime;
	private int waitPosition;
	private float waitCurrent;
	private float waitOffset;
	/// <summary>
	/// Milliseconds per revealed character, so 50 gives 20 characters per second.
	/// </summary>
	private int waitTime = 50;
	
	enum dispState
	{
		In,
		Disp,
		Finish,
		Idle,
	}
	
	dispState textDispState = dispState.Idle;
	
	void Awake()
	{
		m_label = GarbezaUIUtility.SetComponent<UILabel>(this.gameObject);
		
		TextColor = m_color;
		if(SystemID != string.Empty && !IsDefaultLabel())
		{	Text = SystemText.Get(SystemID);	}
	}
	
	public void UpdateParam(bool bMakePixelPerfect = false)
	{
		// When both fonts are set, the TrueType font wins and the bitmap font is cleared, so only
		// one font reaches the label.
		if(m_truetypeFont != null)
		{
			m_bitmapFont = null;
		}
		else if(m_bitmapFont != null)
		{
			m_truetypeFont = null;
		}
		
		TextColor = m_color;
		SystemID = m_systemID;
		TruetypeFont = m_truetypeFont;
		BitmapFont = m_bitmapFont;
		Alignment = m_alignment;
		Size = m_size;
		
		if(bMakePixelPerfect)
		{	Label.MakePixelPerfect();	}
	}
	
	// Use this for initialization
	void Start()
	{
		UpdateParam(false);
	}
	
	// Update is called once per frame
    void Update()
    {
		if(useScrollDisp)
		{	DispScroll();	}
	}
	
	/**
	 * 文章送りの矢印
	 */
	public bool useArrow = false;
	private GarbezaUIParts arrow;
	private SsSprite spArrow;
	private SsPart ptArrow;
	public void ArrowHide()
	{
		if(arrow != null)
		{	arrow.gameObject.SetActive(false);	}
	}
	
	void DispScroll()
	{
		switch(textDispState)
		{
		case dispState.In:
			// Captures the label's current text as the target, blanks the label and starts both
			// timers now.
			strTargetText = Text;
			Text = string.Empty;
			waitDateTime = System.DateTime.Now;
			dispTime = System.DateTime.Now;
			iStrSkip = 0;
			textDispState = dispState.Disp;
			
			// The arrow is created once and reused, placed at (280, -150) under this object and
			// hidden until Finish; part 1 of its first child SsSprite drives its bobbing.
			if(arrow == null && useArrow)
			{
				GameObject obj = Resources.Load("Prefabs/CutsceneArrow") as GameObject;
				GameObject g = GarbezaUIUtility.AddChild(this.gameObject, obj);
				g.transform.localPosition = new Vector3(280, -150, 0);
				
				arrow = g.GetComponent<GarbezaUIParts>();
				spArrow = arrow.gameObject.GetComponentInChildren<SsSprite>();
				
				if(spArrow != null)
				{
					ptArrow = spArrow.GetPart(1);
				}
				
				arrow.gameObject.SetActive(false);
			}
			break;
			
		case dispState.Disp:
			if((System.DateTime.Now - waitDateTime).TotalMilliseconds > waitCurrent)
			{
				waitOffset += waitCurrent;
				waitCurrent = 0f;
			}
			else
			{
				Text = strTargetText.Substring(0, waitPosition);
				break;
			}
			
			// Characters shown equal elapsed time minus paused time, divided by waitTime, plus
			// skipped tag characters; for example, 275 ms with no offset, waitTime 50 and iStrSkip
			// 0 gives 5.
			int length = (int)((System.DateTime.Now - dispTime).TotalMilliseconds - waitOffset) / waitTime;
			length += iStrSkip;
			
			if(length >= strTargetText.Length)
			{
				textDispState = dispState.Finish;
			}
			else
			{
				while(true)
				{
					Text = strTargetText.Substring(0, length);
					
					// Trailing backslashes are trimmed so the shown prefix does not end in one,
					// and the bracket check below runs on the trimmed text.
					if(Text.EndsWith("\\"))
					{
						string trimChar = "\\";
						Text = Text.TrimEnd(trimChar.ToCharArray());
					}
					
					int s = Text.LastIndexOf('[');
					int e = Text.LastIndexOf(']');
					
					// A '[' after the last ']' means a markup tag is cut open; grow the substring
					// one character at a time until the tag closes, counting each in iStrSkip so
					// later frames keep the offset. If length reaches the end of the string,
					// the scroll finishes.
					if(s != -1)
					{
						// For "[ff0000]Hi" at length 3, "[ff" is open, so length grows to 8
						// ("[ff0000]") and iStrSkip becomes 5.
						if(e == -1 || s > e)
						{
							iStrSkip++;
							length++;
							if(length >= strTargetText.Length)
							{
								textDispState = dispState.Finish;
								break;
							}
							continue;
						}
					}
					break;
				}
			}
			break;
			
		case dispState.Finish:
			Text = strTargetText;
			if(scrollFinished != null)
			{	scrollFinished();	}
			
			textDispState = dispState.Idle;
			
			if(arrow != null && useArrow)
			{
				arrow.gameObject.SetActive(true);
			}
			break;
			
		case dispState.Idle:
			if(arrow != null && ptArrow != null && useArrow)
			{
				// Each frame the arrow's y is offset by the SsSprite part's y position, so the
				// arrow follows that part's animation.
				arrow.transform.localPosition = new Vector3(280, -150 + ptArrow._pos.y, 0);
			}
			break;
		}
	}
	
	public void PlayScroll()
	{
		if(!useScrollDisp) return;
		textDispState = dispState.In;
	}
	
	public void StopScroll()
	{
		if(!useScrollDisp) return;
		textDispState = dispState.Finish;
	}
	
	public bool IsScrollPlay()
	{
		if(!useScrollDisp) return false;
		// True during In, Disp and Finish, because Finish moves to Idle only on the next Update.
		return textDispState != dispState.Idle ? true : false;
	}
}
