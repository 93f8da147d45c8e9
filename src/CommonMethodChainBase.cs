/*
 * Coroutine delegate type for chain events, plus the chain's phase enum.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// CommonMethod 発動チェーン用delegate
/// </summary>
public delegate IEnumerator CommonMethodChainCoroutine(CommonMethodChainEvent commonMethodChainEvent);

/// <summary>
/// None is 0; the later phases number 1 to 3.
/// </summary>
public enum CommonMethodChainState
{
    None = 0,
    Begin,
    Registering,
    Chain,
}
