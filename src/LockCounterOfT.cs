/*
 * Keeps a reference count per key so nested locks on one key need matching unlocks, firing
 * onLocked when a count goes from zero to one and onUnlocked when it returns to zero.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LockCounter<T>
{
    public event Action<T> onLocked;
    public event Action<T> onUnlocked;

    private Dictionary<T,int> _ref = new Dictionary<T,int>();

    public bool IsUnlocked(T type)
    {
        return !IsLocked(type);
    }

    public bool IsLocked(T type)
    {
        int lockCount = 0;
        return _ref.TryGetValue(type, out lockCount) ? (0<lockCount) : false;
    }

    public void Lock(T type, bool addCounter = true)
    {
        int lockCount = 0;
        if(!_ref.TryGetValue(type, out lockCount))lockCount = 0;

        if(addCounter)
        {
            ++lockCount;
        }
        else
        {
            // With addCounter false the count becomes 1 only if it was 0, so repeated calls
            // neither stack nor fire onLocked again.
            if(lockCount == 0)++lockCount;
        }

        _ref[type] = lockCount;

        if(lockCount == 1 && onLocked != null)
        {
            onLocked(type);
        }
    }

    public void Unlock(T type, bool force = false)
    {
        int lockCount = 0;
        if(!_ref.TryGetValue(type, out lockCount))return;

        if(0 < lockCount)
        {
            if(force)
            {
                // force drops a count of, say, 3 straight to 0, so onUnlocked fires once.
                lockCount = 0;
            }
            else
            {
                --lockCount;
            }

            _ref[type] = lockCount;

            if(lockCount == 0 && onUnlocked != null)
            {
                onUnlocked(type);
            }
        }
    }
}
