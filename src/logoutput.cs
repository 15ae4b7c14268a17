/*
 * Each time logSwitch is set, toggles log capture. One toggle clears the buffer and registers a
 * callback that stores every message with its stack trace; the next unregisters it and prints
 * everything captured as one error between marker lines.
 */
using UnityEngine;
using System.Collections.Generic;

public class LogOutput : MonoBehaviour {
	
	bool logGet = false;
	public bool logSwitch = false;
	
	List<string> strLists = new List<string>();

	void Start () {
	}
	
	void Update () {
		if( logSwitch ){
			if(!logGet){
				strLists.Clear();
				Application.RegisterLogCallback(new Application.LogCallback(GetLog));
			} else {
				Application.RegisterLogCallback(null);
				string setStr = string.Empty;
				foreach(string str in strLists){
					setStr += str + "\n";
				}
				Debug.LogError("@@@@@@@@@@@@@@@@");
				Debug.LogError(setStr);
				Debug.LogError("@@@@@@@@@@@@@@@@");
				strLists.Clear();
			}
			logGet = (!logGet)?true:false;
			logSwitch = false;
		}
	}
	
	void GetLog(string condition, string stacktrace, LogType type) {
		strLists.Add(string.Format("{0}\n{1}", condition, stacktrace));
	}
}
