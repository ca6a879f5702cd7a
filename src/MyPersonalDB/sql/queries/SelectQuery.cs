/*
 * Runs a SELECT over tables read through FileManager and returns a QueryResult holding either the
 * rows or an error message. A query with at most one table and at most one comparison takes a
 * direct path: each field's table is resolved, rows are fetched, and a field-to-field comparison
 * is filtered in memory while a field-to-constant comparison goes to a search. Several tables or
 * an AND/OR condition go through Join, which builds every combination of rows keyed "table.field",
 * filters them with Verify and keeps the selected columns. CheckFieldTable changes FieldDesc
 * objects in place, so it has to run before their Table or Mask is used as a key. Fields, tables
 * and condition must be set through AddField, AddTable and SetCondition before Run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyPersonalDB.sql {

    public class SelectQuery : Query {

        /// <summary>
        /// Null means no WHERE clause; otherwise either a single Condition or a LogicalCondition
        /// tree of them.
        /// </summary>
        private ConditionItem condition;
        /// <summary>
        /// Kept in SELECT order, since Project emits columns in this order; Run may append
        /// comparison-only fields here for the duration of one query.
        /// </summary>
        private List<FieldDesc> fields = new List<FieldDesc>();
        private List<TableDesc> tables = new List<TableDesc>();

        public SelectQuery() {
            Type = QueryType.Select;
            condition = null;
        }

        /// <summary>
        /// Any exception is caught and turned into Error plus Message, so callers check
        /// result.Error instead of catching; the stack trace only goes to the console.
        /// </summary>
        public override QueryResult Run() {            
            QueryResult result = new QueryResult(this);
            try {
                List<ItemResult> list = new List<ItemResult>();
                // The direct path is taken only for zero or one table and a condition that is null
                // or a single comparison; everything else is joined.
                if (tables.Count <= 1 && !(condition is LogicalCondition)) {
                    foreach (FieldDesc fd in fields) {
                        CheckFieldTable(fd);
                    }
                    if (condition == null) {
                        list = FileManager.GetAllItems(fields);                        
                    } else {
                        if (!(condition is LogicalCondition)) {                            
                            Condition c = (Condition)condition;                            
                            // Val1 is always cast to ValueField, so the left side of a comparison
                            // has to be a field; resolving it here also fills its Mask.
                            CheckFieldTable(((ValueField)c.Val1).GetValue());
                            // A field on both sides is compared in memory below; a constant on the
                            // right is handed to GetItemsBySearch.
                            if (c.Val2 is ValueField) {
                                FieldDesc f1 = ((ValueField)c.Val1).GetValue();
                                FieldDesc f2 = ((ValueField)c.Val2).GetValue();

                                bool removeF1 = false;
                                bool removeF2 = false;

                                CheckFieldTable(f1);
                                CheckFieldTable(f2);
                                Field field1 = FileManager.ConvertToField(f1);
                                Field field2 = FileManager.ConvertToField(f2);                                

                                // FilterList casts both values according to field1's type, so
                                // differing types are rejected before any rows are read.
                                if (field1.GetType() != field2.GetType()) {
                                    throw new ArgumentException("Comparação entre campos de tipos diferentes.");
                                }
                                // Comparison fields that are not selected are appended so
                                // GetAllItems loads their values; the flags mark them for removal
                                // afterwards. Example: SELECT a FROM t WHERE b < c appends b and
                                // c, filters, then strips them again.
                                if (!InFields(f1.Name, f1.Table)) {                                    
                                    removeF1 = true;
                                    fields.Add(f1);
                                }
                                if (!InFields(f2.Name, f2.Table)) {                                    
                                    removeF2 = true;
                                    fields.Add(f2);
                                }

                                list = FileManager.GetAllItems(fields);

                                //as linhas vêm com o nome (ou alias) que o campo tem no SELECT
                                string mask1 = fields.First(fd => fd.Name == f1.Name && fd.Table == f1.Table).Mask;
                                string mask2 = fields.First(fd => fd.Name == f2.Name && fd.Table == f2.Table).Mask;
                                // The masks are looked up in fields because rows are keyed by the
                                // mask of the first matching entry, which may be an alias if the
                                // field was selected under one.
                                FilterList(list, mask1, c.Op, mask2, field1.GetType(), new bool[] { removeF1, removeF2 });
                                // Removal compares references, so only the appended instances go
                                // and a selected field with the same name and table stays.
                                fields.RemoveAll(fd => (removeF1 && fd == f1) || (removeF2 && fd == f2));
                            } else {
                                list = FileManager.GetItemsBySearch(c, fields);
                            }
                        }
                    }
                    // Rebuilds each row with only the selected fields, in SELECT order, keyed by
                    // their masks.
                    list = list.Select(item => Project(item, fd => fd.Mask)).ToList();
                } else {
                    list = Join();
                }
                result.SetContent(list);
            } catch (Exception e) {
                result.Error = true;
                result.Message = e.Message;
                Console.WriteLine(e.StackTrace);
            }            
            return result;
        } 

        public void AddField(FieldDesc field) { 
            fields.Add(field);
        }

        public void AddTable(TableDesc table) { 
            tables.Add(table);
        }        

        public void SetCondition(ConditionItem cond) {
            condition = cond;
        }

        /// <summary>
        /// Returns the most recently added field; throws ArgumentOutOfRangeException when none has
        /// been added.
        /// </summary>
        public FieldDesc GetLastField() {
            return fields[fields.Count-1];
        }

        /// <summary>
        /// Resolves fd in place: fills a missing Mask with the name and turns the table into a real
        /// table name. An explicit table is matched against each alias first, then each name.
        /// Without one, the single table is used, or exactly one of several tables must own the
        /// field. Example: FROM users u, orders o turns "u.id" into table "users", and "total"
        /// found only in orders gets "orders"; found in both it throws.
        /// </summary>
        private void CheckFieldTable(FieldDesc fd) {
            if (fd.Mask == null) {
                fd.Mask = fd.Name;
            }

            if (fd.Table != null) {
                //Tabela foi definida
                if (tables.Count > 1) {
                    for (int i = 0; i < tables.Count; i++) {
                        if (fd.Table == tables[i].Mask) {
                            fd.Table = tables[i].Name;
                            return;
                        } else if(fd.Table == tables[i].Name) {
                            return;
                        }
                    }
                    throw new ArgumentException("Tabela desconhecida: " + fd.Table);
                } else {
                    // With no tables at all, tables[0] throws ArgumentOutOfRangeException, which
                    // Run reports as an error.
                    if (fd.Table == tables[0].Mask) {
                        fd.Table = tables[0].Name;
                        return;
                    } else if (fd.Table == tables[0].Name) {
                        return;
                    }
                    throw new ArgumentException("Tabela desconhecida: " + fd.Table);
                }                
            } else {
                //Tabela não foi definida
                if (tables.Count > 1) {
                    int match = 0;
                    for (int i = 0; i < tables.Count; i++) {
                        if (FileManager.ConvertToTable(tables[i]).HasField(fd.Name))
                            match++;
                    }                       
                    if (match == 0) {
                        throw new ArgumentException("Nenhuma tabela contém o campo: " + fd.Name);
                    } else if(match > 1) {
                        throw new ArgumentException("Mais de uma tabela contém o campo: " + fd.Name);
                    }
                    // Only reached when exactly one table matched, so First picks that table.
                    fd.Table = tables.First(t => FileManager.ConvertToTable(t).HasField(fd.Name)).Name;
                } else {
                    fd.Table = tables[0].Name;
                }
            }
        }

        //Todas as combinações das linhas das tabelas que satisfazem a condição, com os campos selecionados
        private List<ItemResult> Join() {
            // Fields and condition operands are resolved first so their "Table.Name" keys match
            // the keys the joined rows are built with.
            foreach (FieldDesc fd in fields) {
                CheckFieldTable(fd);
            }
            CheckCondition(condition);
            // The seed row has no values, so the first SelectMany yields one row per item of the
            // first table; the result has the product of all row counts, and any empty table makes
            // it empty.
            List<ItemResult> rows = new List<ItemResult>() { new ItemResult(-1) };
            foreach (TableDesc td in tables) {
                string table = td.Name;
                // Every column of the table is loaded under "table.column" with the real table
                // name, so the condition can test columns that are not selected.
                List<ItemResult> items = FileManager.GetAllItems(FileManager.ConvertToTable(td).GetFields().Keys.Select(name => new FieldDesc(name, table, table + "." + name)).ToList());
                rows = rows.SelectMany(row => items.Select(item => Merge(row, item))).ToList();
            }
            // Rows are filtered on all columns first, then projected by looking up "table.name"
            // and storing under each field's mask.
            return rows.Where(row => condition == null || Verify(condition, row)).Select(row => Project(row, fd => fd.Table + "." + fd.Name)).ToList();
        }

        /// <summary>
        /// Walks the condition tree recursively so every field operand gets its table resolved
        /// before Verify builds keys from it.
        /// </summary>
        private void CheckCondition(ConditionItem item) {
            if (item is LogicalCondition) {
                CheckCondition(((LogicalCondition)item).Val1);
                CheckCondition(((LogicalCondition)item).Val2);
            } else if (item != null) {
                Condition c = (Condition)item;
                CheckFieldTable(((ValueField)c.Val1).GetValue());
                if (c.Val2 is ValueField) {
                    CheckFieldTable(((ValueField)c.Val2).GetValue());
                }
            }
        }

        /// <summary>
        /// AND and OR recurse with C# short-circuiting. A constant on the right is tested by the
        /// condition itself; a field on the right fails when its value is NULL, otherwise a new
        /// Condition with that value as operand tests the left value.
        /// </summary>
        private bool Verify(ConditionItem item, ItemResult row) {
            if (item is LogicalCondition) {
                LogicalCondition lc = (LogicalCondition)item;
                if (lc.Op == LogicalOperation.And) {
                    return Verify(lc.Val1, row) && Verify(lc.Val2, row);
                }
                return Verify(lc.Val1, row) || Verify(lc.Val2, row);
            }
            Condition c = (Condition)item;
            FieldDesc f1 = ((ValueField)c.Val1).GetValue();
            Value value1 = row.GetValue(f1.Table + "." + f1.Name);
            if (!(c.Val2 is ValueField)) {
                return c.Verify(value1);
            }
            FieldDesc f2 = ((ValueField)c.Val2).GetValue();
            Value value2 = row.GetValue(f2.Table + "." + f2.Name);
            return !(value2 is ValueNull) && new Condition(value1, c.Op, value2).Verify(value1);
        }

        /// <summary>
        /// The new row has key -1; columns of both rows are copied in order, left row first.
        /// </summary>
        private static ItemResult Merge(ItemResult a, ItemResult b) {
            ItemResult row = new ItemResult(-1);
            foreach (KeyValuePair<string, Value> pair in a.GetValues().Concat(b.GetValues())) {
                row.AddValue(pair.Key, pair.Value);
            }
            return row;
        }

        //Os campos selecionados na ordem do SELECT, NULL onde o registro não tem valor
        private ItemResult Project(ItemResult item, Func<FieldDesc, string> key) {
            // Key and position of the source row are kept; only the values are replaced.
            ItemResult projected = new ItemResult(item.GetKey(), item.GetPos());
            foreach (FieldDesc fd in fields) {
                projected.AddValue(fd.Mask, item.GetValue(key(fd)));
            }
            return projected;
        }

        /// <summary>
        /// Matches on name and resolved table only, ignoring the mask.
        /// </summary>
        private bool InFields(string field, string table) {
            foreach(FieldDesc fd in fields) {
                if (fd.Name == field && fd.Table == table) {
                    return true;
                }
            }
            return false;
        }

        private void FilterList(List<ItemResult> list, string f1, Operation op, string f2, FieldType type) {
            FilterList(list, f1, op, f2, type, new bool[] { false, false });
        }

        /// <summary>
        /// Iterates from the end so RemoveAt never shifts rows still to be visited. CompareTo's
        /// sign is tested against the operator, e.g. 3 vs 5 gives a negative result, kept by
        /// LowerThan and removed by GreaterEqual. Rows with NULL on either side are dropped, and
        /// kept rows lose the values flagged in remove.
        /// </summary>
        private void FilterList(List<ItemResult> list, string f1, Operation op, string f2, FieldType type, bool[] remove) {
            int result = 0;
            bool remain = false;

            for (int i = list.Count - 1; i >= 0; i--) {
                remain = false;
                Value value1 = list[i].GetValue(f1);
                Value value2 = list[i].GetValue(f2);
                if (value1 is ValueNull || value2 is ValueNull) { //comparação com NULL é falsa
                    list.RemoveAt(i);
                    continue;
                }
                switch (type) {
                    case FieldType.Int:
                        result = ((ValueInt)value1).CompareTo((ValueInt)value2);
                        break;
                    case FieldType.Varchar:
                    case FieldType.Char:
                        result = ((ValueString)value1).CompareTo((ValueString)value2);
                        break;
                }
                switch (op) {
                    case Operation.LowerThan:
                        if (result < 0) { remain = true; } break;
                    case Operation.LowerEqual:
                        if (result <= 0) { remain = true; } break;
                    case Operation.Equal:
                        if (result == 0) { remain = true; } break;
                    case Operation.GreaterEqual:
                        if (result >= 0) { remain = true; } break;
                    case Operation.GreaterThan:
                        if (result > 0) { remain = true; } break;
                    case Operation.Different:
                        if (result != 0) { remain = true; } break;
                }
                if (!remain) {
                    list.RemoveAt(i);
                } else {
                    if (remove[0] == true) {
                        list[i].RemoveValue(f1);
                    }
                    if (remove[1] == true) {
                        list[i].RemoveValue(f2);
                    }
                }
            }
        }

    }

}
