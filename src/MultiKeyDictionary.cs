/*
 * Stores values under two keys as an outer dictionary of inner dictionaries.
 */
using System.Collections.Generic;
public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
    /// <summary>
    /// This hides the base indexer and has no setter. Reading a missing outer key adds and returns
    /// an empty inner dictionary instead of throwing.
    /// </summary>
    public new Dictionary<T2, T3> this[T1 key]
    {
        get
        {
            if (!base.ContainsKey(key))
            {
                base.Add(key, new Dictionary<T2, T3>());
            }
            Dictionary<T2, T3> dictionary;
            base.TryGetValue(key, out dictionary);
            return dictionary;
        }
    }

    public bool ContainsKey(T1 key1, T2 key2)
    {
        Dictionary<T2, T3> dictionary;
        base.TryGetValue(key1, out dictionary);
        // Unlike the indexer, this check never adds entries.
        if (dictionary == null)
        {
            return false;
        }
        return dictionary.ContainsKey(key2);
    }
}
