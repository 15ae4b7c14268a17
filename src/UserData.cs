using System.Collections.Generic;

/// <summary>
/// ユーザーのデッキ情報クラス
/// </summary>
public class UserData
{
	//! フィールドメンバー
    //! 現在の選択デッキ番号
    private int					currentDeckNo;
    //! デッキデータ
	private DeckData			deck;


	/// <summary>
	/// コンストラクタ
	/// </summary>
	public UserData()
	{
		// The default deck number is 0. DeckData decides what GetDeck returns for that index.
		currentDeckNo		=	0;
		deck				=	new DeckData();
	}

	/// <summary>
	/// コンストラクタ
	/// <param name="deck">デッキデータクラス</param>
	/// <param name="currentDeckNo">現在選択中のデッキ番号</param>
	/// </summary>
	public UserData(DeckData deck, int currentDeckNo)
    {
		// The reference is stored as given, without a copy, so later changes to the caller's
		// DeckData show up here; null is not checked.
		this.deck					=	deck;
		this.currentDeckNo			=	currentDeckNo;
    }

	/// <summary>
	/// デッキ情報クラスの取得・設定
	/// </summary>
	public DeckData Deck
	{
		get { return this.deck; }
		set { this.deck = value; }
	}

	/// <summary>
	/// 現在の選択中のデッキ情報を取得する
	/// </summary>
	/// <returns>現在のデッキのキャラ情報</returns>
	public List<BasicCharacterData> GetCurrentDeck()
	{
		// Throws if deck is null, which can happen with the two-argument constructor or the
		// setter.
		return this.deck.GetDeck(currentDeckNo);
	}

	/// <summary>
	/// デッキの要素を設定する
	/// </summary>
	/// <param name='index'>
	/// デッキ番号
	/// </param>
	/// <param name='list'>
	/// デッキ内容
	/// </param>
	public void SetDeck(int index, List<BasicCharacterData> list)
	{
		this.deck.SetDeck(index, list);
	}

	/// <summary>
	/// 選択デッキ番号を取得・設定
	/// </summary>
	public int CurrentDeckNo
	{
		get { return this.currentDeckNo; }
		set { this.currentDeckNo = value; }
	}
}
