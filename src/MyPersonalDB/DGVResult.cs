/*
 * Shows a query result in a Windows Forms grid. Column names come from the keys of the first
 * result item, and each item becomes one row whose cells are matched to columns by key name.
 * SetText fills a rich text box alongside the grid.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MyPersonalDB.sql;

namespace MyPersonalDB {
    public partial class DGVResult : Form {
        public DGVResult() {
            InitializeComponent();
        }

        public DGVResult(QueryResult qr) {
            InitializeComponent();

            // Initialize the DataGridView.
            if (qr.content.Count == 0) {
                // An empty result leaves the grid with no columns and no rows.
                return;
            }
            // Only the first item fixes the columns, so a key found only in later items gets no
            // cell.
            dataGridView1.ColumnCount = qr.content[0].GetValues().Count;

            List<String> l = new List<string>(qr.content[0].GetValues().Keys);

            for (int i=0; i < dataGridView1.ColumnCount; i++) {
                dataGridView1.Columns[i].Name = l[i];
            }

            foreach(ItemResult ir in qr.content) {
                String[] row = new String[dataGridView1.ColumnCount];
                foreach(KeyValuePair<String, Value> vals in ir.GetValues()) {
                    // Cells are matched by name, so a column whose key an item lacks stays null in
                    // that row.
                    for(int i=0; i < dataGridView1.ColumnCount; i++) {
                        if(dataGridView1.Columns[i].Name.Equals(vals.Key)) {
                            row[i] = vals.Value.ToString();
                        }
                    }
                }
                dataGridView1.Rows.Add(row);
            }
        }

        public void setText(String text) {
            this.richTextBox1.Text = text;
        }
    }
} // End namespace
