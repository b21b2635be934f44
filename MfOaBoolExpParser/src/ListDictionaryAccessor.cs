//; -*- mode: c#;-*-
using System;
using System.Collections.Generic;
using System.Linq;

namespace MfOaBoolExpParser
{
    class ListDictionaryAccessor
    {

        /// <summary>
        /// Maps each name to its position, so a lookup by name gives the index an item had in the
        /// list.
        /// </summary>
        private Dictionary<String, int> IndexByName { get; set; } = new Dictionary<String, int>();

        public ListDictionaryAccessor()
        {
        }

        /// <summary>
        /// Each name maps to its list index; a duplicate or null entry makes Dictionary.Add throw.
        /// </summary>
        public ListDictionaryAccessor(List<String> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                IndexByName.Add(list.ElementAt(i), i);
            }
        }

        public void Add(String name)
        {
            // The new name gets the current Count as its index, so indices run 0..n-1 while each
            // name is added once.
            IndexByName.Add(name, IndexByName.Count);
        }

        public int GetIndexByName(String name)
        {
            int res;
            // An unknown name yields 0, the same as the first name's index; call ContainsName to
            // tell them apart.
            IndexByName.TryGetValue(name, out res);
            return res;
        }

        public bool ContainsName(String name)
        {
            return IndexByName.ContainsKey(name);
        }
    }
}
