/*
 * Record of a rewardId with bp, type, id and value integers.
 */
using UnityEngine;

namespace ProtocolStruct {
	public class BpReward {
		public int rewardId;
		public int bp;
		public int type;
		public int id;
		public int value;
	}
}
