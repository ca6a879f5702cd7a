using System;


namespace MyPersonalDB.sql {

	/*  Class to handle POE fields
	 */
	public class Field {

		private Table table;

		private string name;
		private byte id;
		private FieldType type;

		private Value defaultValue;
		private bool hasIndex;
		private bool acceptsNull;
		private int size;
		private Index index;
		private Field references;

		/// <summary>
		/// Built from the stored description. The table stays null until SetTable, and GetDesc
		/// needs it.
		/// </summary>
		public Field(JsonField jsonField) {
			this.id = jsonField.id;
			this.name = jsonField.name;
			this.type = jsonField.type;
			this.acceptsNull = jsonField.isNull;
			this.defaultValue = jsonField.defaultValue;
			this.hasIndex = jsonField.hasIndex;
			this.size = jsonField.size;
			this.index = jsonField.index;
			this.references = jsonField.references;
		}


		/// <summary>
		/// No table and id 0. Both are set later, once the field is added to a table.
		/// </summary>
		public Field(string field) {
			this.name = field;
			this.table = null;
			this.id = 0;
		}

		public Field(string field, Table table) {
			this.name = field;
			this.table = table;
			// The id is the number of fields already in the table, so fields added in order get 0,
			// 1, 2... The byte cast wraps after 255, so a 257th field gets 0.
			this.id = (byte) this.table.GetFields().Count;
		}

		public Field(string field, Table table, byte id) {
			this.name = field;
			this.table = table;
			this.id = id;
		}

		/// <summary>
		/// Needs the table to be set, or this throws.
		/// </summary>
		public FieldDesc GetDesc() {
			return new FieldDesc (this.name, this.table.GetName ());
		}

		/* *** Getters *** */
		public byte GetId() {
			return this.id;
		}

		public string GetName() {
			return this.name;
		}

		public Table GetTable() {
			return this.table;
		}

		/// <summary>
		/// This hides object.GetType(). Called on a Field variable, it returns the column's
		/// FieldType.
		/// </summary>
		public FieldType GetType() {
			return this.type;
		}

		/*  Returns the Index type if there's an index in the field,
		 *  otherwise returns IndexType.Null
		 */
		public IndexType GetIndexType() {
			// Relies on hasIndex being true only when index is non-null, as SetIndex and
			// SetFullDetails keep it.
			if (this.hasIndex)
				return this.index.GetType ();

			return IndexType.Null;
		}

		public int GetSize() {
			return this.size;
		}

		public Value GetDefaultValue() {
			return this.defaultValue;
		}

		public bool AcceptsNull() {
			return this.acceptsNull;
		}

		/// <summary>
		/// Same result as GetReferences.
		/// </summary>
		public Field Reference() {
			return this.references;
		}

		public bool HasIndex() {
			return this.hasIndex;
		}

		public Index GetIndex() {
			return this.index;
		}

		public Field GetReferences() {
			return this.references;
		}

		/* *** Setters *** */
		public void SetId(byte id) {
			this.id = id;
		}

		public void SetTable(Table table) {
			this.table = table;
		}

		public void SetType(FieldType type) {
			this.type = type;
		}

		public void SetSize(int size) {
			this.size = size;
		}

		/* If not null, accept no value in this field */
		public void SetAcceptsNull(bool accepts) {
			this.acceptsNull = accepts;
		}

		/* The Default Value of a field if left empty */
		public void SetDefaultValue(Value defaultVal) {
			this.defaultValue = defaultVal;
		}

		/* SetIndex does the same job as SetHasIndex and setIndexType (which are
		 * omitted) except it's arguments aren't bool or IndexType. It instead
		 * expects an Index object, with all the required values
		 */
		public void SetIndex(Index index) {
			// hasIndex follows the null check, so it always agrees with index.
			this.hasIndex = (index == null? false : true);
			this.index = index;
		}

		/*  This function does the same job as setting all values at once. If the
		 *  index is not null, then hasIndex and Index both target the given Index.
		 *  Type, size and AcceptsNull are the same.
		 */
		public void SetFullDetails(FieldType type, int size, bool acceptsNull, Index index) {
			// The default value and references are left as they were.
			this.type = type;
			this.size = size;
			this.acceptsNull = acceptsNull;

			if (index == null) {
				this.hasIndex = false;
				this.index = null;
			} else {
				this.hasIndex = true;
				this.index = index;
			}
		}
	}
}
