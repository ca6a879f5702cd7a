/*
 * Table reference by name with an optional mask; the one-argument constructor leaves Mask null.
 */
namespace MyPersonalDB.sql {

    public class TableDesc {

        public string Name { get; set; }

        public string Mask { get; set; }

        public TableDesc(string name) {
            Name = name;
            Mask = null;
        }

        public TableDesc(string name, string mask) {
            Name = name;
            Mask = mask;
        }

    }

}
