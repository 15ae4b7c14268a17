/*
 * Base for the controller, with empty virtual hooks; LockFlag, read by IsLocked, is changed only
 * in subclasses such as MenchiController.
 */
using UnityEngine;

public class MenchiControllerBase : MonoBehaviour {

	protected bool LockFlag = false;		// 権持ってるかどうか
	
	public virtual void MenchiStart(int no){
	
	}
	
	public virtual void MenchiEnd(){
		
	}

	protected virtual void SetMainPosition() {
	}

	protected virtual void SetMenchiPosition() {
	}

	public virtual void StartShowTanka() {
	}

	public virtual void DisableMenchiStart(){
	}
	public virtual void EnableMenchiStart(){
	}

	public virtual bool IsLocked(){
		return LockFlag;
	}
	
	public virtual void setEnableKoukouSpecialAttack(bool flag) {
	}
	
	public virtual bool isEnableKoukouSpecialAttack() {
		return false;
	}
}
