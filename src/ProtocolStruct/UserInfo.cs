/*
 * Plain data holders with public fields and no logic. UserInfo groups many int counters and string
 * fields and nests other values: an array of UserEffect entries plus single NakamapInfo and
 * RaidPointData fields. Times such as actRecoveryTime, nextBtTime, reviewDate and endDate are kept
 * as strings, and nothing here parses them.
 */
namespace ProtocolStruct
{
    public class UserInfo
    {
        public string nickname;
        public int vm;
        public int actPt;
        public int friendPt;
        public int livePt;
        public int level;
        public int exp;
        public int deckCost;
        public string twitterName;
        public string facebookName;
        public int storageCnt;
        public int orbCnt;
        public string inviteId;
        /// <summary>
        /// Stays null until assigned; no initializer creates the array.
        /// </summary>
        public UserEffect[] effects;
        public int hp;
        public int mp;
        public int nextExp;
        public int friends;
        public int maxFriends;
        public int maxActPt;
        public int gradeId;
        public int affiliation;
        public int eventPt;
        public string userCode;
        public string comment;
        public string actRecoveryTime;
        public string nextBtTime;
        public int battlePt;
        public int tutorialStep;
        public NakamapInfo nakamapId;
        public int bribetor;
        public int affiliationChange;
        public int reviewFlag;
        public string reviewDate;
        public RaidPointData raidPointData;
        public int ruru;
    }
    public class UserEffect
    {
        public int effectId;
        public int param;
        /// <summary>
        /// Kept as text; this type does no date parsing.
        /// </summary>
        public string endDate;
    }
}
