using UnityEngine;

/// <summary>
/// マルチプレイ情報保持クラス.
/// </summary>
public class MatchingData<Type>
{	
        /// <summary>
        /// Peer ID.
        /// </summary>
        public string PeerId {
            get;
            set;
        }
        /// <summary>
        /// User ID.
        /// </summary>
        public string UserId {
            get;
            set;
        }
        /// <summary>
        /// User Name.
        /// </summary>
        public string UserName {
            get;
            set;
        }

        /// <summary>
        /// キャラ情報その1.
        /// </summary>
        public Type Character1 {
            get;
            set;
        }

        /// <summary>
        /// キャラ情報その2.
        /// </summary>
        public Type Character2 {
            get;
            set;
        }

        /// <summary>
        /// 接続可能・不可能 T-OK F-NG.
        /// </summary>
        public bool Connection {
            get;
            set;
        }

        /// <summary>
        /// スロット番号.
        /// </summary>
        public int SlotId {
            get;
            set;
        }
		
        /// <summary>
        /// プレイヤー番号.
        /// </summary>
        public int PlayerNumber {
            get;
            set;
        }			
		
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public MatchingData()
        {
        }

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="peerId"></param>
        /// <param name="userId"></param>
        /// <param name="userName"></param>
        /// <param name="character1"></param>
        /// <param name="character2"></param>
        /// <param name="connection"></param>
        /// <param name="slotId"></param>
        /// <param name="playerNumber"></param>
        public MatchingData(string peerId,
			string userId, string userName,
			Type character1, Type character2, bool connection, int slotId, int playerNumber)
        {
            // Both constructors set every field through SetData, so it stays the only place
            // assigning them all.
            this.SetData(peerId, userId, userName, character1, character2, connection, slotId, playerNumber);
        }
		
		/// <summary>
        /// 情報をセット.
        /// </summary>
        /// <param name="peerId"></param>
        /// <param name="userId"></param>
        /// <param name="userName"></param>
        /// <param name="character1"></param>
        /// <param name="character2"></param>
        /// <param name="connection"></param>
        /// <param name="slotId"></param>
        /// <param name="playerNumber"></param>
        public void SetData(string peerId,
			string userId, string userName,
			Type character1, Type character2, bool connection, int slotId, int playerNumber)
        {
            this.PeerId = peerId;
            this.UserId = userId;
            this.UserName = userName;
            this.Character1 = character1;
            this.Character2 = character2;
            this.Connection = connection;
            this.SlotId = slotId;
            this.PlayerNumber = playerNumber;
        }
        
		/// <summary>
		/// 初期化済みかどうか.
		/// </summary>
		/// <returns>true=初期化済み・false=初期化されていない.</returns>
        public bool IsInit()
        {
            // PeerId is not checked, and value-type characters are never null, so for those only
            // the two strings matter.
            if (this.UserId != null && this.UserName != null && this.Character1 != null && this.Character2 != null)
                return true;

            return false;
        }
}
