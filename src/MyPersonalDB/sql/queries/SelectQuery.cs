using System;
using System.Collections.Generic;
using System.Linq;

namespace MyPersonalDB.sql {

    public class SelectQuery : Query {

        private ConditionItem condition;
        private List<FieldDesc> fields = new List<FieldDesc>();
        private List<TableDesc> tables = new List<TableDesc>();

        public SelectQuery() {
            Type = QueryType.Select;
            condition = null;
        }

        public override QueryResult Run() {            
            QueryResult result = new QueryResult(this);
            try {
                List<ItemResult> list = new List<ItemResult>();
                if (tables.Count <= 1) {                    
                    foreach (FieldDesc fd in fields) {
                        CheckFieldTable(fd);
                    }
                    if (condition == null) {
                        list = FileManager.GetAllItems(fields);                        
                    } else {
                        if (!(condition is LogicalCondition)) {                            
                            Condition c = (Condition)condition;                            
                            CheckFieldTable(((ValueField)c.Val1).GetValue());
                            if (c.Val2 is ValueField) {
                                FieldDesc f1 = ((ValueField)c.Val1).GetValue();
                                FieldDesc f2 = ((ValueField)c.Val2).GetValue();

                                bool removeF1 = false;
                                bool removeF2 = false;

                                CheckFieldTable(f1);
                                CheckFieldTable(f2);
                                Field field1 = FileManager.ConvertToField(f1);
                                Field field2 = FileManager.ConvertToField(f2);                                

                                if (field1.GetType() != field2.GetType()) {
                                    throw new ArgumentException("Comparação entre campos de tipos diferentes.");
                                }
                                if (!InFields(f1.Name, f1.Table)) {                                    
                                    removeF1 = true;
                                    fields.Add(f1);
                                }
                                if (!InFields(f2.Name, f2.Table)) {                                    
                                    removeF2 = true;
                                    fields.Add(f2);
                                }

                                list = FileManager.GetAllItems(fields);

                                FilterList(list, f1.Mask, c.Op, f2.Mask, field1.GetType(), new bool[] { removeF1, removeF2 });
                            } else {
                                list = FileManager.GetItemsBySearch(c, fields);
                            }
                        }
                    }
                }                
                result.SetContent(list);
            } catch (Exception e) {
                result.Error = true;
                result.Message = e.StackTrace;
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

        public FieldDesc GetLastField() {
            return fields[fields.Count-1];
        }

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
                } else {
                    fd.Table = fd.Table = tables[0].Name;
                }
            }
        }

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

        private void FilterList(List<ItemResult> list, string f1, Operation op, string f2, FieldType type, bool[] remove) {
            int result = 0;
            bool remain = false;

            for (int i = list.Count - 1; i >= 0; i--) {
                remain = false;
                Value value1 = list[i].GetValue(f1);
                Value value2 = list[i].GetValue(f2);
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
