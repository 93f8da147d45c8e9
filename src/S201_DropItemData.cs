/*
 * Holds the rewards from one drop. The four amounts stay settable, while the card, item, skill and
 * group ids are fixed at construction, either all zero or copied from a QuestGetItemInfo.
 */
using UnityEngine;

public class S201_DropItemData {
    public int vm { get; set; }
    public int ep { get; set; }
    public int lp { get; set; }
    public int fp { get; set; }
    public int cardId { get; private set; }
    public int itemId { get; private set; }
    public int skillId { get; private set; }
    public int groupId { get; private set; }

    public S201_DropItemData() {
        vm = 0;
        ep = 0;
        lp = 0;
        fp = 0;
        cardId = 0;
        itemId = 0;
        skillId = 0;
        groupId = 0;
    }

    public S201_DropItemData(ProtocolStruct.QuestGetItemInfo info) {
        vm = info.vm;
        ep = info.ep;
        lp = info.lp;
        fp = info.fp;
        cardId = info.cardId;
        itemId = info.itemId;
        skillId = info.skillId;
        groupId = info.groupId;
    }

    /// <summary>
    /// Ids are appended only when positive and with no separating space, e.g. "vm:0 ep:5 lp:0
    /// fp:0cid12"; groupId is never printed.
    /// </summary>
    public override string ToString() {
        string str = "vm:" + vm;
        str += " ep:" + ep;
        str += " lp:" + lp;
        str += " fp:" + fp;
        if (cardId > 0) str += "cid" + cardId;
        if (itemId > 0) str += "iid" + itemId;
        if (skillId > 0) str += "sid" + skillId;
        return str;
    }
}
