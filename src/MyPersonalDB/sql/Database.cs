/*
 * Keeps a database's name and its tables by name, and maps the name to a folder under the
 * application's data directory.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MyPersonalDB.sql {

	/*  Class to handle databases
	 */
	public class Database {
		public string Name { get; protected set; }
		private Dictionary<string, Table> tables;

		public Database(string name) {
			this.Name = name;
			this.tables = new Dictionary<string, Table> ();
		}

		/// <summary>
		/// Throws if a table with the same name was already added, because Dictionary.Add rejects
		/// duplicate keys.
		/// </summary>
		public void AddTable(Table table) {
			this.tables.Add (table.GetName (), table);
		}

		public bool TableExists(string table) {
			return this.tables.ContainsKey (table);
		}

		public string GetDirectory() {
			string dataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
			string directory = Path.Combine(dataDir, Name);
			// The trailing separator stops sibling folders from passing the prefix test: with data
			// at /app/data, the name "../data2" resolves to /app/data2 and is rejected.
			string fullData = Path.GetFullPath(dataDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string fullDirectory = Path.GetFullPath(directory);
			if (!fullDirectory.StartsWith(fullData, StringComparison.OrdinalIgnoreCase)) {
				throw new ArgumentException("Invalid database name: " + Name);
			}
			return directory;
		}

		public Table GetTable(string table) {
			return tables [table];
		}
	}
}
