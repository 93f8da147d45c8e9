/*
 * Holds seetNum, missionId, clearFlag and rewardGetFlag, the GetMissionReward fields apart from
 * the case of ClearFlag.
 */
using UnityEngine;
namespace ProtocolStruct {
	public class missionReward {
		public int seetNum;
		public int missionId;
		public int clearFlag;
		public int rewardGetFlag;
	}
}
