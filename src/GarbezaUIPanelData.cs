/*
 * Tracks one UI layer's panel, found by the object name "Panel" plus the layer string, and caches
 * its anchor objects per Anchor value. GetAnchor finds anchors lazily and adds an anchor root from
 * a prefab when the panel has none. DestroyPanel removes empty anchors and destroys the panel once
 * no cached anchors remain. For the "3DGUI" layer, it destroys the panel only when the panel has
 * no children.
 */
using UnityEngine;
using System.Collections.Generic;

public class GarbezaUIPanelData
{
    /// <summary>
    /// Pairs a GameObject with a destroy flag; the list of these is exposed by ObjDataList and
    /// cleared when the panel is destroyed.
    /// </summary>
    public class ObjectData
    {
        public GameObject go;
        public bool destroy;

        public ObjectData(GameObject go, bool destroy)
        {
            this.go = go;
            this.destroy = destroy;
        }
    }

    GameObject m_panelObj;
    string m_layer;
    Dictionary<GarbezaUIValues.Anchor, GameObject> m_anchorDictionary;
    List<ObjectData> m_objDataList;

    public GarbezaUIPanelData(string layer)
    {
        m_layer = layer;
        m_panelObj = null;
        m_anchorDictionary = new Dictionary<GarbezaUIValues.Anchor,GameObject>();
        m_objDataList = new List<ObjectData>();
    }

    public List<ObjectData> ObjDataList
    {
        get { return m_objDataList; }
    }

    public GameObject GetPanel(bool bCreate = false)
    {
        if(m_panelObj == null)
        {
            // GameObject.Find sees only active objects, and the search repeats on each call while
            // no panel has been found.
            m_panelObj = GameObject.Find("Panel" + m_layer);
        }

        return(m_panelObj);
    }

    public void DestroyPanel()
    {
        bool bDestroy = false;

        if(m_layer == "3DGUI")
        {
            bDestroy = !GarbezaUIUtility.IsExistChildren(m_panelObj);
        }
        else
        {
            {
                // Checked DestroyAnchor removes only anchors with no children, so the panel
                // survives while any anchor holds content.
                foreach (GarbezaUIValues.Anchor side in System.Enum.GetValues(typeof(GarbezaUIValues.Anchor)))
                {
                    DestroyAnchor(side);
                }

                if (m_anchorDictionary.Count == 0)
                {
                    bDestroy = true;
                }
            }
        }

        if(bDestroy)
        {
            GarbezaUIUtility.SafeDestroy(m_panelObj);
            m_panelObj = null;
            m_objDataList.Clear();
        }
    }

    public GameObject GetAnchor(GarbezaUIValues.Anchor side)
    {
        GameObject retObj;

        if(IsExistAnchor(side))
        {
            retObj = m_anchorDictionary[side];
        }
        else
        {
            GameObject panel = GetPanel(true);
            UIAnchor[] anchorAry = panel.GetComponentsInChildren<UIAnchor>();
            // When the panel has no UIAnchor descendants, an anchor root is created from its
            // prefab and the search runs again.
            if(anchorAry.Length == 0)
            {
                GarbezaUIObject.CreateAnchorRoot("AnchorRoot", panel);
                anchorAry = panel.GetComponentsInChildren<UIAnchor>();
            }

            Transform findAnchor = null;
            foreach(UIAnchor anchor in anchorAry)
            {
                // Anchors match by the name "Anchor" followed by the enum name. An anchor that is
                // not found returns null and is not cached, so the next call searches again.
                if(anchor.name == "Anchor" + side)
                {
                    findAnchor = anchor.transform;
                    break;
                }
            }

            if(findAnchor != null)
            {
                retObj = findAnchor.gameObject;
                m_anchorDictionary.Add(side, retObj);
            }
            else
            {
                retObj = null;
            }
        }

        return retObj;
    }
    
    public bool IsExistAnchor(GarbezaUIValues.Anchor side)
    {
        bool ret = false;

        if(m_anchorDictionary != null)
        {
            ret = m_anchorDictionary.ContainsKey(side);
        }

        return ret;
    }

    bool DestroyAnchor(GarbezaUIValues.Anchor side, bool isCheckObj = true)
    {
        bool result = false;
        
        if(IsExistAnchor(side))
        {
            // With isCheckObj false the anchor is destroyed unconditionally; otherwise only when
            // it has no children. GetAnchor returns the cached object here.
            result = !isCheckObj;

            GameObject anchor = GetAnchor(side);

            if(!result)
            {
                if(anchor.transform.childCount == 0)
                {
                    result = true;
                }
            }

            if(result)
            {
                m_anchorDictionary.Remove(side);
                GarbezaUIUtility.SafeDestroy(anchor);
            }
        }

        return result;
    }
}
