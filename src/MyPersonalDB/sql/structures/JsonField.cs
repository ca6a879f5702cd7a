/*
 * Holds a field definition in a form Json.NET can write and read: built from a Field when saving,
 * and read back into Field objects when a table is loaded. defaultValue is written with its
 * concrete type name so the right Value subclass comes back. The copy constructor copies
 * references, so index, defaultValue and references are shared with the source.
 */
using Newtonsoft.Json;

namespace MyPersonalDB.sql {

    public class JsonField {

        public byte id;
        public string name;
        public FieldType type;
        public bool isNull;
        [JsonProperty(TypeNameHandling = TypeNameHandling.Auto)]
        public Value defaultValue;
        public bool hasIndex;
        public int size;
        public Index index;
        public Field references;

        public JsonField(JsonField f) {
            id = f.id;
            name = f.name;
            type = f.type;
            isNull = f.isNull;
            defaultValue = f.defaultValue;
            hasIndex = f.hasIndex;
            index = f.index;
            references = f.references;
            size = f.size;
        }

        public JsonField(Field f) {
            id = f.GetId();
            name = f.GetName();
            type = f.GetType();
            isNull = f.AcceptsNull();
            defaultValue = f.GetDefaultValue();
            hasIndex = f.HasIndex();
            index = f.GetIndex();
            references = f.GetReferences();
            size = f.GetSize();
        }

        /// <summary>
        /// Parameterless constructor for Json.NET to create instances before setting the public
        /// fields.
        /// </summary>
        public JsonField() { }
    }

}
