/*
 * Holds one stored key/value string pair; the constructors copy Item1/Item2 of a Tuple or
 * Key/Value of a KeyValuePair, and the empty one leaves both null.
 */
using System;
using System.Collections.Generic;

namespace Snippets.Distributing.StorageFiles
{
    public class StoragePair
    {
        public string Key { get; set; }

        public string Value { get; set; }

        public StoragePair() { }
        public StoragePair(Tuple<string, string> pair)
        {
            Key = pair.Item1;
            Value = pair.Item2;
        }

        public StoragePair(KeyValuePair<string, string> pair)
        {
            Key = pair.Key;
            Value = pair.Value;
        }
    }
}
