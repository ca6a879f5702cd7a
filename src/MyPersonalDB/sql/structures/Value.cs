/*
 * Typed column values: each subclass compares itself against raw stored bytes, turns itself into
 * bytes and reports its FieldType. ValueInt and ValueString mark their private field with
 * JsonProperty so Json.NET serializes it. ValueNull and ValueField compare equal to any bytes and
 * print as an empty string.
 */
using System;
using System.Text;
using Newtonsoft.Json;

namespace MyPersonalDB.sql {
    public abstract class Value {

        /// <summary>
        /// Returns -1, 0 or 1 when this value is below, equal to or above the value encoded in
        /// bytes.
        /// </summary>
        public abstract int CompareValue(byte[] bytes);

        public abstract byte[] ToByteArray();

        public abstract FieldType GetType();

        public abstract override string ToString();        
    }
    
    public class ValueInt : Value, IComparable<ValueInt> {
        [JsonProperty]
        private int value;
                
        public ValueInt(int value) {
            this.value = value;
        }

        public void SetValue(int value) {
            this.value = value;
        }

        public int GetValue() { return this.value; }

        /// <summary>
        /// Reads the first four bytes in the machine's byte order, the same layout ToByteArray
        /// writes; for example, value 5 against the bytes of 7 gives -1.
        /// </summary>
        public override int CompareValue(byte[] bytes) {
            if (value < BitConverter.ToInt32(bytes, 0)) {
                return -1;
            } else if (value > BitConverter.ToInt32(bytes, 0)) {
                return 1;
            } else {
                return 0;
            }
        }

        public int CompareTo(ValueInt other) {
            return value.CompareTo(other.GetValue());
        }

        public override byte[] ToByteArray() {
            return BitConverter.GetBytes(value);
        }

        public override FieldType GetType() { return FieldType.Int; }

        public override string ToString() { return this.value.ToString(); }
    }

    public class ValueString : Value, IComparable<ValueString> {
        [JsonProperty]
        private string value;

        public ValueString(string value) {
            this.value = value;
        }

        public void SetValue(string value) {
            this.value = value;
        }

        public string GetValue() { return this.value; }

        public override int CompareValue(byte[] bytes) {
            // Decodes with the system default encoding, the same one ToByteArray uses, and strips
            // trailing zero bytes so a stored string padded with them still matches.
            string other = Encoding.Default.GetString(bytes).TrimEnd('\0');
            // string.CompareTo is culture-sensitive; Math.Sign clamps its result to -1, 0 or 1.
            return Math.Sign(value.CompareTo(other));
        }

        public int CompareTo(ValueString other) {
            return value.CompareTo(other.GetValue());
        }

        public override byte[] ToByteArray() {
            return Encoding.Default.GetBytes(value);
        }

        public override FieldType GetType() { return FieldType.Varchar; }

        public override string ToString() { return this.value; }
    }

    public class ValueNull : Value, IComparable<ValueNull> {        

        public ValueNull() { }

        public override int CompareValue(byte[] bytes) {
            return 0;
        }

        public int CompareTo(ValueNull other) {
            return 0;
        }

        public override byte[] ToByteArray() {
            // A null value is written as zero bytes.
            return new byte[0];
        }

        public override FieldType GetType() { return FieldType.Null; }

        public override string ToString() { return ""; }
    }

    public class ValueField : Value {
        private FieldDesc value;

        public ValueField(FieldDesc fd) {
            value = fd;
        }

        public void SetValue(FieldDesc value) {
            this.value = value;
        }

        public FieldDesc GetValue() { return this.value; }

        /// <summary>
        /// Always 0, so a field reference never orders before or after stored bytes.
        /// </summary>
        public override int CompareValue(byte[] bytes) {
            return 0;
        }

        public override byte[] ToByteArray() {
            throw new NotImplementedException();
        }

        public override FieldType GetType() { return FieldType.Field; }

        public override string ToString() { return ""; }
    }

}
