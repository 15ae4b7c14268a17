/*
 * Builds the player party for a battle from the current deck. Each deck entry becomes a body model
 * with a head and an optional accessory attached. It is scaled, placed and parented under the
 * battle screen. Start then gives every body its animation clips and exactly one controller type,
 * chosen by connection mode, and hands the finished list to UserModelManager. The list keeps deck
 * order, and index 0 is the one marked as host in both multiplayer modes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CharacterMaker : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		// Models must exist before animations and controllers can be attached. Photon multiplay is
		// checked before Bluetooth, so Photon wins when both report multiplay.
		var modelList = MakeModelList(UserDataManager.GetInstance().GetPlayerData().GetCurrentDeck());
        AddAnimation(modelList);
        if (Toolbox.PhotonConnector.IsMultiplay)
        {
            AddNtMultiPlayerController(modelList);
        }
        else if (Toolbox.BlueToothConnector.IsMultiplay)
        {
            AddMultiPlayerController(modelList);
        }
        else
        {
            AddPlayerController(modelList);
		}
        UserModelManager.GetInstance().SetPlayerModelList(modelList);
	}
	
	/// <summary>
	/// Loads one body and one head per deck entry. The prefab name is built from the special-model
	/// type, a two-digit id and, for non-special models only, a body-type suffix. The method needs
	/// at least four entries, because ElementAt(3) after the loop throws on a shorter deck.
	/// </summary>
	private List<CharacterModelBean> MakeModelList(List<BasicCharacterData> deck)
	{
		List<CharacterModelBean> ret = new List<CharacterModelBean>();
		for(int i=0 ; i < deck.Count ; i++)
		{
			GameObject body = Toolbox.ObjectManager.LoadAndTextureChange(string.Format("Body{0}{1:d2}{2}"
				, DataCharacterUtility.CharacterSpType(deck[i].ModelSp)
                , deck[i].BodyId
                , (DataCharacterUtility.IsCharacterSpType(deck[i].ModelSp) == true) ? string.Empty : DataCharacterUtility.CharacterBodyType(deck[i].BodyType)
			), deck[i].BodyColorTexture);	
			
			GameObject head = Toolbox.ObjectManager.LoadAndTextureChange(string.Format("Head{0}{1:d2}"
				, DataCharacterUtility.CharacterSpType(deck[i].ModelSp)
				, deck[i].HeadId
			), deck[i].HeadColorTexture);

            if (DataCharacterUtility.IsDownloadAccessory(deck[i].ModelAccessory))
            {
                GameObject acs = Toolbox.ObjectManager.CreateObject(string.Format("ModelAccessory{0:00}", DataCharacterUtility.DownloadAccessory(deck[i].ModelAccessory))) as GameObject;
                // The accessory is kept only if the head has a child named "acs" to mount it on;
                // otherwise it is destroyed.
                Transform accessoryTran = head.transform.FindChild("acs");

                if (accessoryTran != null)
                {
                    acs.transform.parent = accessoryTran;
					acs.transform.localPosition = Vector3.zero;
                }
                else
                {
                    DestroyObject(acs);
                }
            }

            // The head is mounted on this bone of the body's skeleton, so it moves and scales with
            // the body.
            Transform headPos = body.transform.FindChild("reference/root/spine/head");
			head.transform.parent = headPos; // attach head to body
			head.transform.localPosition = Vector3.zero;

			body.name = "Player"+i.ToString();
			// This spacing is provisional for the first four entries, which are moved to fixed
			// spots after the loop; any later entries keep x = i * -2.5.
			body.transform.position = new Vector3(i * -2.5f, 0.0f, 0.0f);
			body.tag = TagManager.GetInstance().GetTagName(Tag.Player);
			
			body.transform.rotation = Quaternion.Euler(0,180,0);

			// calculate way of scale #
			float useModelItemHeadScale = 1 / deck[i].BodyScale * deck[i].HeadScale;
			// Head local scale is HeadScale / BodyScale, so as a child of the body its world scale
			// equals HeadScale; for example, BodyScale 2 and HeadScale 1 give 0.5.
			body.transform.localScale = new Vector3(deck[i].BodyScale, deck[i].BodyScale, deck[i].BodyScale);
			head.transform.localScale = new Vector3(useModelItemHeadScale, useModelItemHeadScale, useModelItemHeadScale);
			
			Vector3 tempBodyScale			= body.transform.localScale;			
			Vector3 tempHeadScale			= head.transform.localScale;
			Vector3 BattleCharacterScale	= Toolbox.DebugManager.BattleCharacterScale;
			
			// character battle scale
			useModelItemHeadScale = 1 / deck[i].BodyScale * (deck[i].HeadScale * tempHeadScale.x);
			// The body is multiplied per axis by the debug BattleCharacterScale. The head is
			// recomputed from its current local scale: with BodyScale 2 and HeadScale 1 it becomes
			// 1 / 2 * (1 * 0.5) = 0.25.
			body.transform.localScale = new Vector3(tempBodyScale.x * BattleCharacterScale.x, tempBodyScale.y * BattleCharacterScale.y, tempBodyScale.z * BattleCharacterScale.z);
			head.transform.localScale = new Vector3(useModelItemHeadScale, useModelItemHeadScale, useModelItemHeadScale);
			

			// # calculate way of scale
			
			body.transform.parent = Container.ScreenBattle.transform;
			
			CharacterModelBean model = new CharacterModelBean(deck[i],body,head);

            var animationEffect = body.GetComponent<AnimationEffect>();
            if(animationEffect != null)
            {
               // Element is zero-based relative to AttributeId: AttributeId 1 maps to 0.
               animationEffect.Element = (int)deck[i].AttributeId -1;
            }

			ret.Add(model);
		}
		
		// Most Front
		CharacterModelBean player0 = ret.ElementAt(0);
		CharacterModelBean player1 = ret.ElementAt(1);
		CharacterModelBean player2 = ret.ElementAt(2);
		CharacterModelBean player3 = ret.ElementAt(3);
		
	    // These are final world positions for the first four members, stepping from x 1.5 to x
	    // -1.5 and from z 2.5 back to z 2.1.
	    player0.Body.transform.position = new Vector3(1.5f, 0.0f, 2.5f);
		player1.Body.transform.position = new Vector3(0.5f, 0.0f, 2.3f);
		player2.Body.transform.position = new Vector3(-0.5f, 0.0f, 2.2f);
		player3.Body.transform.position = new Vector3(-1.5f, 0.0f, 2.1f);
		
		return ret;
	}
	
	
	/// <summary>
	/// Gives each body and head a legacy Animation component, then adds every named body clip and
	/// head clip. The dictionary caches clips by name across all members, so each name is loaded
	/// once per call.
	/// </summary>
	private void AddAnimation(List<CharacterModelBean> list)
	{
		Dictionary<string, AnimationClip> dict = new Dictionary<string, AnimationClip>();
		foreach (CharacterModelBean bean in list)
		{
            BasicCharacterData data = bean.CharacterData;

            if (bean.Body.GetComponent<Animation>() == null)
            {
                bean.Body.AddComponent<Animation>();
            }

            if (bean.Head.GetComponent<Animation>() == null)
            {
                bean.Head.AddComponent<Animation>();
            }
   
            for (int i = 0; i < data.GetBodyAnimationNameNum(); ++i)
            {
                string key = data.GetBodyAnimationName((AnimationNamePlayerBody)i);
                if (!dict.ContainsKey(key))
                {
                    dict.Add(key, Toolbox.ObjectManager.CreateObject(key) as AnimationClip);
                }
                // A body clip that came back null is requested again right away, and again on each
                // later use of that name.
                if (dict[key] == null)
                {
                    dict[key] = Toolbox.ObjectManager.CreateObject(key) as AnimationClip;
                }
                bean.Body.animation.AddClip(dict[key], key);
            }

            for (int i = 0; i < data.GetHeadAnimationNameNum(); ++i)
            {
                string key = data.GetHeadAnimationName((AnimationNamePlayerHead)i);
                if (!dict.ContainsKey(key))
                {
                    dict.Add(key, Toolbox.ObjectManager.CreateObject(key) as AnimationClip);
                }

				// A head clip is added only when its name and loaded clip are non-null; otherwise
				// it is skipped without a retry.
				bool isAddAnim = true;
				if (bean == null || bean.Head == null || bean.Head.animation == null || key == null || dict[key] == null)
				{
					isAddAnim = false;
				}
				if (isAddAnim)
				{
					bean.Head.animation.AddClip(dict[key], key);
				}
            }
		}

	}
	
	private void  AddPlayerController(List<CharacterModelBean> list)
	{
		foreach (CharacterModelBean bean in list)
		{
			// Each body gets a single-player controller set up with its own deck data.
			PlayerController controller = bean.Body.AddComponent<PlayerController>();
			controller.SetCharacterParameter(bean.CharacterData);
		}
	}
	private void AddMultiPlayerController(List<CharacterModelBean> list)
	{
		for (int i = 0; i < list.Count; ++i)
		{
			CharacterModelBean bean = list[i];
			MultiPlayerController controller = bean.Body.AddComponent<MultiPlayerController>();
			controller.SetCharacterParameter(bean.CharacterData);
			// Only the first model in deck order is marked as host.
			if (i == 0) {controller.SetIsHost(true);}
		}
	}
    private void AddNtMultiPlayerController(List<CharacterModelBean> list)
    {
        for (int i = 0; i < list.Count; ++i)
        {
            CharacterModelBean bean = list[i];
            NetworkMultiPlayerController controller = bean.Body.AddComponent<NetworkMultiPlayerController>();
            controller.SetCharacterParameter(bean.CharacterData);
            // As in the Bluetooth path, only the first model in deck order is host.
            if (i == 0) { controller.SetIsHost(true); }
        }
    }
}
