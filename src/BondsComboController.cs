/*
 * Tracks the distinct names hit in one combo and turns their count into an attack multiplier, an
 * effect and a text banner. Initialize must run first, because it fills the multiplier and
 * duration lists and fetches the three effect objects from Container. Each level's effect is
 * hidden again by a timed coroutine that is started by name. Every show call first stops all three
 * timers and hides all three effects, so only the latest level is visible.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BondsComboController : MonoBehaviour
{
    private GameObject player;
    private GameObject bonds1st;
    private GameObject bonds2nd;
    private GameObject bonds3rd;
    /// <summary>
    /// Maps each hit name to 1, so the total combo is the number of distinct names added since the
    /// last reset.
    /// </summary>
    private Dictionary<string, int> hittedDictionary = new Dictionary<string, int>();
    private List<float> compList = new List<float>();
    private List<float> effectTimeList = new List<float>();
    private string preText = "攻撃力";
    private string sufText = "倍!!";
    
    public void Initialize(GameObject player)
    {
        this.player = player;
        Init();
    }

    /// <summary>
    /// Index i of compList is the multiplier for combo level i+1, and index i of effectTimeList is
    /// how many seconds that level's effect stays on.
    /// </summary>
    private void Init()
    {
        // 最大3にする
        compList.Add(1.2f);
        compList.Add(1.5f);
        compList.Add(2.0f);
        
        effectTimeList.Add(0.5f);
        effectTimeList.Add(2.0f);
        effectTimeList.Add(1.8f);
        bonds1st = Container.Bonds1stEffect;
        bonds2nd = Container.Bonds2ndEffect;
        bonds3rd = Container.Bonds3rdEffect;
    }
    
    /// <summary>
    /// Returns true only the first time a name is added; repeats leave the count unchanged.
    /// </summary>
    public bool AddCombo(string name)
    {
        if (!hittedDictionary.ContainsKey(name))
        {
            hittedDictionary.Add(name, 1);
            return true;
        }
        
        return false;
    }
    
    public bool IsAlreadyAdded(string name)
    {
        return hittedDictionary.ContainsKey(name);
    }
    
    public int GetTotalCombo()
    {
        int rtnNum = 0;
        foreach (KeyValuePair<string, int> pair in hittedDictionary)
        {
            rtnNum += pair.Value;
        }

        return rtnNum;
    }

    public void ResetCombo()
    {
        hittedDictionary = new Dictionary<string, int>();
    }

    /// <summary>
    /// A count of zero or one gives 1.2, two gives 1.5, and three or more gives 2.0.
    /// </summary>
    public float GetComboPower()
    {
        int comboNum = GetTotalCombo();
        if (comboNum > compList.Count)
        {
            return compList[compList.Count-1];
        }
        else if (comboNum == 0)
        {
            return compList[0];
        }

        return compList[comboNum - 1];
    }

    /// <summary>
    /// With no combo the attack is returned unchanged; otherwise the product is truncated, so an
    /// attack of 105 at two combos gives 157.5 and returns 157.
    /// </summary>
    public int GetComboAttackPower(int attack)
    {
        if (GetTotalCombo() == 0)
        {
            return attack;
        }

        float comboPower = GetComboPower();
        float rtnPower = attack * comboPower;
        return (int)rtnPower;
    }
    /// <summary>
    /// Same rule as the int overload, but the product is not truncated.
    /// </summary>
    public float GetComboAttackPower(float attack)
    {
        if (GetTotalCombo() == 0)
        {
            return attack;
        }

        float comboPower = GetComboPower();
        return attack * comboPower;
    }

    public void ShowBondsEffect()
    {
        SetInactiveBondsEffect();
        int lvNum = GetTotalCombo();
        // Counts above 3 share the level-3 effect, and a count of 0 shows nothing once the effects
        // are hidden.
        if (lvNum > 3)
        {
            lvNum = 3;
        }

        if (lvNum == 1)
        {
        	BattleAudioManager.Play (BattleAudioManager.BattleSE.BondsCombo1);
            // The effect is parented to the player with zero local offset and rotation, so it
            // follows the player while it is active.
            bonds1st.transform.parent = player.transform;
            bonds1st.transform.localPosition = Vector3.zero;
            bonds1st.transform.localRotation = Quaternion.identity;
            bonds1st.SetActive(true);
            StartCoroutine("SetInactiveBonds1stEffect");
        }
        else if (lvNum == 2)
        {
        	// Moving up a level stops the previous level's sound before the new one plays.
        	BattleAudioManager.Stop (BattleAudioManager.BattleSE.BondsCombo1);
        	BattleAudioManager.Play (BattleAudioManager.BattleSE.BondsCombo2);
            bonds2nd.transform.parent = player.transform;
            bonds2nd.transform.localPosition = Vector3.zero;
            bonds2nd.transform.localRotation = Quaternion.identity;
            bonds2nd.SetActive(true);
            StartCoroutine("SetInactiveBonds2ndEffect");
        }
        else if (lvNum == 3)
        {
        	BattleAudioManager.Stop (BattleAudioManager.BattleSE.BondsCombo2);
        	BattleAudioManager.Play (BattleAudioManager.BattleSE.BondsCombo3);
            bonds3rd.transform.parent = player.transform;
            bonds3rd.transform.localPosition = Vector3.zero;
            bonds3rd.transform.localRotation = Quaternion.identity;
            bonds3rd.SetActive(true);
            StartCoroutine("SetInactiveBonds3rdEffect");
        }
    }

	/// <summary>
	/// Places the effect at a fixed world position and plays no sound, unlike the overload that
	/// attaches it to the player.
	/// </summary>
	public void ShowBondsEffect(Vector3 position){
		SetInactiveBondsEffect();
		int lvNum = GetTotalCombo();
		if (lvNum > 3)
		{
			lvNum = 3;
		}
		if (lvNum == 1)
		{
			bonds1st.transform.position = position;
			bonds1st.SetActive(true);
			StartCoroutine("SetInactiveBonds1stEffect");
		}
		else if (lvNum == 2)
		{
			bonds2nd.transform.position = position;
			bonds2nd.SetActive(true);
			StartCoroutine("SetInactiveBonds2ndEffect");
		}
		else if (lvNum == 3)
		{
			bonds3rd.transform.position = position;
			bonds3rd.SetActive(true);
			StartCoroutine("SetInactiveBonds3rdEffect");
		}	
	}
    /// <summary>
    /// The timers are stopped by the same names used to start them, so a timer from an earlier call
    /// does not hide a newly shown effect too soon.
    /// </summary>
    private void SetInactiveBondsEffect()
    {
        if (bonds1st.activeSelf)
        {
            bonds1st.SetActive(false);
        }
        StopCoroutine("SetInactiveBonds1stEffect");
        if (bonds2nd.activeSelf)
        {
            bonds2nd.SetActive(false);
        }
        StopCoroutine("SetInactiveBonds2ndEffect");
        if (bonds3rd.activeSelf)
        {
            bonds3rd.SetActive(false);
        }
        StopCoroutine("SetInactiveBonds3rdEffect");
    }

    IEnumerator SetInactiveBonds1stEffect()
    {
        yield return new WaitForSeconds(effectTimeList[0]);
        bonds1st.SetActive(false);
    }
    IEnumerator SetInactiveBonds2ndEffect()
    {
        yield return new WaitForSeconds(effectTimeList[1]);
        bonds2nd.SetActive(false);
    }
    IEnumerator SetInactiveBonds3rdEffect()
    {
        yield return new WaitForSeconds(effectTimeList[2]);
        bonds3rd.SetActive(false);
    }

    public void ShowBondsComboText()
    {
        // Stopping the pending hide first keeps the banner up for a full two seconds after the
        // latest call; when there is no ScreenBattle instance, only the timer restarts.
        StopCoroutine("HideBondsComboTextProc");
        if (ScreenBattle.Instance)
        {
            ScreenBattle.Instance.HideFirendComboText();
            // The multiplier is placed between the prefix and suffix fields, so a power of 1.5
            // appears as the prefix, then 1.5, then the suffix.
            string comboText = preText + GetComboPower() + sufText;
            ScreenBattle.Instance.ShowFriendComboText(comboText);
        }
        StartCoroutine("HideBondsComboTextProc");
    }

    IEnumerator HideBondsComboTextProc()
    {
        yield return new WaitForSeconds(2.0f);
        
        if (ScreenBattle.Instance)
        {
            ScreenBattle.Instance.HideFirendComboText();
        }
    }

}
