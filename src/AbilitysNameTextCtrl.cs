/*
 * Cycles this UILabel through the ability names given to setAbilityNames, showing each one for 120
 * frames while the child label charaAbilitysnum shows its 1-based position as "n/total". Each name
 * slides in from the right while fading in, holds at x = -10, then slides left while fading out.
 * After delAbilityNames, both labels are blank.
 */
using UnityEngine;

public class AbilitysNameTextCtrl : MonoBehaviour {
    
	public string[] abilitynames ;
	int cooltime ;
	int cooltimespan = 120 ;
	int nowcount = 1 ;
	GameObject charaAbilitysnum ;
	void Start () {
	
		charaAbilitysnum = transform.FindChild("charaAbilitysnum").gameObject;

	}

	public void setAbilityNames(string[] names) {
	
		abilitynames = new string[names.Length];
		abilitynames = names ;
		nowcount = 1 ;
		cooltime = cooltimespan ;
	}
	
	public void delAbilityNames() {
	
		abilitynames = null ;
		nowcount = 1 ;
		cooltime = cooltimespan ;
	}
	
	// Update is called once per frame
	void Update () {
	
		if(abilitynames != null) {
			cooltime -- ;
			if(cooltime < 1) {
	
				nowcount ++ ;
				if(nowcount > abilitynames.Length) {
					nowcount = 1 ;
				}
				
				cooltime = cooltimespan ;
			}
			
			gameObject.GetComponent<UILabel>().text = abilitynames[nowcount -1] ;
			gameObject.GetComponent<UILabel>().fontSize = 18 ;
			charaAbilitysnum.GetComponent<UILabel>().text = nowcount + "/" + abilitynames.Length + " " ;
			
			// Countdown values 119 to 111 form the entry phase. For example, at 115 the label sits
			// at x = -10 + 5*10 = 40 with alpha = (120-115)*0.1 = 0.5.
			if(cooltime - 110 > 0) {
				transform.localPosition = new Vector3(-10+(cooltime - 110)*10 , 40 , -4) ;
				gameObject.GetComponent<UILabel>().alpha = (cooltimespan - cooltime) * 0.1f ;
			}
			else if(cooltime < 10) {
				transform.localPosition = new Vector3(-10-(10 - cooltime)*10 , 40 , -4) ;			
				gameObject.GetComponent<UILabel>().alpha = (cooltime) * 0.1f ;
			}
			else {
				transform.localPosition = new Vector3(-10 , 40 , -4) ;
				gameObject.GetComponent<UILabel>().alpha = 1 ;
			}
		}
		else {
			
			gameObject.GetComponent<UILabel>().text = string.Empty ;
			charaAbilitysnum.GetComponent<UILabel>().text = string.Empty ;
		}
		
		
	}
}
