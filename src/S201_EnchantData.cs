/*
 * Records one enchant effect and its value; restTime starts equal to baseTime and is the only
 * field callers can change afterwards.
 */
using UnityEngine;

public class S201_EnchantData {
    public EnchantEffect effect { get; private set; }
    public float value { get; private set; }
    public float baseTime { get; private set; }
    public float restTime { get; set; }

    public S201_EnchantData(EnchantEffect effect, float value, float time) {
        this.effect = effect;
        this.value = value;
        this.baseTime = this.restTime = time;
    }
}
