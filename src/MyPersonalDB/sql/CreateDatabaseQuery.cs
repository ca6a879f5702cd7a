/*
 * Wraps database creation as a query. SetDatabase must be called before Run, which passes the
 * database to FileManager and reports success, or the exception's message, in a QueryResult
 * instead of throwing.
 */
using System;


namespace MyPersonalDB.sql {

	/*  For the Create Database query type
	 */
	public class CreateDatabaseQuery : Query {

		private Database database;

		public CreateDatabaseQuery() : base() {
			this.Type = QueryType.CreateDatabase;
		}

		public override QueryResult Run() {
			QueryResult result = new QueryResult(this);

			try {
				FileManager.CreateDatabase(this.database);
				result.Error = false;
				result.Message = "Database " + this.database.Name + " created";
			} catch (Exception e) {
				result.Error = true;
				result.Message = e.Message;
			}

			return result;
		}

		public void SetDatabase(Database db) {
			this.database = db;
		}

		public Database GetDatabase() {
			return this.database;
		}

	}
}
