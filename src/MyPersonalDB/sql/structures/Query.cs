/*
 * Base query: subclasses set Type and override Run, which here returns null.
 */
using System;

namespace MyPersonalDB.sql {

    public class Query {

        public QueryType Type {
            get;
            protected set;
        }

        public virtual QueryResult Run() {
            return null;
        }

    }

}
