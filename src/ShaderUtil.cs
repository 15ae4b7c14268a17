/*
 * Gathers renderer materials from scene hierarchies and edits them in bulk. Results come either as
 * bare Material lists or as MaterialShaderSet entries. Each entry keeps the object's name and, in
 * shader slot 0, the shader the material had when it was collected. AttachShader or
 * AttachShaderDictionary store alternate shaders in higher slots, and SetShader(list, index)
 * switches every material to the shader in that slot, so index 0 brings the collected one back.
 * Rim settings read by BaseRimInfo or BaseRimInfoList can be written back with SetRimInfo. The
 * Set, Change and Attach methods do nothing when handed a null list.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShaderUtil
{
    public static void Print(List<Material> aCon) {
        if (aCon == null) {
            return;
        }
        foreach (var iMat in aCon) {
        }
    }
    public static void Print(List<MaterialShaderSet> aCon) {
        if (aCon == null) {
            return;
        }
        foreach (var iMat in aCon) {
            if (iMat.mMat == null) {
                continue;
            }
            var iLog = iMat.mMat.name;
            for (var i = 0; i < 5; ++i) {
                if (iMat.mShader[i] != null) {
                    iLog += " m" + i + ": " + iMat.mShader[i].name;
                }
            }
        }
    }

    public static void PrintMaterialName(string aName) {
        var iCon = CollectMaterials(aName);
        foreach (var iMat in iCon) {
            if (iMat.shader != null) {
            }
        }
    }

    /// <summary>
    /// Switches each material's active shader to the one stored in slot aIndex, for example 1 after
    /// AttachShader(list, s, 1), or 0 to return to the shader it had when collected. A set keeps
    /// its current shader if it has no material or slot array, if its Count is not above aIndex, or
    /// if that slot is empty.
    /// </summary>
    public static void SetShader(List<MaterialShaderSet> aCon, int aIndex) {
        if (aCon == null) {
            return;
        }
        foreach (var iMat in aCon) {
            if (iMat.mMat == null) {
                continue;
            }
            if (iMat.mShader == null) {
                continue;
            }
            if (aIndex >= iMat.Count) {
                continue;
            }
            var iShader = iMat.mShader[aIndex];
            if (iShader == null) {
                continue;
            }
            iMat.mMat.shader = iShader;
        }
    }

    /// <summary>
    /// Sets the named colour property on the material of each entry in the list.
    /// </summary>
    public static void SetColor(string aName, List<MaterialShaderSet> aList, Color aColor) {
        if (aList == null) {
            return;
        }
        foreach (var iMat in aList) {
            iMat.mMat.SetColor(aName, aColor);
        }
    }
    public static void SetColor(string aName, List<Material> aList, Color aColor) {
        if (aList == null) {
            return;
        }
        foreach (var iMat in aList) {
            iMat.SetColor(aName, aColor);
        }
    }
    public static void SetFloat(string aName, List<MaterialShaderSet> aList, float aValue) {
        if (aList == null) {
            return;
        }
        foreach (var iMat in aList) {
            iMat.mMat.SetFloat(aName, aValue);
        }
    }
    /// <summary>
    /// Copies one rim colour, power and offset onto every material in the list, skipping entries
    /// without a material. A null aInfo leaves everything unchanged.
    /// </summary>
    public static void SetRimInfo(List<MaterialShaderSet> aList, ref MaterialRimInfo aInfo) {
        if (aList == null) {
            return;
        }
        if (aInfo == null) {
            return;
        }
        foreach (var iMat in aList) {
            if (iMat.mMat == null) {
                continue;
            }
            var iMaterial = iMat.mMat;
            iMaterial.SetColor("_RimColor", aInfo.mColor);
            iMaterial.SetFloat("_RimPower", aInfo.mPower);
            iMaterial.SetFloat("_RimOffset", aInfo.mOffset);
        }
    }
    /// <summary>
    /// Applies rim settings pairwise by index, so aInfo must line up with aList, as the list from
    /// BaseRimInfoList does; if the counts differ, nothing is written. Null entries on either side
    /// are skipped, so a material that had no _RimColor when read is left alone.
    /// </summary>
    public static void SetRimInfo(List<MaterialShaderSet> aList, ref List<MaterialRimInfo> aInfo) {
        if (aList == null) {
            return;
        }
        if (aInfo == null) {
            return;
        }
        if (aList.Count != aInfo.Count) {
            return;
        }
        for (int i = aList.Count, j = 0; j < i; ++j) {
            var iMat = aList[j];
            if (iMat.mMat == null) {
                continue;
            }
            var iInfo = aInfo[j];
            if (iInfo == null) {
                continue;
            }
            var iMaterial = iMat.mMat;
            iMaterial.SetColor("_RimColor", iInfo.mColor);
            iMaterial.SetFloat("_RimPower", iInfo.mPower);
            iMaterial.SetFloat("_RimOffset", iInfo.mOffset);
        }
    }
    public static void SetFloat(string aName, List<Material> aList, float aValue) {
        if (aList == null) {
            return;
        }
        foreach (var iMat in aList) {
            iMat.SetFloat(aName, aValue);
        }
    }
    public static void SetVector(string aName, List<MaterialShaderSet> aList, Vector4 aValue) {
        if (aList == null) {
            return;
        }
        foreach (var iMat in aList) {
            iMat.mMat.SetVector(aName, aValue);
        }
    }
    public static void SetTexture(string aName, List<MaterialShaderSet> aList, Texture aValue) {
        if (aList == null) {
            return;
        }
        foreach (var iMat in aList) {
            iMat.mMat.SetTexture(aName, aValue);
        }
    }
    public static void SetTexture(string aName, List<Material> aList, Texture aValue) {
        if (aList == null) {
            return;
        }
        foreach (var iMat in aList) {
            iMat.SetTexture(aName, aValue);
        }
    }
    public static void SetShader(List<Material> aList, Shader aShader) {
        if (aList == null) {
            return;
        }
        foreach (Material iMat in aList) {
            iMat.shader = aShader;
        }
    }
    /// <summary>
    /// Looks up each material's current shader name in aMap and replaces the shader when the key is
    /// present with a non-null value. For example, a map from "A" to shader B turns every material
    /// using "A" into B and leaves the rest as they are.
    /// </summary>
    public static void ChangeShader(List<Material> aList, Dictionary<string, Shader> aMap) {
        if (aList == null) {
            return;
        }
        if (aMap == null) {
            return;
        }
        foreach (Material iMat in aList) {
            string iName = iMat.shader != null ? iMat.shader.name : null;
            if (iName == null) {
                continue;
            }
            Shader iShader = null;
            if (aMap.TryGetValue(iName, out iShader) == false) {
                continue;
            }
            if (iShader != null) {
                iMat.shader = iShader;
            }
        }
    }
    /// <summary>
    /// FindObjectsOfType returns the active objects in the loaded scenes. Only roots, which have no
    /// parent, are walked, so each hierarchy is entered once from the top and the recursive helper
    /// reaches the children.
    /// </summary>
    public static List<Material> CollectAllMaterials() {
        var iObjects = Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
        var iCon = new List<Material>();
        foreach (var iObj in iObjects) {
            if (iObj.transform.parent == null) {
                _CollectMaterials(iObj, ref iCon);
            }
        }
        return (iCon);
    }
    /// <summary>
    /// An empty aName collects from every root, like CollectAllMaterials. Otherwise only the first
    /// object found with exactly that name, at any depth, is walked, and the loop stops there. A
    /// null or unmatched name gives an empty list.
    /// </summary>
    public static List<Material> CollectMaterials(string aName) {
        var iObjects = Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
        var iCon = new List<Material>();
        if (aName == string.Empty) {
            foreach (var iObj in iObjects) {
                if (iObj.transform.parent == null) {
                    _CollectMaterials(iObj, ref iCon);
                }
            }
        } else {
            foreach (var iObj in iObjects) {
                if (IsSameName(iObj, aName)) {
                    _CollectMaterials(iObj, ref iCon);
                    break;
                }
            }
        }
        return (iCon);
    }
    /// <summary>
    /// Adds the object's own renderer material first. For each child, it recurses when that child
    /// has children of its own and otherwise adds the child's material directly, skipping null
    /// materials.
    /// </summary>
    public static void CollectMaterials(GameObject aObj, ref List<Material> aList) {
        if (aObj.renderer != null) {
            var iMat = aObj.renderer.material;
            if (iMat != null) {
                aList.Add(iMat);
            }
        }
        foreach (Transform iTransform in aObj.transform) {
            if (0 < iTransform.childCount) {
                CollectMaterials(iTransform.gameObject, ref aList);
            } else if (iTransform.gameObject.renderer != null) {
                var iMat = iTransform.gameObject.renderer.material;
                if (iMat != null) {
                    aList.Add(iMat);
                }
            }
        }
    }
    /// <summary>
    /// Wraps one exclusion string in an array. A child whose name contains it is skipped together
    /// with everything below it, while a matching aObj only loses its own entry.
    /// </summary>
    public static void CollectMaterials(GameObject aObj, ref List<MaterialShaderSet> aList, string aExcludeName) {
        var aNames = new string[]{aExcludeName};
        _CollectMaterials(aObj, ref aList, aNames);
    }

    public static void CollectMaterials(GameObject aObj, ref List<MaterialShaderSet> aList, string[] aExcludeNames = null) {
        _CollectMaterials(aObj, ref aList, aExcludeNames);
    }
    /// <summary>
    /// Uses the same root-by-root walk as CollectAllMaterials, but wraps each material in a
    /// MaterialShaderSet and applies no exclusions.
    /// </summary>
    public static List<MaterialShaderSet> CollectAllMaterials2() {
        var iObjects = Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
        var iCon = new List<MaterialShaderSet>();
        foreach (var iObj in iObjects) {
            if (iObj.transform.parent == null) {
                _CollectMaterials(iObj, ref iCon);
            }
        }
        return (iCon);
    }
    /// <summary>
    /// MaterialShaderSet counterpart of CollectMaterials(string), with the same empty-name and
    /// first-match rules.
    /// </summary>
    public static List<MaterialShaderSet> CollectMaterials2(string aName) {
        var iObjects = Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
        var iCon = new List<MaterialShaderSet>();
        if (aName == string.Empty) {
            foreach (var iObj in iObjects) {
                if (iObj.transform.parent == null) {
                    _CollectMaterials(iObj, ref iCon);
                }
            }
        } else {
            foreach (var iObj in iObjects) {
                if (IsSameName(iObj, aName)) {
                    _CollectMaterials(iObj, ref iCon);
                    break;
                }
            }
        }
        return (iCon);
    }

    /// <summary>
    /// Performs the same name-based replacement as the Material overload on each set's material.
    /// Slot 0 still holds the shader from collection time, so SetShader(list, 0) undoes the change.
    /// </summary>
    public static void ChangeShader(List<MaterialShaderSet> aList, Dictionary<string, Shader> aMap) {
        if (aList == null) {
            return;
        }
        if (aMap == null) {
            return;
        }
        foreach (var iMat in aList) {
            if (iMat.mMat == null) {
                continue;
            }
            var iName = iMat.mMat.shader != null ? iMat.mMat.shader.name : null;
            if (iName == null) {
                continue;
            }
            Shader iShader = null;
            if (aMap.TryGetValue(iName, out iShader) == false) {
                continue;
            }
            if (iShader != null) {
                iMat.mMat.shader = iShader;
            }
        }
    }

    /// <summary>
    /// Stores the mapped shader in slot aShaderIndex instead of applying it, so SetShader can
    /// switch to it later. The index may not be 0 because that slot holds the collected shader. The
    /// asserts also expect the slot to be empty and below Count, so attaching twice to one index
    /// trips them.
    /// </summary>
    public static void AttachShaderDictionary(List<MaterialShaderSet> aList, Dictionary<string, Shader> aMap, int aShaderIndex) {
        if (aList == null) {
            return;
        }
        if (aMap == null) {
            return;
        }
        DebugUtility.Assert(aShaderIndex != 0);
        foreach (var iMat in aList) {
            if (iMat.mMat == null) {
                continue;
            }
            // The key is the material's current shader name, so if ChangeShader has already run,
            // the lookup uses the replacement's name.
            var iName = iMat.mMat.shader != null ? iMat.mMat.shader.name : null;
            if (iName == null) {
                continue;
            }
            Shader iShader = null;
            if (aMap.TryGetValue(iName, out iShader) == false) {
                continue;
            }
            if (iShader != null) {
                DebugUtility.Assert(iMat.mShader != null);
                DebugUtility.Assert(iMat.mShader[0] != null);
                DebugUtility.Assert(aShaderIndex < iMat.Count);
                DebugUtility.Assert(iMat.mShader[aShaderIndex] == null);
                iMat.mShader[aShaderIndex] = iShader;
            }
        }
    }

    /// <summary>
    /// Puts the same shader into slot aShaderIndex of every set whose material has a shader, under
    /// the same slot asserts as AttachShaderDictionary. A null aShader leaves the list untouched.
    /// </summary>
    public static void AttachShader(List<MaterialShaderSet> aList, Shader aShader, int aShaderIndex) {
        if (aList == null) {
            return;
        }
        if (aShader == null) {
            return;
        }
        DebugUtility.Assert(aShaderIndex != 0);
        foreach (var iMat in aList) {
            if (iMat.mMat == null) {
                continue;
            }
            var iName = iMat.mMat.shader != null ? iMat.mMat.shader.name : null;
            if (iName == null) {
                continue;
            }
            DebugUtility.Assert(iMat.mShader != null);
            DebugUtility.Assert(iMat.mShader[0] != null);
            DebugUtility.Assert(aShaderIndex < iMat.Count);
            DebugUtility.Assert(iMat.mShader[aShaderIndex] == null);
            iMat.mShader[aShaderIndex] = aShader;
        }
    }

    /// <summary>
    /// Removes sets whose recorded object name contains any exclusion string; for example,
    /// excluding "Shadow" drops a set named "Body_Shadow". Walking from the end keeps the indices
    /// of entries not yet visited stable while items are removed.
    /// </summary>
    public static void UpdateExclude(List<MaterialShaderSet> aList, string[] aExcludes) {
        if (aList == null) {
            return;
        }
        if (aExcludes == null) {
            return;
        }
        for (var i = aList.Count - 1; i >= 0; --i) {
            var iMat = aList[i];
            if (_IsExistIndexOfName(iMat.mName, ref aExcludes)) {
                aList.Remove(iMat);
            }
        }
    }


    /// <summary>
    /// Exact, case-sensitive comparison of the whole name.
    /// </summary>
    private static bool IsSameName(GameObject aGameObject, string aSameName) {
        return (aGameObject.name == aSameName);
    }
    /// <summary>
    /// Depth-first walk used by the root and name-based collectors: the object's own material comes
    /// first, then the children in transform order.
    /// </summary>
    private static void _CollectMaterials(GameObject aGameObject, ref List<Material> rOut) {
        if (aGameObject.renderer != null) {
            var iMat = aGameObject.renderer.material;
            rOut.Add(iMat);
        }
        foreach (Transform iTransform in aGameObject.transform) {
            if (0 < iTransform.childCount) {
                _CollectMaterials(iTransform.gameObject, ref rOut);
            }
            if (iTransform.gameObject.renderer != null) {
                var iMat = iTransform.gameObject.renderer.material;
                rOut.Add(iMat);
            }
        }
    }

    /// <summary>
    /// Substring test that returns true when aObjName contains any non-empty entry of aNames. A
    /// null array, or one holding only null or empty strings, matches nothing, which is how the
    /// default null exclusion list lets every object through.
    /// </summary>
    private static bool _IsExistIndexOfName(string aObjName, ref string[] aNames) {
        if (aNames == null) {
            return (false);
        }
        foreach (var iName in aNames) {
            if (iName == null || iName == string.Empty) {
                continue;
            }
            if (aObjName.IndexOf(iName) >= 0) {
                return (true);
            }
        }
        return (false);
    }
    /// <summary>
    /// Builds one MaterialShaderSet per renderer, holding the material, the object's name and the
    /// material's current shader in slot 0. A child whose name matches an exclusion is skipped with
    /// its whole subtree.
    /// </summary>
    private static void _CollectMaterials(GameObject aGameObject, ref List<MaterialShaderSet> rOut, string[] aExcludeNames = null) {
        if (aGameObject.renderer != null && _IsExistIndexOfName(aGameObject.name, ref aExcludeNames) == false) {
            // Reading renderer.material gives an instance owned by that renderer, so later edits
            // through the set affect only this object rather than every object sharing the asset.
            var iMat = aGameObject.renderer.material;
            var iSet = new MaterialShaderSet();
            iSet.mMat = iMat;
            iSet.mName = aGameObject.name;
            iSet.mShader[0] = iMat.shader;
            rOut.Add(iSet);
        }
        foreach (Transform iTransform in aGameObject.transform) {
            if (_IsExistIndexOfName(iTransform.gameObject.name, ref aExcludeNames)) {
                continue;
            }
            if (0 < iTransform.childCount) {
                // The recursive call passes the exclusions on, so names are filtered at every
                // level.
                _CollectMaterials(iTransform.gameObject, ref rOut, aExcludeNames);
            }
            if (iTransform.gameObject.renderer != null) {
                var iMat = iTransform.gameObject.renderer.material;
                var iSet = new MaterialShaderSet();
                iSet.mMat = iMat;
                iSet.mName = iTransform.gameObject.name;
                iSet.mShader[0] = iMat.shader;
                rOut.Add(iSet);
            }
        }
    }

    /// <summary>
    /// Returns rim settings from the first material that has _RimColor, or null when none does or
    /// the list is null. _RimPower and _RimOffset are read from that material without a HasProperty
    /// check of their own.
    /// </summary>
    public static MaterialRimInfo BaseRimInfo(ref List<MaterialShaderSet> aList) {
        if (aList == null) {
            return (null);
        }
        foreach (var iMat in aList) {
            if (iMat.mMat == null) {
                continue;
            }
            Material iMaterial = iMat.mMat;
            if (iMaterial.HasProperty("_RimColor")) {
                var iInfo = new MaterialRimInfo();
                iInfo.mColor = iMaterial.GetColor("_RimColor");
                iInfo.mPower = iMaterial.GetFloat("_RimPower");
                iInfo.mOffset = iMaterial.GetFloat("_RimOffset");
                return (iInfo);
            }
        }
        return (null);
    }
    /// <summary>
    /// Returns one entry per set, in list order, with null for sets lacking a material or
    /// _RimColor, so the result can go straight to SetRimInfo; for example, three sets where only
    /// the middle one lacks _RimColor give [info, null, info]. If no set yields info, the result is
    /// null rather than a list of nulls.
    /// </summary>
    public static List<MaterialRimInfo> BaseRimInfoList(ref List<MaterialShaderSet> aList) {
        if (aList == null) {
            return (null);
        }
        var iCon = new List<MaterialRimInfo>();
        var iCount = 0;
        foreach (var iMat in aList) {
            if (iMat.mMat == null) {
                iCon.Add(null);
                continue;
            }
            Material iMaterial = iMat.mMat;
            if (iMaterial.HasProperty("_RimColor") == false) {
                iCon.Add(null);
                continue;
            }
            var iInfo = new MaterialRimInfo();
            iInfo.mColor = iMaterial.GetColor("_RimColor");
            iInfo.mPower = iMaterial.GetFloat("_RimPower");
            iInfo.mOffset = iMaterial.GetFloat("_RimOffset");
            iCon.Add(iInfo);
            ++iCount;
        }
        return (iCount != 0 ? iCon : null);
    }
}
