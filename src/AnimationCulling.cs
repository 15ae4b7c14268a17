/*
 * Static helpers that set the legacy Animation culling type on a GameObject and on every
 * descendant, walking the hierarchy recursively. With BasedOnRenderers, the skinned mesh renderers
 * under the root are first set to update while offscreen.
 */
using UnityEngine;

public class AnimationCulling : MonoBehaviour
{
	//子を取得し、アニメーションの制御タイプを設定
	private static void GetChild(GameObject gameObject, AnimationCullingType type)
	{
		foreach(Transform child in gameObject.transform)
		{
			// A child's own descendants are handled before the child itself, so each node in the
			// subtree gets the type once.
			if(child.childCount > 0)
			{
				GetChild (child.gameObject , type);
			}
			SetCullingType (child.gameObject , type);
		}
	}

	//非描画時もアニメーションの更新
	static void SetUpdateWhenOffscreen(GameObject go, bool updateOffscreen)
	{
		SkinnedMeshRenderer[] renderers = go.GetComponentsInChildren<SkinnedMeshRenderer>();
		if (renderers == null) {
			return;
		}

		for (int i = 0; i < renderers.Length; ++i)
		{
			SkinnedMeshRenderer r = renderers [i];
			r.updateWhenOffscreen = updateOffscreen;
		}
	}

	//指定 gameObject　にアニメーションの制御タイプを設定
	public static void SetCullingType(GameObject go, AnimationCullingType type)
	{
		// Objects without an Animation component are skipped.
		if (go.animation != null) {
			go.animation.cullingType = type;
		}
	}

	//指定した root gameObjectの子オブジェクトにアニメーションの制御タイプを設定
	public static void SetCullingTypeAll(GameObject root, AnimationCullingType type)
	{
		if (type == AnimationCullingType.BasedOnRenderers) {
			SetUpdateWhenOffscreen (root , true);
		}
		
		if(root.transform.gameObject == root)
		{
			SetCullingType (root, type);
		}

		GetChild(root,type);
	}
}
