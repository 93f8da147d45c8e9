/*
 * Card record used for reward cards in raid replies and as OtherPlayerInfo.leaderCard. Its
 * createDate stays a string.
 */
using UnityEngine;

namespace ProtocolStruct {
	public class CardInfo {
		public int seqId;
		public int cardId;
		public int deckId;
		public int level;
		public int hp;
		public int atk;
		public int exp;
		public int normalSkId;
		public int role;
		public string createDate;
	}
}
