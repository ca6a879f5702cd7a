/*
 * Holds a table's in-memory schema and counters: fields by name, row count, last key and file
 * count. A table is either created empty or rebuilt from a deserialized TableJsonPattern, and in
 * both cases fields pass through AddField, which ties each to this table and numbers it by
 * insertion order.
 */
using System.Collections.Generic;

namespace MyPersonalDB.sql {
    public class Table {

        Database database;

        string name;
        /// <summary>
        /// Row count, changed only by one per AddRow or RemoveRow call.
        /// </summary>
        uint registrys;
        uint lastKey;
        Dictionary<string, Field> fields;

        int filesCount;

        public Table(Database db, string name) {
            this.name = name;
            database = db;
            fields = new Dictionary<string, Field>();            
            // A new table starts with one file.
            filesCount = 1;
        }

        public Table(Database db, TableJsonPattern deserializedJson, string name) {
            this.name = name;
            database = db;
            lastKey = deserializedJson.lastKey;
            registrys = deserializedJson.rowsCount;            
            fields = new Dictionary<string, Field>();
            foreach (JsonField jsonField in deserializedJson.fields) {
                System.Console.WriteLine("Achei um JF, nome: {0}", jsonField.name);
                // Each field is re-added through AddField, so its id comes from its position in
                // the JSON list rather than the stored id.
                Field f = new Field(jsonField);
                AddField(f);
            }
            filesCount = deserializedJson.filesCount;
        }

        public Database GetDatabase() { return database; }

        public string GetName() { return name; }

        public uint GetRegistrys() { return registrys; }

        public void AddRow() { registrys++; }

        public void RemoveRow() { registrys--; }

        public uint GetLastKey() { return lastKey; }

        /// <summary>
        /// Returns the live dictionary, so changes by callers bypass AddField's table link and id
        /// numbering.
        /// </summary>
        public Dictionary<string, Field> GetFields() { return fields; }

        public Field GetField(string name) {
            if(fields.ContainsKey(name))
                return fields[name];
            // Throws FieldDoesNotExist instead of KeyNotFoundException so the message names both
            // field and table.
            throw new FieldDoesNotExist(name + " does not exist in table " + this.name);
        }

        public int GetFilesCount() {
            return filesCount;
        }

        public void SetFilesCount(int fileC) {
            filesCount = fileC;
        }

        public void AddField(Field field) {            
            System.Console.WriteLine("AddField nome: {0} id: {1}", field.GetName(), field.GetId());
            field.SetTable(this);
            // The id is the count before adding: first field 0, second 1. For a duplicate name,
            // Dictionary.Add throws after the field has already been given this table and an id.
            field.SetId((byte)fields.Count);
            fields.Add(field.GetName(), field);
        }

        public bool HasField(string name) {
            return fields.ContainsKey(name);
        }

        public void SetLastKey(uint newId) {
            lastKey = newId;
        }

    } //END OF CLASS

    public class FieldDoesNotExist : System.Exception {

        public FieldDoesNotExist(string msg) : base(msg) { }

    } //END OF CLASS

} //END OF NAMESPACE
