using System;

namespace MyPersonalDB.sql {
    public class FieldDesc {

        public String Name { get; set; }

        public String Table { get; set; }

        public String Mask { get; set; }

        public FieldDesc(String name, String table) {
            Name = name;
            Table = table;
            Mask = null;
        }

        public FieldDesc(String name, String table, String mask) {
            Name = name;
            Table = table;
            Mask = mask;
        }

    } //END OF CLASS

}
