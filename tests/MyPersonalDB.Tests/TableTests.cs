/*
 * Tests table operations, each on a fresh database. It covers create, insert and select; the
 * primary key index with keys out of order, repeated and textual; TRUNCATE and DROP TABLE; and
 * defaults read back after a reload. The Queries helpers build and run each statement, and
 * counters are read through FileManager.DB.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MyPersonalDB.sql;
using Xunit;
using static MyPersonalDB.Tests.Queries;

namespace MyPersonalDB.Tests {
    public class TableTests {
        [Fact]
        public void CreateTableThenInsertAndSelect() {
            DatabaseTests.CreateFresh("tbjobs");
            CreateTable("people", Column("id", FieldType.Int, 4, true), Column("name", FieldType.Varchar, 10));
            Ok(Insert("people", new ValueInt(1), new ValueString("'ann'")));
            Ok(Insert("people", new ValueInt(2), new ValueString("'bob'")));
            Assert.Equal(new[] { "id=1 name='ann'", "id=2 name='bob'" }, Rows(Select("id, name", "people")));
            // GetRegistrys counts the stored records, two after two inserts.
            Assert.Equal(2u, FileManager.DB.GetTable("people").GetRegistrys());
        }

        [Fact]
        public async Task KeyIndexStaysInOrderAndTakesRepeatedKeys() {
            DatabaseTests.CreateFresh("tbindex");
            CreateTable("t", Column("id", FieldType.Int, 4, true));
            foreach (int id in new[] { 5, 3, 9, 1 }) {
                // Keys arrive out of order, so the searches below show that the index selects by
                // value. The rows still come back in record order, such as 3 before 1.
                Ok(Insert("t", new ValueInt(id)));
            }
            Assert.Equal(new[] { "id=3", "id=1" }, Rows(Select("id", "t", Where("id", Operation.LowerEqual, new ValueInt(3)))));
            Assert.Equal(new[] { "id=5", "id=9" }, Rows(Select("id", "t", Where("id", Operation.GreaterThan, new ValueInt(3)))));
            // The first repeated key is inserted on a worker task with a ten-second limit. If the
            // insert never returns, the test fails instead of hanging.
            Task<QueryResult> repeated = Task.Run(() => Ok(Insert("t", new ValueInt(3))));
            Assert.Same(repeated, await Task.WhenAny(repeated, Task.Delay(10000))); // an INSERT of a key already there returns
            // Awaiting raises any assertion failure that Ok threw inside the task.
            await repeated;
            Ok(Insert("t", new ValueInt(3)));
            Ok(Insert("t", new ValueInt(3)));
            // Rows are sorted as strings, so the checks do not depend on the order in which the
            // index yields repeated keys.
            Func<Operation, string> ids = op => string.Join(" ", Rows(Select("id", "t", Where("id", op, new ValueInt(3)))).OrderBy(row => row));
            Assert.Equal("id=3 id=3 id=3 id=3", ids(Operation.Equal)); // each repeated key, on both sides of the one the search meets
            // GreaterEqual takes all four 3s plus 5 and 9, while GreaterThan takes none of the 3s.
            Assert.Equal("id=3 id=3 id=3 id=3 id=5 id=9", ids(Operation.GreaterEqual));
            Assert.Equal("id=5 id=9", ids(Operation.GreaterThan));
            Assert.Equal("id=1 id=3 id=3 id=3 id=3", ids(Operation.LowerEqual));
            Assert.Equal("id=1", ids(Operation.LowerThan));
            // Key 9, inserted before the repeated 3s, is still found by equality.
            Assert.Equal(new[] { "id=9" }, Rows(Select("id", "t", Where("id", Operation.Equal, new ValueInt(9)))));
        }

        [Fact]
        public void TextKeyIsFoundThroughItsIndex() {
            DatabaseTests.CreateFresh("tbtext");
            // With a Varchar primary key, equality and greater-than search text. The quoted 'c' is
            // the only key above 'b'.
            CreateTable("t", Column("code", FieldType.Varchar, 8, true), Column("n", FieldType.Int, 4));
            Ok(Insert("t", new ValueString("'b'"), new ValueInt(2)));
            Ok(Insert("t", new ValueString("'a'"), new ValueInt(1)));
            Ok(Insert("t", new ValueString("'c'"), new ValueInt(3)));
            Assert.Equal(new[] { "code='b' n=2" }, Rows(Select("code, n", "t", Where("code", Operation.Equal, new ValueString("'b'")))));
            Assert.Equal(new[] { "code='c'" }, Rows(Select("code", "t", Where("code", Operation.GreaterThan, new ValueString("'b'")))));
        }

        [Fact]
        public void TruncateEmptiesOnlyItsTableAndStartsItsCountsAgain() {
            DatabaseTests.CreateFresh("tbtrunc");
            CreateTable("t", Column("id", FieldType.Int, 4, true));
            CreateTable("t2", Column("x", FieldType.Int, 4));
            Ok(Insert("t", new ValueInt(7)));
            Ok(Insert("t2", new ValueInt(8)));
            // The key of t is searched once before the truncate, and the search after it shows
            // that lookups still work on the emptied table.
            Rows(Select("id", "t", Where("id", Operation.Equal, new ValueInt(7))));

            TruncateQuery truncate = new TruncateQuery();
            truncate.SetTable("t");
            Ok(truncate.Run());
            Assert.Empty(Rows(Select("id", "t")));
            // t2 keeps its row, since truncating touches only the named table.
            Assert.Equal(new[] { "x=8" }, Rows(Select("x", "t2")));

            Ok(Insert("t", new ValueInt(4)));
            Table t = FileManager.DB.GetTable("t");
            // After the truncate and one insert, the record count and the last key are both 1, so
            // numbering starts again.
            Assert.Equal(1u, t.GetRegistrys());
            Assert.Equal(1u, t.GetLastKey());
            Assert.Equal(new[] { "id=4" }, Rows(Select("id", "t", Where("id", Operation.Equal, new ValueInt(4)))));
        }

        [Fact]
        public void DropTableLeavesOthersAndItsNameFree() {
            DatabaseTests.CreateFresh("tbdrop");
            CreateTable("t", Column("id", FieldType.Int, 4, true));
            CreateTable("tab", Column("x", FieldType.Int, 4));
            Ok(Insert("tab", new ValueInt(8)));

            DropTableQuery drop = new DropTableQuery();
            drop.SetTable("t");
            Ok(drop.Run());
            Assert.False(FileManager.DB.TableExists("t"));
            Assert.Equal(new[] { "x=8" }, Rows(Select("x", "tab")));
            // This create goes through Ok, so it must succeed now that the name is free.
            CreateTable("t", Column("id", FieldType.Int, 4));
        }

        [Fact]
        public void DefaultValuesAreReadBack() {
            DatabaseTests.CreateFresh("tbdefault");
            // Defaults of 18 and NULL are stored with the columns.
            CreateTable("t", Column("age", FieldType.Int, 4, false, new ValueInt(18)), Column("z", FieldType.Int, 4, false, new ValueNull()));

            SetQuery set = new SetQuery();
            set.SetDatabase("tbdefault");
            // The database is loaded again with SET before the table is read, so the defaults
            // checked below are the ones that come back from the load.
            Ok(set.Run());
            Table t = FileManager.DB.GetTable("t");
            Assert.Equal("18", t.GetField("age").GetDefaultValue().ToString());
            // A NULL default comes back as a ValueNull object, not as a null reference.
            Assert.IsType<ValueNull>(t.GetField("z").GetDefaultValue());
        }
    }
}
