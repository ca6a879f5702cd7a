/*
 * Builds and runs a table-creation query. SetTable must come before AddField or Run, because both
 * use the stored table. Run prints each field's id and name, asks FileManager to create the table,
 * and turns any exception into an error result.
 */
using System;


namespace MyPersonalDB.sql {

	/*  Create Table query class
	 */
	public class CreateTableQuery : Query {

		private Table table;

		public CreateTableQuery() : base() {
			this.Type = QueryType.CreateTable;
		}

		public override QueryResult Run() {
			QueryResult result = new QueryResult(this);

			try {
				foreach (var pair in table.GetFields()) {
					Field f = pair.Value;
					System.Console.WriteLine("{0} - {1}", f.GetId (), f.GetName ());
				}

				FileManager.CreateTable(table);
				result.Error = false;
				result.Message = "Table " + table.GetName() + " created";
			} catch (Exception e) {
				result.Error = true;
				result.Message = e.Message;
			}

			return result;
		}

		public void AddField(Field fd) {
			this.table.AddField(fd);
		}

		public void SetTable(Table tb) {
			this.table = tb;
		}

		public Table GetTable() {
			return this.table;
		}
	}
}
