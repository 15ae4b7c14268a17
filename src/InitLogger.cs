/*
 * Named loggers that return early from Log and Error unless a debug flag is set, and then check
 * whether their name is in a fixed list filled by the base constructor.
 */
using UnityEngine;
using static Toolbox;
using System.Collections.Generic;
public abstract class BasicLogger {
	protected List<string> availableNames = new List<string>();

	protected BasicLogger() {
		availableNames.Add("Yankee1_0");
		availableNames.Add("Yankee2_1");
		availableNames.Add("Yankee3_2");
        availableNames.Add("Yankee1_3");
        availableNames.Add("ZakoYankee3");
    }
}

public class Logger : BasicLogger {

	string name;
	public Logger(string name){
		this.name = name;
	}

	public void Log(object message){
		if(!Toolbox.DebugManager.Programer["dev_a"].flag)
			return;

		if(availableNames.Contains(name)){ 
		}

	}

	public void Error(object message){
		if(!Toolbox.DebugManager.Programer["dev_a"].flag)
			return;

		if(availableNames.Contains(name)){
		}
	}

}
