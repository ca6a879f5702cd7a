/*
 * One row of data: an integer key, an optional position, and a map from field name to Value. Rows
 * sort by key alone through the explicit IComparable implementation.
 */
using System;
using System.Collections.Generic;

namespace MyPersonalDB.sql {

    public class ItemResult : IComparable<ItemResult> {

        private int key;
        private uint position;
        private Dictionary<string, Value> values = new Dictionary<string, Value>();

        public ItemResult(int primaryKey) {
            key = primaryKey;
        }

        public ItemResult(int primaryKey, uint position) {
            key = primaryKey;
            this.position = position;
        }

        public void AddValue(string name, Value value) {            
            // Dictionary.Add throws ArgumentException if the same field name is added twice.
            values.Add(name, value);
        }
        public void RemoveValue(string name) {
            values.Remove(name);
        }

        public int GetKey() { return key; }

        public uint GetPos() { return position; }

        /// <summary>
        /// A missing field yields a new ValueNull, not null or an exception.
        /// </summary>
        public Value GetValue(string field) { return values.ContainsKey(field) ? values[field] : new ValueNull(); }

        public Dictionary<string, Value> GetValues() { return values; }

        int IComparable<ItemResult>.CompareTo(ItemResult other) {
            return key.CompareTo(other.GetKey());
        }
    }

}
