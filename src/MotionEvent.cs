/*
 * Receives animation event strings. OnEvent and OnSe do nothing. The two send methods forward text
 * to a method on this object.
 */
using UnityEngine;

public class MotionEvent : MonoBehaviour {

	public void OnEvent(string e)
	{

	}

    public void OnSe(string id)
    {
    }

    public void OnSendMessage(string e)
    {
        string[] arg = e.Split(',');
        // Only the first comma separates the method name, so "Hit,3,4" calls Hit with "3,4".
        gameObject.SendMessage(arg[0], e.Substring(arg[0].Length + 1, e.Length - arg[0].Length - 1));
    }

    public void OnSendDamage(string e)
    {
        string[] arg = e.Split(',');
        gameObject.SendMessage(arg[0], e.Substring(arg[0].Length + 1, e.Length - arg[0].Length - 1));
    }
}
