/*
 * Groups GameObjects under names set in the inspector. ObjectEnable activates every object of the
 * first group whose name matches exactly, and GetPattern returns that first matching group or
 * null. Neither method deactivates anything.
 */
using UnityEngine;

[System.Serializable]
public class OnPattern
{
    [SerializeField]
    public string PatternName;
    [SerializeField]
    public GameObject[] Object;
}

[System.Serializable]
public class ObjectPatterner : MonoBehaviour 
{
    public OnPattern[] Pattern;

    public void ObjectEnable(string pattern)
    {
        foreach (OnPattern p in Pattern)
        {
            if(p.PatternName.Equals(pattern))
            {
                foreach (GameObject obj in p.Object)
                {
                    obj.SetActive(true);
                }
                // With duplicate names, only the first group is used.
                break;
            }
        }
    }

    public OnPattern GetPattern(string pattern)
    {
        foreach (OnPattern p in Pattern)
        {
            if(p.PatternName.Equals(pattern))
            {
                return p;
            }
        }

        return null;
    }
}
