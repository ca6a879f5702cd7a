/*
 * Condition node joining two sub-conditions with Or or And; IsLogical always returns true.
 */
namespace MyPersonalDB.sql {

    public class LogicalCondition : ConditionItem {

        public ConditionItem Val1 { get; set; }
        public ConditionItem Val2 { get; set; }
        public LogicalOperation Op { get; set; }

        public bool IsLogical() { return true; }

    }

}
