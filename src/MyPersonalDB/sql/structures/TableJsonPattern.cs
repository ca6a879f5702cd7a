/*
 * Serializable snapshot of a table's metadata. The main constructor copies the row count, last
 * key, file count and one JsonField per table field, while the parameterless constructor leaves
 * every field at its default.
 */
using System.Collections.Generic;

namespace MyPersonalDB.sql {

    public class TableJsonPattern {

        public uint rowsCount;
        public uint rowsDeleted;
        public uint lastKey;
        public uint fieldsCount;
        public uint fieldsPrimary;
        public JsonField[] fields;
        public int filesCount;
        public List<JsonFileDesc> files;

        public TableJsonPattern(Table table) {
            rowsCount = table.GetRegistrys();
            lastKey = table.GetLastKey();            
            Dictionary<string, Field> fields = table.GetFields();
            fieldsCount = System.Convert.ToUInt32(fields.Count);
            fieldsPrimary = 0;
            // fieldsPrimary and rowsDeleted start at 0 and files stays null; this constructor does
            // not fill them.
            rowsDeleted = 0;

            this.fields = new JsonField[fieldsCount];
            int j = 0;
            // Fields land in the array in the dictionary's enumeration order, with j as the next
            // free slot.
            foreach (KeyValuePair<string, Field> entry in fields) {
                this.fields[j] = new JsonField(entry.Value);
                j++;
            }

            filesCount = table.GetFilesCount();
        }

        public TableJsonPattern() { }
    }

    public class JsonFileDesc {

        public uint id;
        public uint size;

        public JsonFileDesc(uint id, uint size) {
            this.id = id;
            this.size = size;
        }
    }

}
