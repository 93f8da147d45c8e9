/*
 * Describes one timed area event: a type tag, a start time that is never below zero, and a detail
 * object whose subclass matches the type. Each constructor picks the type from its parameter list,
 * so the overload chosen at the call site decides the event. For example, (time, int) makes a
 * Minion event and (time, int, int) makes an AIEffect event.
 */
using UnityEngine;

public class S201_AreaEventData {
    public AreaEventType        type;
    public float                time;
    public S201_AreaEventDetail detail;

    public S201_AreaEventData(AreaEventType type, float time, S201_AreaEventDetail detail) {
        this.type   = type;
        // Negative times become 0, e.g. -1.5 gives 0.
        this.time   = Mathf.Max(time, 0f);
        this.detail = detail;
    }

    /// <summary>
    /// MonsterRush carries only the empty base detail.
    /// </summary>
    public S201_AreaEventData(float time) {
        this.type   = AreaEventType.MonsterRush;
        this.time   = Mathf.Max(time, 0f);
        this.detail = new S201_AreaEventDetail();
    }

    public S201_AreaEventData(float time, int minionId) {
        this.type   = AreaEventType.Minion;
        this.time   = Mathf.Max(time, 0f);
        this.detail = new S201_AreaEvenDetail_Minion(minionId);
    }

    public S201_AreaEventData(float time, int effectId, int count) {
        this.type   = AreaEventType.AIEffect;
        this.time   = Mathf.Max(time, 0f);
        this.detail = new S201_AreaEvenDetail_Effect(effectId, count);
    }

    public S201_AreaEventData(float time, bool isBoss, int monsterId, int column, int line, int group, int popEffectId, string ai) {
        // Boss and normal pops build the same detail; only the type tag differs.
        if (isBoss) {
            this.type = AreaEventType.PopBoss;
            this.time = Mathf.Max(time, 0f);
            this.detail = new S201_AreaEvenDetail_PopMonster(monsterId, column, line, group, popEffectId, ai);
        }
        else {
            this.type = AreaEventType.PopMonster;
            this.time = Mathf.Max(time, 0f);
            this.detail = new S201_AreaEvenDetail_PopMonster(monsterId, column, line, group, popEffectId, ai);
        }
    }

    /// <summary>
    /// The showTime argument here fills the detail's viewTime parameter; the detail's own showTime
    /// and hideTime keep their 0.5 defaults.
    /// </summary>
    public S201_AreaEventData(float time, int line, float showTime, float duration) {
        this.type = AreaEventType.Warning;
        this.time = Mathf.Max(time, 0f);
        this.detail = new S201_AreaEvenDetail_Warning(line, showTime, duration);
    }

    public S201_AreaEventData(float time, int x, int y, float showTime, float duration) {
        this.type = AreaEventType.WarningCell;
        this.time = Mathf.Max(time, 0f);
        this.detail = new S201_AreaEvenDetail_WarningCell(x, y, showTime, duration);
    }
}
