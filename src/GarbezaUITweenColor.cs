/*
 * Tweens a color and, with m_inclideChildren set, writes it to each UIWidget on this object and
 * its children, reusing the collected list unless m_chashWidgetList is off and dropping the list
 * when the tween ends.
 */
using UnityEngine;

public class GarbezaUITweenColor : TweenColor
{
	Component[] uiWidgetList;
	
	public bool m_inclideChildren = true;
	public bool m_chashWidgetList = true;
	
	protected override void OnUpdate (float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
		
		if(m_inclideChildren)
		{
			if(uiWidgetList == null || !m_chashWidgetList)
			{	uiWidgetList = GarbezaUIUtility.GetComponents<UIWidget>(this.gameObject);	}
		
			foreach(UIWidget uiWidget in uiWidgetList)
			{
				uiWidget.color = value;
			}
			
			if(isFinished)
			{
				uiWidgetList = null;
			}
		}
	}
	
	/**
	 * 即座に終点に飛ばす.
	 */ 
	public void Skip()
	{
		from = to;
		
		if(uiWidgetList != null)
		{
			foreach(UIWidget uiWidget in uiWidgetList)
			{	uiWidget.color = to;	}
		}
		
		// A zero duration with from equal to to makes the next update land on the end color.
		duration = 0;
		ResetToBeginning();
	}
}
