/*
 * Payload classes for area events: an empty base type plus one subclass per event kind, holding
 * the ids, grid positions or timings that kind needs. Consumers cast the base detail to the
 * subclass that matches the event's type. PopMonster extends a drop-item base, so spawned monsters
 * also carry a group and a drop item.
 */
using UnityEngine;

public class S201_AreaEventDetail {
}

public class S201_AreaEvenDetail_Minion : S201_AreaEventDetail {
    public int id;

    public S201_AreaEvenDetail_Minion(int id) {
        this.id = id;
    }
}

public class S201_AreaEvenDetail_Effect : S201_AreaEventDetail {
    public int id;
    public int count;

    public S201_AreaEvenDetail_Effect(int id, int count) {
        this.id = id;
        this.count = count;
    }
}

public class S201_AreaEvenDetail_DropItemBase : S201_AreaEventDetail {
    public int group;
    /// <summary>
    /// No constructor here sets it, so it stays null until assigned.
    /// </summary>
    public S201_DropItemData dropItem;

    public S201_AreaEvenDetail_DropItemBase() {

    }
}

public class S201_AreaEvenDetail_PopMonster : S201_AreaEvenDetail_DropItemBase {
    public int id;
    public int effectId;

    public Vector2 gridPosition;
    public string ai;

    public S201_AreaEvenDetail_PopMonster(int id, int x, int y, int group, int effectId, string ai) {
        this.id = id;
        // Column becomes x and line becomes y of the grid position.
        gridPosition = new Vector2(x, y);
        this.group = group;
        this.effectId = effectId;
        this.ai = ai;
    }
}

public class S201_AreaEvenDetail_Warning : S201_AreaEventDetail {
    public int line;
    public float showTime;
    public float viewTime;
    public float duration;
    public float hideTime;

    /// <summary>
    /// When showTime and hideTime are omitted, both default to 0.5.
    /// </summary>
    public S201_AreaEvenDetail_Warning(int line, float viewTime, float duration, float showTime = 0.5f, float hideTime = 0.5f) {
        this.line = line;
        this.showTime = showTime;
        this.viewTime = viewTime;
        this.duration = duration;
        this.hideTime = hideTime;
    }
}

public class S201_AreaEvenDetail_WarningCell : S201_AreaEventDetail {
    public Vector2 position;
    public float showTime;
    public float viewTime;
    public float duration;
    public float hideTime;

    /// <summary>
    /// Uses the same defaults as the line warning; x and y become the cell position.
    /// </summary>
    public S201_AreaEvenDetail_WarningCell(int x, int y, float viewTime, float duration, float showTime = 0.5f, float hideTime = 0.5f) {
        this.position = new Vector2(x, y);
        this.showTime = showTime;
        this.viewTime = viewTime;
        this.duration = duration;
        this.hideTime = hideTime;
    }
}
