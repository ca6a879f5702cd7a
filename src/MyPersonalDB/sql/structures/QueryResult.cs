/*
 * Outcome of running a Query: Error and Message start as false and empty, and content stays null
 * until SetContent.
 */
using System.Collections.Generic;

namespace MyPersonalDB.sql {
    public class QueryResult {

        private int rowsCount;
        public List<ItemResult> content;
        private Query query;

        public bool Error { get; set; }
        public string Message { get; set; }

        public QueryResult(Query query) {
            this.query = query;
            Error = false;
            Message = "";
        }

        public void SetContent(List<ItemResult> c) {            
            content = c;
        }

        /// <summary>
        /// An empty list still counts as content; only null does not.
        /// </summary>
        public bool HasContent() {
            if (content != null)
                return true;
            return false;
        }

    }

}
