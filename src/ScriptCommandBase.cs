/*
 * Holds a start frame, a method name and a parameter; CallScript sends them to the sheet through
 * SendMessage.
 */
using System;
using UnityEngine;

[Serializable]
public class ScriptCommandBase
{
    public float startframe;
    public string method;
    public string parameter;

    public void CallScript(ScriptSheet sheet)
    {
        sheet.SendMessage(method, parameter);
    }
}
