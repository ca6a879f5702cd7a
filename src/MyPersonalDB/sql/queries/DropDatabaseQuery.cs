/*
 * Query that drops a database by name: SetDatabase stores the name before Run, which hands it to
 * FileManager.DropDatabase and returns a success result naming the database.
 */
using System;

namespace MyPersonalDB.sql {

    public class DropDatabaseQuery : Query {

        private String database;

        public DropDatabaseQuery() {
            Type = QueryType.DropDatabase;
        }

        public override QueryResult Run() {
            QueryResult result = new QueryResult(this);            
            // No try/catch here, so an exception from the drop leaves Run instead of being put in
            // the result.
            FileManager.DropDatabase(database);            
            result.Error = false;
            result.Message = "Database " + database + " dropped";            
            return result;
        }

        public void SetDatabase(String db) {
            database = db;
        }

        public String GetDatabase() { return database; }

    } //END OF CLASS

}
