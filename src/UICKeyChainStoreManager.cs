/*
 * Registers itself in Toolbox on Start. GetKeyChain and SetKeyChain both return
 * SystemInfo.deviceUniqueIdentifier, with SetKeyChain ignoring its argument, and RemoveKeyChain
 * returns null.
 */
using UnityEngine;

public class UICKeyChainStoreManager : MonoBehaviour , IManager {
	public readonly string FAILED_MESSAGE = "__acquisition_failure__";

	private void Start(){
		Toolbox.UICKeyChainStoreManager = this;
	}

	public string GetKeyChain(){

		return SystemInfo.deviceUniqueIdentifier;
	}

	public string SetKeyChain(string str){

		return SystemInfo.deviceUniqueIdentifier;
	}

	public string RemoveKeyChain(){

		return null;
	
	}
}
