/*
 * Tests how failed queries report their error and how the results window lays out a result. Grid
 * opens a DGVResult on a result and reads its private grid by reflection. It then flattens the
 * header and rows into strings, so assertions compare plain text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MyPersonalDB.sql;
using Xunit;
using static MyPersonalDB.Tests.Queries;

namespace MyPersonalDB.Tests {
    public class ResultTests {
        // The results window's grid: its column names, then each row, cells parted by " | "
        private static List<string> Grid(QueryResult result) {
            using (DGVResult window = new DGVResult(result)) {
                // dataGridView1 is private, hence reflection. If the field is renamed, GetField
                // returns null and this line throws.
                DataGridView grid = (DataGridView)typeof(DGVResult).GetField("dataGridView1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
                List<string> lines = new List<string>() { string.Join(" | ", grid.Columns.Cast<DataGridViewColumn>().Select(c => c.Name)) };
                // The grid's placeholder row for new input is skipped. A null cell joins as empty
                // text, which is why a NULL age shows as "1 |  | 'a'".
                lines.AddRange(grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => string.Join(" | ", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value))));
                return lines;
            }
        }

        [Fact]
        public void FailedQueriesTellWhatWentWrong() {
            DatabaseTests.CreateFresh("resfail");
            CreateTable("t", Column("id", FieldType.Int, 4));
            // Two values for a one-column table: the insert comes back as an error result instead
            // of throwing.
            QueryResult insert = Insert("t", new ValueInt(1), new ValueInt(2));
            Assert.True(insert.Error);
            Assert.Equal("Número de campos e de valores incompatível.", insert.Message);
            QueryResult select = Select("id", "nope").Run();
            Assert.True(select.Error);
            // The message must not carry a stack trace, whose frames contain " at ".
            Assert.DoesNotContain(" at ", select.Message);
            Assert.False(select.HasContent());
        }

        [Fact]
        public void ResultsWindowShowsEmptyResultsAndNullColumns() {
            DatabaseTests.CreateFresh("resgrid");
            CreateTable("t", Column("id", FieldType.Int, 4), Column("age", FieldType.Int, 4), Column("name", FieldType.Varchar, 5));
            // With no rows the grid has no columns either, leaving only an empty header line.
            Assert.Equal(new[] { "" }, Grid(Select("id", "t").Run())); // no columns, no rows
            Ok(Insert("t", new ValueInt(1), new ValueNull(), new ValueString("'a'")));
            Ok(Insert("t", new ValueInt(2), new ValueInt(7), new ValueString("'b'")));
            Assert.Equal(new[] { "id | age | name", "1 |  | 'a'", "2 | 7 | 'b'" }, Grid(Select("id, age, name", "t").Run()));
            // The only matching row has a NULL age, so the column header stays and its single cell
            // is empty.
            Assert.Equal(new[] { "age", "" }, Grid(Select("age", "t", Where("id", Operation.Equal, new ValueInt(1))).Run()));
        }
    }
}
