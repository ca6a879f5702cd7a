/*
 * Query that selects a database: SetDatabase stores the name, and Run passes it to
 * FileManager.LoadDatabase and reports it as loaded. Exceptions from the load are not caught here.
 */
using System;

namespace MyPersonalDB.sql {

    public class SetQuery : Query {

        private String database;
        
        public SetQuery() {
            Type = QueryType.Set;
        }

        public override QueryResult Run() {
            QueryResult result = new QueryResult(this);            
            FileManager.LoadDatabase(database);            
            result.Error = false;
            result.Message = "Database " + database + " loaded";
            return result;
        }

        public void SetDatabase(String db) {
            database = db;
        }

        public String GetDatabase() { return database; }


    } //END OF CLASS

}
