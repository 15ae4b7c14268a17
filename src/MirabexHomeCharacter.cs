/*
 * Lays up to three character card sprites over an SsSprite animation. Start fetches the parts
 * chara_1 to chara_3 and creates a card for each filled slot of the active deck, adding an effect
 * above rarity R once the card has loaded. Each frame, Update copies each part's position, scale,
 * priority-based depth and colour onto its card and shows the effect only at higher priorities.
 * DebugSetNextEffect steps the first card through attribute and rarity effect pairs.
 */
using UnityEngine;
using static Mirabex.Data;



/// <summary>
/// ホーム画面のキャラクタベース
/// </summary>
public class MirabexHomeCharacter : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
	{
		
		
		// Without an SsSprite no parts are fetched, and Update moves no cards.
		sprite = this.gameObject.GetComponent<SsSprite>();
		
		if( sprite != null )
		{
			partsChara1 = sprite.GetPart("chara_1");
			partsChara2 = sprite.GetPart("chara_2");
			partsChara3 = sprite.GetPart("chara_3");
		}
		
		// キャラクター生成
		if( UserDeck.get((DeckId)UserStatus.UsingDeckId).DeckFirstCharacter != null )
		{
			// Created at the origin with unit scale; Update then places it from chara_1.
			cardSprite1 = MirabexBundleCardSprite.CreateBundleCard("chara1", Vector3.zero, Vector3.one, this.gameObject);
			string ResId = ( Static.CharacterParamList.List[(CharaId)UserDeck.get((DeckId)UserStatus.UsingDeckId).DeckFirstCharacter.CharaId].ResourceId());
			// Every "C" in the resource ID becomes "card_"; for example, C012 becomes card_012.
			ResId = ResId.Replace("C", "card_");
			
			// The callback runs after the card loads and reads the deck again at that time.
			cardSprite1.SetCard( ResId, () => {
				// Relies on the RarityId order: only rarities above R get an effect.
				if(Static.CharacterParamList.List[(CharaId)UserDeck.get((DeckId)UserStatus.UsingDeckId).DeckFirstCharacter.CharaId].RarityId > RarityId.R)
				{
					cardSprite1.AddEffect(Static.CharacterParamList.List[(CharaId)UserDeck.get((DeckId)UserStatus.UsingDeckId).DeckFirstCharacter.CharaId].AttributeId , Static.CharacterParamList.List[(CharaId)UserDeck.get((DeckId)UserStatus.UsingDeckId).DeckFirstCharacter.CharaId].RarityId);
				}
			});
			
		}
		
		if( UserDeck.get((DeckId)UserStatus.UsingDeckId).DeckSecondCharacter != null )
		{
			// Same steps as the first slot, for the second slot.
			cardSprite2 = MirabexBundleCardSprite.CreateBundleCard("chara2", Vector3.zero, Vector3.one, this.gameObject);
			string ResId = ( Static.CharacterParamList.List[(CharaId)UserDeck.get((DeckId)UserStatus.UsingDeckId).DeckSecondCharacter.CharaId].ResourceId());
			ResId = ResId.Replace("C", "card_");
			
			cardSprite2.SetCard( ResId, () => {
				if(Static.CharacterParamList.List[(CharaId)UserDeck.get((DeckId)UserStatus.UsingDeckId).DeckSecondCharacter.CharaId].RarityId > RarityId.R)
				{
					cardSprite2.AddEffect(Static.CharacterParamList.List[(CharaId)UserDeck.get((DeckId)UserStatus.UsingDeckId).DeckSecondCharacter.CharaId].AttributeId , Static.CharacterParamList.List[(CharaId)UserDeck.get((DeckId)UserStatus.UsingDeckId).DeckSecondCharacter.CharaId].RarityId);
				}
			});
		}
		
		if( UserDeck.get((DeckId)UserStatus.UsingDeckId).DeckThirdCharacter != null )
		{
			// Same steps, for the third slot.
			cardSprite3 = MirabexBundleCardSprite.CreateBundleCard("chara3", Vector3.zero, Vector3.one, this.gameObject);
			string ResId = ( Static.CharacterParamList.List[(CharaId)UserDeck.get((DeckId)UserStatus.UsingDeckId).DeckThirdCharacter.CharaId].ResourceId());
			ResId = ResId.Replace("C", "card_");
			
			cardSprite3.SetCard( ResId, () => {
				if(Static.CharacterParamList.List[(CharaId)UserDeck.get((DeckId)UserStatus.UsingDeckId).DeckThirdCharacter.CharaId].RarityId > RarityId.R)
				{
					cardSprite3.AddEffect(Static.CharacterParamList.List[(CharaId)UserDeck.get((DeckId)UserStatus.UsingDeckId).DeckThirdCharacter.CharaId].AttributeId , Static.CharacterParamList.List[(CharaId)UserDeck.get((DeckId)UserStatus.UsingDeckId).DeckThirdCharacter.CharaId].RarityId);
				}
			});
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// A card follows its part only when both exist; empty deck slots are skipped.
		if( partsChara1 != null && cardSprite1 != null )
		{
			// Depth comes from priority: 0 gives -100 and 3 gives -250, so a higher priority moves
			// the card further to negative z.
			cardSprite1.transform.localPosition = new Vector3( partsChara1._pos.x, partsChara1._pos.y, -100 - (partsChara1._priority * 50) );
			// The part's scale, enlarged by 10 percent.
			cardSprite1.transform.localScale = new Vector3( partsChara1._scale.x * 1.1f, partsChara1._scale.y * 1.1f, 1.0f );

			// Only the first colour of the blend key at the current animation frame is applied.
			SsColorBlendKeyValue pV = partsChara1._res.PartsCol( (int)sprite._animeFrame );
			cardSprite1.SetColor( pV.Colors[0] );		
			
			// Effects show only for priority 3 and up.
			cardSprite1.ShowEffect( (partsChara1._priority <= 2 ) ? false : true);
		}

		if( partsChara2 != null && cardSprite2 != null )
		{
			cardSprite2.transform.localPosition = new Vector3( partsChara2._pos.x, partsChara2._pos.y, -100 - (partsChara2._priority * 50) );
			cardSprite2.transform.localScale = new Vector3( partsChara2._scale.x * 1.1f, partsChara2._scale.y * 1.1f, 1.0f );
	
			SsColorBlendKeyValue pV = partsChara2._res.PartsCol( (int)sprite._animeFrame );
			cardSprite2.SetColor( pV.Colors[0] );	
			
			cardSprite2.ShowEffect( (partsChara2._priority <= 2 ) ? false : true);
		}

		if( partsChara3 != null && cardSprite3 != null )
		{
			cardSprite3.transform.localPosition = new Vector3( partsChara3._pos.x, partsChara3._pos.y, -100 - (partsChara3._priority * 50) );
			cardSprite3.transform.localScale = new Vector3( partsChara3._scale.x * 1.1f, partsChara3._scale.y * 1.1f, 1.0f );
			
			SsColorBlendKeyValue pV = partsChara3._res.PartsCol( (int)sprite._animeFrame );
			cardSprite3.SetColor( pV.Colors[0] );	
			
			cardSprite3.ShowEffect( (partsChara3._priority <= 2 ) ? false : true);
		}
	}
	
	private void DebugSetNextEffect()
	{
		// Advances the attribute; at Max it wraps to none and moves to the next rarity, which
		// wraps from Max back to R. The none step removes the effect.
		debugAttrId = debugAttrId + 1;
		
		if(debugAttrId == AttributeId.Max)
		{
			debugAttrId = AttributeId.none;
			debugRareId = debugRareId + 1;
		
			if(debugRareId == RarityId.Max)
			{
				debugRareId = RarityId.R;					
			}
		}	
		
		
		if(debugAttrId == AttributeId.none)
		{
			cardSprite1.RemoveEffect();
		}
		else		
		{
			cardSprite1.AddEffect(debugAttrId, debugRareId);
		}
		
	}
	
	SsSprite sprite;
	SsPart partsChara1;
	SsPart partsChara2;
	SsPart partsChara3;
	MirabexBundleCardSprite cardSprite1;
	MirabexBundleCardSprite cardSprite2;
	MirabexBundleCardSprite cardSprite3;
	
	AttributeId debugAttrId;
	/// <summary>
	/// The debug cycle starts from rarity Rp.
	/// </summary>
	RarityId 	debugRareId = RarityId.Rp;
}
