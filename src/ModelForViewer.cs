/*
 * Holds the viewer's model instance and steps it through its animations. CreateModel instantiates
 * the model under this object, builds the motion list from its animation states, and seeds
 * ResourceTable's battle motion sets. NextMotion, ReplayMotion and PlayMotionSet play from the
 * battle set for the current weapon type when a player model has a weapon, and from the plain list
 * otherwise. NextMotionSet cycles through the resource manager's motion bundles. Once a bundle
 * loads, SetMotion replaces clips on matching Animation components and rebuilds the same lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModelForViewer : MonoBehaviour
{
	private GameObject mModel = null;
	private List<string> mMotionList;
	private int mMotionNum = 0;
	/// <summary>
	/// -1 means no list motion has been chosen yet, so ReplayMotion plays the model's default clip
	/// instead.
	/// </summary>
	private int mPlayMotionIndex = -1;
	/// <summary>
	/// Position within the battle set for the current weapon type, kept apart from mPlayMotionIndex
	/// so each mode keeps its own place.
	/// </summary>
	private int playBattleMotionIndex = 0;
	private int mMotionBundleIndex = 0;

	public ModelForViewer()
	{

	}

	void Start()
	{
		
	}
	
	void Update()
	{
		
	}

	public GameObject GetModel()
	{
		return mModel;
	}

	public void CreateModel(GameObject modelObject)
	{
		mModel = (GameObject)GameObject.Instantiate(modelObject);
		mModel.AddComponent("ModelViewerMotionEffectDummy");
		mModel.transform.parent = transform;
		transform.position = new Vector3(0.0f, 0.0f, 0.0f);
		mModel.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
		
		if (ModelViewerUtil.IsPlayer())
		{
			ModelViewerUtil.SetMotion(mModel);
		}

		mMotionList = new List<string>();
		int counter = 0;
		// For player models only state names containing m are listed; all states are listed
		// otherwise, so counter always equals mMotionList.Count.
		foreach (AnimationState state in mModel.animation)
		{
			if (ModelViewerUtil.IsPlayer())
			{
				if (state.name.IndexOf("m") >= 0)
				{
					mMotionList.Add(state.name);
					counter += 1;
				}
			}
			else
			{
				mMotionList.Add(state.name);
				counter += 1;
			}
		}
		mMotionNum = counter;
		mPlayMotionIndex = -1;
		
		if ((mMotionNum > 0)
		    && (mModel != null)
		    && (mModel.animation != null)
		    && (mModel.animation.clip != null)
		    )
		{
			SetMotionName(mModel.animation.clip.name);
		}
		
		gameObject.AddComponent<AttachBillBoardY>();

		// The battle set is cleared for every model but rebuilt only for players, leaving it empty
		// for other models.
		ResourceTable.ClearPlayerBattleMotionSet();
		if (ModelViewerUtil.IsPlayer())
		{
			ResourceTable.CreatePlayerBattleMotionSet(mMotionList);
			ModeChange.Create(mModel);
		}
	}

	/// <summary>
	/// Does nothing unless the clip exists on the model; a zero-length CrossFade switches at once,
	/// then the GUI name is updated.
	/// </summary>
	private void PlayMotion(string motion)
	{
		if (motion == null)
		{
			return ;
		}
		if (mModel == null)
		{
			return ;
		}
		if (mModel.animation == null)
		{
			return ;
		}
		if (mModel.animation.GetClip(motion) == null)
		{
			return ;
		}
		mModel.animation.CrossFade(motion, 0.0f);
		SetMotionName(motion);
	}

	private void PlayDefaultMotion()
	{
		if (mModel == null)
		{
			return ;
		}
		if (mModel.animation == null)
		{
			return ;
		}
		if (mModel.animation.clip == null)
		{
			return ;
		}
		if (mModel.animation.clip.name == null)
		{
			return ;
		}
		PlayMotion(mModel.animation.clip.name);
	}

	private void NextMotion(bool reverse)
	{
		if (mMotionNum <= 0)
		{
			return ;
		}

		if (ModelViewerUtil.IsPlayer() && ModelViewerUtil.EnableWeapon())
		{
			ResourceTable.MotionType type = ModelViewerUtil.GetWeaponType();
			int num = ResourceTable.GetPlayerBattleMotionSetNum(type);
			// Wraps in both directions; with num 3, reverse from 0 gives 2 and forward from 2
			// gives 0.
			if (reverse)
			{
				playBattleMotionIndex -= 1;
				if (playBattleMotionIndex < 0)
				{
					playBattleMotionIndex = num - 1;
				}
			}
			else
			{
				playBattleMotionIndex += 1;
				if (playBattleMotionIndex >= num)
				{
					playBattleMotionIndex = 0;
				}
			}
			
			if (num == 0)
			{
				return ;
			}
			string motion = ResourceTable.GetPlayerBattleMotionSet(type, playBattleMotionIndex);
			PlayMotion(motion);
		}
		else
		{
			if (reverse)
			{
				mPlayMotionIndex -= 1;
				if (mPlayMotionIndex < 0)
				{
					mPlayMotionIndex = mMotionNum - 1;
				}
			}
			else
			{
				mPlayMotionIndex += 1;
				if (mPlayMotionIndex >= mMotionNum)
				{
					mPlayMotionIndex = 0;
				}
			}
			PlayMotion(mMotionList[mPlayMotionIndex]);
		}
	}

	private void SetMotionName(string name)
	{
		GameObject viewer = GameObject.Find("ModelViewerGUI(Clone)");
		if (viewer)
		{
			viewer.GetComponent<ModelViewerGUI>().SetMotionName(name);
			if (Toolbox.DebugManager != null)
			{
				Toolbox.DebugManager.LogBuffer("Motion : " + name);
			}
		}
	}

	private void SetMotionBundleName(string name)
	{
		GameObject viewer = GameObject.Find("ModelViewerGUI(Clone)");
		if (viewer)
		{
			viewer.GetComponent<ModelViewerGUI>().SetMotionBundleName(name);
			if (Toolbox.DebugManager != null)
			{
				Toolbox.DebugManager.LogBuffer("MotionBundle : " + name);
			}
		}
	}

	private void Replay(string motion)
	{
		if (motion == null)
		{
			return ;
		}
		if (mModel == null)
		{
			return ;
		}
		if (mModel.animation == null)
		{
			return ;
		}
		if (mModel.animation.GetClip(motion) == null)
		{
			return ;
		}
		// Stop then Play restarts the clip from its beginning, unlike PlayMotion's CrossFade, and
		// leaves the shown motion name unchanged.
		mModel.animation.Stop();
		mModel.animation.Play(motion);
	}

	private void ReplayMotion()
	{
		if (ModelViewerUtil.IsPlayer() && ModelViewerUtil.EnableWeapon())
		{
			ResourceTable.MotionType type = ModelViewerUtil.GetWeaponType();
			string motion = ResourceTable.GetPlayerBattleMotionSet(type, playBattleMotionIndex);
			Replay(motion);
		}
		else
		{
			if (mPlayMotionIndex == -1)
			{
				PlayDefaultMotion();
			}
			else
			{
				Replay(mMotionList[mPlayMotionIndex]);
			}
		}
	}

	private void PlayMotionSet()
	{
		if (ModelViewerUtil.IsPlayer() && ModelViewerUtil.EnableWeapon())
		{
			// With a weapon, the set is restarted only when the weapon type has changed; otherwise
			// the current battle motion keeps playing.
			if (!ModelViewerUtil.IsChangeWeaponType())
			{
				return ;
			}
			playBattleMotionIndex = 0;
			ResourceTable.MotionType type = ModelViewerUtil.GetWeaponType();
			int num = ResourceTable.GetPlayerBattleMotionSetNum(type);
			if (num == 0)
			{
				return ;
			}
			string motion = ResourceTable.GetPlayerBattleMotionSet(type, playBattleMotionIndex);
			PlayMotion(motion);
		}
		else
		{
			mPlayMotionIndex = -1;
			playBattleMotionIndex = 0;
			PlayDefaultMotion();
		}
	}

	public void NextMotionSet()
	{
		GameObject res = GameObject.Find("ModelResourceManager(Clone)");
		if (res == null)
		{
			return ;
		}
		ModelResoueceManager com = res.GetComponent<ModelResoueceManager>();
		if (com == null)
		{
			return ;
		}
		
		// Does nothing unless the manager's IsWait returns true.
		if (!com.IsWait())
		{
			return ;
		}

		int num = com.GetMotionBundleCount();
		if (num == 0)
		{
			return ;
		}
		
		// The index advances before loading, so the first call loads bundle 1. With 3 bundles it
		// runs 1, 2, 0, 1, and ResetMotionSet sets it back to 0.
		mMotionBundleIndex = mMotionBundleIndex + 1 >= num ? 0 : mMotionBundleIndex + 1;
		string name = com.GetMotionBundleName(mMotionBundleIndex);
		if (name == string.Empty)
		{
			return ;
		}
		
		SetMotionBundleName(name);
		
		GarbezaAssetBundleLoader commonBundleLoader = GarbezaAssetBundleLoader.GetBundleLoader();
		if (commonBundleLoader == null)
		{
			return ;
		}
		// SetMotion runs as the loader's callback once the bundle is available.
		commonBundleLoader.LoadBundleObject(name, SetMotion, ".bytes");
	}

	public void ResetMotionSet()
	{
		mMotionBundleIndex = 0;
		SetMotionBundleName(string.Empty);
	}

	private void SetMotion(AssetBundleHandle handle)
	{
		Object[] objects = handle.AssetBundle.LoadAll();
		
		GameObject model = GameObject.Find("ModelForViewer(Clone)");
		if (model != null)
		{
			mMotionList.Clear();
			int counter = 0;
			Animation[] anims = model.GetComponentsInChildren<Animation>();
			foreach (Animation anim in anims)
			{
				// Only Animation components whose object name starts with b receive the new clips.
				// Existing clip names are gathered into a list first, so none are removed while
				// the animation is being enumerated.
				if (!(anim.name.StartsWith("b")))
				{
					continue;
				}

				anim.Stop();
				List<string> removeClips = new List<string>();
				foreach (AnimationState state in anim.animation)
				{
					removeClips.Add(state.name);
				}
				foreach (string removeClip in removeClips)
				{
					anim.RemoveClip(removeClip);
				}
				
				// Clips are added for each matching component, so the list grows once per clip per
				// component; two components and 4 clips give 8 entries.
				foreach (Object o in objects)
				{
					if (o.GetType() != typeof(AnimationClip))
					{
						continue;
					}
					anim.AddClip((AnimationClip)o, o.name);
					mMotionList.Add(o.name);
					counter += 1;
				}
				// Uses the first AnimationClip in the bundle as the default clip, or none if the
				// bundle holds no clip.
				anim.clip = System.Array.Find(objects, x => x is AnimationClip) as AnimationClip;
			}

			mMotionNum = counter;
			mPlayMotionIndex = -1;
			
			if ((mMotionNum > 0)
			    && (mModel != null)
			    && (mModel.animation != null)
			    && (mModel.animation.clip != null)
			    )
			{
				SetMotionName(mModel.animation.clip.name);
			}
			
			ResourceTable.ClearPlayerBattleMotionSet();
			if (ModelViewerUtil.IsPlayer())
			{
				ResourceTable.CreatePlayerBattleMotionSet(mMotionList);
			}

			// Runs last so playback draws on the rebuilt list and battle sets.
			PlayMotionSet();
		}
	}
}
