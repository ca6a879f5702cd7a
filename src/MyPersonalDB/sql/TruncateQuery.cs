using System;


namespace MyPersonalDB.sql {

	/*  The truncate querytype clearing everything inside it's table if it exists
	 */
	public class TruncateQuery : Query {

		private TableDesc table;

		/* calls the base class related to Query then sets the type to Truncate
		 */
		public TruncateQuery() : base() {
			this.Type = QueryType.Truncate;
		} 

		/// <summary>
		/// Unlike the other queries, failures from TruncateTable are not turned into an error
		/// result. They reach the caller.
		/// </summary>
		public override QueryResult Run() {
			QueryResult result = new QueryResult(this);

			FileManager.TruncateTable (this.table);
			result.Error = false;
			result.Message = "Table " + table.Name + " emptied";

			return result;
		}

		public void SetTable(string name) {
			this.table = new TableDesc (name);
		}

		public string GetTable() {
			return this.table.Name;
		}
	}
}
