/*
 * Element of GetMissionInfo's missionPanel array: a mission string and a missionId, with flag,
 * type, value and count integers.
 */
using UnityEngine;
namespace ProtocolStruct {
	public class missionPanel {
		public int clear;
		public int rewardFlag;
		public int type;
		public int value;
		public int count;
		public string mission;
		public int missionId;
		public int clearFlag;
		public int rewardGetFlag;
		public int isComplete;
	}
}
