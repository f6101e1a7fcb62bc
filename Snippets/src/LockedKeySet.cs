/*
 * Tracks which string keys are currently held, so that one caller at a time owns a key. TryAcquire
 * adds a key, or returns false if it is already present, and Release removes it; both log the
 * outcome. All checks and changes run under one lock object, so concurrent callers see a
 * consistent set.
 */
using System.Collections.Generic;

internal sealed class LockedKeySet
{
    private readonly HashSet<string> keys;
    private readonly object syncRoot;

    public LockedKeySet()
    {
        keys = new HashSet<string>();
        syncRoot = new object();
    }

    public bool TryAcquire(string key)
    {
        lock (syncRoot)
        {
            if (keys.Contains(key))
            {
                Logger.Log(StringTable.Get(-644047515), key);
                return false;
            }

            Logger.Log(StringTable.Get(-644047569), key);
            keys.Add(key);
            return true;
        }
    }

    public void Release(string key)
    {
        lock (syncRoot)
        {
            if (keys.Contains(key))
            {
                keys.Remove(key);
                Logger.Log(StringTable.Get(-644048173), key);
            }
            else
            {
                Logger.Log(StringTable.Get(-644048225), key);
            }
        }
    }
}
