/*
 * Pairs a Field with its index kind; SetField is internal, so only this assembly can repoint an
 * existing index to another field.
 */
namespace MyPersonalDB.sql {

    public class Index {
        
        Field field;
        IndexType type;

        public Index(Field field, IndexType type) {
            this.field = field;
            this.type = type;
        }

        public IndexType GetType() { return type; }

        public Field GetField() { return field; }

        internal void SetField(Field field) { this.field = field; }
    }

}
