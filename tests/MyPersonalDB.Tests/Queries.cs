/*
 * Helpers that build query objects piece by piece, the way the semantic actions do, so that tests
 * skip the parser. Column and Where build fields and conditions. CreateTable, Insert and Select
 * assemble queries, and the first two also run them. Rows runs a SELECT and turns each item into
 * text, and Ok fails the test on any error result. Every helper acts on whichever database
 * FileManager currently holds.
 */
using System.Collections.Generic;
using System.Linq;
using MyPersonalDB.sql;
using Xunit;

namespace MyPersonalDB.Tests {
    // Builds and runs the query objects as Semantico's actions build them
    static class Queries {
        public static Field Column(string name, FieldType type, int size, bool primary = false, Value defaultValue = null) {
            Field f = new Field(name); // actions 30 to 38
            f.SetType(type);
            f.SetSize(size);
            // Every column accepts NULL, so tests can insert ValueNull into any of them.
            f.SetAcceptsNull(true);
            f.SetDefaultValue(defaultValue);
            if (primary) {
                // Only a primary column gets an index, which the key searches in the table tests
                // go through.
                f.SetIndex(new Index(f, IndexType.Primary));
            }
            return f;
        }

        public static QueryResult CreateTable(string name, params Field[] fields) {
            CreateTableQuery q = new CreateTableQuery();
            q.SetTable(new Table(null, name)); // action 41
            foreach (Field f in fields) {
                q.AddField(f); // action 40
            }
            // Only CreateTable fails the test on an error. Insert returns its result so tests can
            // check a refused insert.
            return Ok(q.Run());
        }

        public static QueryResult Insert(string table, params Value[] values) {
            InsertQuery q = new InsertQuery();
            q.SetTable(table); // action 13
            foreach (Value v in values) {
                q.AddValue(v); // action 18
            }
            return q.Run();
        }

        public static Condition Where(string field, Operation op, Value v) {
            return new Condition(new ValueField(new FieldDesc(field)), op, v); // actions 24 and 26
        }

        // fields as "name", "table.name" or "name AS mask"; tables as "name" or "name mask"
        public static SelectQuery Select(string fields, string tables, ConditionItem where = null) {
            SelectQuery q = new SelectQuery();
            foreach (string f in fields.Split(',')) {
                // Splitting on single spaces turns "c.city AS town" into three parts, the third
                // being the mask. Any other count leaves the mask unset.
                string[] parts = f.Trim().Split(' ');
                string[] names = parts[0].Split('.');
                // FieldDesc takes the field name first and the table or its mask second, so
                // "p.name" becomes FieldDesc("name", "p").
                q.AddField(names.Length == 1 ? new FieldDesc(names[0]) : new FieldDesc(names[1], names[0])); // action 19
                if (parts.Length == 3) {
                    q.GetLastField().Mask = parts[2]; // action 28
                }
            }
            foreach (string t in tables.Split(',')) {
                string[] parts = t.Trim().Split(' ');
                TableDesc td = new TableDesc(parts[0]); // action 20
                // A table written without a mask gets null.
                td.Mask = parts.Length == 2 ? parts[1] : null;
                q.AddTable(td);
            }
            if (where != null) {
                q.SetCondition(where); // action 29
            }
            return q;
        }

        // The rows of a SELECT, each as "mask=value" joined by spaces, in the order they come
        public static List<string> Rows(SelectQuery q) {
            QueryResult r = Ok(q.Run());
            // Each pair from GetValues becomes key=value. The key is the mask or the field name,
            // strings keep their quotes, and a NULL prints as nothing, as in "age=".
            return r.content.Select(i => string.Join(" ", i.GetValues().Select(p => p.Key + "=" + p.Value))).ToList();
        }

        public static QueryResult Ok(QueryResult r) {
            Assert.False(r.Error, r.Message);
            return r;
        }
    }
}
