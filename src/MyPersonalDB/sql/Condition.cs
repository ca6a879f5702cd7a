/*
 * Holds one comparison of a WHERE clause and tests a row value against it: Verify compares the
 * given value with Val2 using Op, and Val1 is only stored.
 */
using System;


namespace MyPersonalDB.sql {

	/*  Conditions when the WHERE clause is used
	 */
	public class Condition : ConditionItem {
		public Value Val1 { get; set; }
		public Value Val2 { get; set; }
		public Operation Op { get; set; }

		public Condition () { 
		}

		public Condition(Value v1) {
			this.Val1 = v1;
		}

		public Condition(Value v1, Operation oper, Value v2) {
			this.Val1 = v1;
			this.Op = oper;
			this.Val2 = v2;
		}

		public bool IsLogical() {
			return false;
		}

		/// <summary>
		/// The checked value is the left side, so with LowerThan and Val2 = 5, a value of 3 gives
		/// true. toCheck must be the same Value kind as Val2, because the casts below assume it.
		/// </summary>
		public bool Verify(Value toCheck) {
			// A NULL value fails every comparison with a non-NULL constant, even Different: NULL
			// compared with 5 gives false.
			if (toCheck is ValueNull && !(Val2 is ValueNull)) {
				return false; // a comparison with NULL is false
			}
			if (this.Val2 is ValueInt) {
				ValueInt c = (ValueInt) Val2;
				ValueInt e = (ValueInt) toCheck;
				switch (Op) {
				case Operation.LowerThan:
					return e.CompareTo(c) < 0;
				case Operation.LowerEqual:
					return e.CompareTo(c) <= 0;
				case Operation.Equal:
					return e.CompareTo(c) == 0;
				case Operation.GreaterEqual:
					return e.CompareTo(c) >= 0;
				case Operation.GreaterThan:
					return e.CompareTo(c) > 0;
				case Operation.Different:
					return e.CompareTo(c) != 0;
				default:
					return false;
				}
			} else if (Val2 is ValueString) {
				ValueString c = (ValueString) Val2;
				ValueString e = (ValueString) toCheck;
				switch (Op) {
					case Operation.LowerThan:
						return e.CompareTo(c) < 0;
					case Operation.LowerEqual:
						return e.CompareTo(c) <= 0;
					case Operation.Equal:
						return e.CompareTo(c) == 0;
					case Operation.GreaterEqual:
						return e.CompareTo(c) >= 0;
					case Operation.GreaterThan:
						return e.CompareTo(c) > 0;
					case Operation.Different:
						return e.CompareTo(c) != 0;
					default:
						return false;
				}
			} else if (Val2 is ValueNull) {
				// Against a NULL constant, only Equal and Different are defined, and they act as
				// IS NULL and IS NOT NULL.
				switch (Op) {
					case Operation.Equal:
						if (toCheck is ValueNull) return true;
						else return false;
					case Operation.Different:
						if (toCheck is ValueNull) return false;
						else return true;
					default:
						throw new NotImplementedException("Can't make numeric comparations with NULL value.");
				}
			}

			// Reached when Val2 is unset or is another Value kind.
			throw new NotImplementedException("Value type not comparable.");
		}
	}
}
