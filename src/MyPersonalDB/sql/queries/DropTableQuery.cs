/*
 * Query that drops one table: SetTable wraps the name in a TableDesc with no mask, and Run passes
 * that descriptor to FileManager.DropTable, then returns a success message naming the table.
 */
using System;

namespace MyPersonalDB.sql {
    public class DropTableQuery : Query {

        private TableDesc table;

        public DropTableQuery() {
            Type = QueryType.DropTable;
        }

        public override QueryResult Run() {
            QueryResult result = new QueryResult(this);
            FileManager.DropTable(table);            

            result.Error = false;
            result.Message = "Table " + table.Name + " dropped";            
            
            return result;
        }

        public void SetTable(string name) {  
            table = new TableDesc(name);
        }

        public String GetTable() { return table.Name; }
        
    } //END OF CLASS

}
