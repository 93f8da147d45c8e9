/*
 * Carries one api/DominionBattle call. The request sends the player's SelefPosition entries with
 * deck, enemy and battle ids. The reply, assigned through responseObject, returns enemy positions,
 * per-line stats, bp totals, win and lose counts, a next-battle time string and raid outbreak
 * info.
 */
using UnityEngine;

namespace ProtocolService {
	public class DominionBattle : ProtocolServiceBase {
		public Request request = new Request();
		public Response response = new Response();

		public override ProtocolId protocolId {
			get { return ProtocolId.DominionBattle; }
		}

		public override string url {
			get { return "api/DominionBattle"; }
		}
		
		public override object requestObject {
			get { return request; }
		}
		
		public override object responseObject {
			get { return response; }
			set { response = value as Response; }
		}

		public class Request {
			/// <summary>
			/// Each entry is a seqId with x and y only; unlike EnemyUnitPosition it has no cardId.
			/// </summary>
			public SelefPosition[] selfPositions;
			public int deckId;
			public long enemyUserId;
			public int enemyDeckId;
			public int battleId;
		}

		public class Response {
			public int status;
			public EnemyUnitPosition[] enemyPositions;
			public Line[] lines;
			public int getBp;
			public int getBpToday;
			public int getVm;
			public int totalBp;
			public int winCnt;
			public int loseCnt;
			public string nextBtTime;
			public ProtocolStruct.RaidOutbreakInfo raidOutbreakInfo;
		}

		public class SelefPosition {
			public int seqId;
			public int x; 
			public int y;
		}

		public class EnemyUnitPosition {
			public int seqId;
			public int cardId;
			public int x; 
			public int y;
		}

		/// <summary>
		/// One element of the reply's lines: both sides' hp and atk for the line numbered lineNo.
		/// </summary>
		public class Line {
			public int lineNo;
			public int enemyHp;
			public int enemyAtk;
			public int selfHp;
			public int selfAtk;
		}
	}
}
