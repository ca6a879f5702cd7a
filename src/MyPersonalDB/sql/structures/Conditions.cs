/*
 * Shared types for the SQL layer. ConditionItem lets condition trees tell logical nodes apart from
 * others. The enums name value kinds, index kinds, logical and comparison operators, and the query
 * kinds each Query subclass sets as its Type.
 */
namespace MyPersonalDB.sql {

    public interface ConditionItem {

        bool IsLogical();

    }

    public enum FieldType {
        Int = 0,
        Char = 1,
        Varchar = 2,
        Null = 3,
        Field = 4
    }

    public enum IndexType {
        Primary = 0,
        Foreign = 1,
        Unique = 2,
        Simple = 3,
        Null = 4
    }

    public enum LogicalOperation {
        Or,
        And
    }

    public enum Operation {
        LowerThan,
        LowerEqual,
        Equal,
        GreaterEqual,
        GreaterThan,
        Different
    }

    public enum QueryType {
        CreateDatabase,
        CreateTable,
        CreateIndex,
        Set,
        Insert,
        Select,
        Update,
        Delete,
        Describe,
        DropTable,
        DropDatabase,
        Truncate,
    }

}
