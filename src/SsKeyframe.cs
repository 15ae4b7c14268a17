/*
 * Declares one serializable keyframe class per value type: bool, int, float, point, palette,
 * colour blend, vertex, user data and sound. Each class closes the generic SsKeyFrameBase over its
 * type and adds no members.
 */
using UnityEngine;

[System.Serializable]
public class SsBoolKeyFrame : SsKeyFrameBase<bool>
{
}


[System.Serializable]
public class SsIntKeyFrame : SsKeyFrameBase<int>
{
}

[System.Serializable]
public class SsFloatKeyFrame : SsKeyFrameBase<float>
{
}

[System.Serializable]
public class SsPointKeyFrame : SsKeyFrameBase<SsPoint>
{
}

[System.Serializable]
public class SsPaletteKeyFrame : SsKeyFrameBase<SsPaletteKeyValue>
{
}

[System.Serializable]
public class SsColorBlendKeyFrame : SsKeyFrameBase<SsColorBlendKeyValue>
{
}

[System.Serializable]
public class SsVertexKeyFrame : SsKeyFrameBase<SsVertexKeyValue>
{
}

[System.Serializable]
public class SsUserDataKeyFrame : SsKeyFrameBase<SsUserDataKeyValue>
{
}

[System.Serializable]
public class SsSoundKeyFrame : SsKeyFrameBase<SsSoundKeyValue>
{
}
