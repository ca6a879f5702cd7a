/*
 * Names a field by its name, with an optional table and mask. The shorter constructors leave Table
 * and Mask null.
 */
namespace MyPersonalDB.sql {
	/*  Field Descriptor, searches a field using table and mask
	 */
	public class FieldDesc {

		public string Table { get; set; }
		public string Name { get; set; }
		public string Mask { get; set; }

		public FieldDesc(string name) {
			this.Name = name;
			this.Table = null;
			this.Mask = null;
		}

		public FieldDesc(string name, string table) {
			this.Name = name;
			this.Table = table;
			this.Mask = null;
		}

		public FieldDesc(string name, string table, string mask) {
			this.Name = name;
			this.Table = table;
			this.Mask = mask;
		}
	}
}
