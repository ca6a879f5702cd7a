/*
 * Builds and stores one row. SetTable must come first, because AddField reads the table name.
 * Fields and values are then added in matching order, and Run pairs them by index into an
 * ItemResult passed to FileManager.AddRecord. Any exception is caught and returned in the result
 * instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyPersonalDB.sql {

    public class InsertQuery : Query {

        private TableDesc table;
        private List<FieldDesc> fields;
        private List<Value> values;

        public InsertQuery() {
            Type = QueryType.Insert;
            fields = new List<FieldDesc>();
            values = new List<Value>();
        }

        public override QueryResult Run() {
            QueryResult result = new QueryResult(this);
            try {
                // With no explicit field list, every field of the table is used, in the order its
                // GetFields dictionary yields keys, so the values must follow that order.
                if (fields.Count == 0) {
                    List<string> fieldNames = FileManager.ConvertToTable(table).GetFields().Keys.ToList();
                    foreach (string fieldName in fieldNames) {                        
                        AddField(fieldName);
                    }
                }
                // For example, three fields and two values throw here, and the catch turns that
                // into Error true with the exception's message.
                if (fields.Count != values.Count) {
                    throw new ArgumentException("Número de campos e de valores incompatível.");
                }
                // The row is built with key -1; no real key is assigned in this method.
                ItemResult item = new ItemResult(-1);
                for (int i = 0; i < fields.Count; i++) {
                    item.AddValue(fields[i].Name, values[i]);
                }       
                FileManager.AddRecord(table, item);                
            } catch (Exception e) {
                result.Error = true;
                result.Message = e.Message;
            }
            return result;
        }

        public void SetTable(string table) {  
            this.table = new TableDesc(table);
        }

        public TableDesc GetTable() { return table; }

        public void AddField(string field) {
            fields.Add(new FieldDesc(field, table.Name));
        }

        public void AddValue(Value val) {
            values.Add(val);
        }

    } //END OF CLASS

}
