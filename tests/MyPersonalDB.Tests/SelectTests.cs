/*
 * Tests SELECT over a small fixed dataset. It covers how the semantic actions nest WHERE
 * conditions, how AND and OR are evaluated, joins over two tables with and without masks, and how
 * NULL takes part in comparisons. CreatePeopleAndCities builds both tables in a fresh database.
 * Logical builds nested conditions the way the parser would.
 */
using System.Linq;
using System.Reflection;
using MyPersonalDB.sql;
using Xunit;
using static MyPersonalDB.Tests.Queries;

namespace MyPersonalDB.Tests {
    public class SelectTests {
        // people: ids 5, 3, 9, 1; bob's age given as NULL, cid's left out. cities: code 5 and 1, with a field id of their own
        private static void CreatePeopleAndCities(string database) {
            // Records are stored in insertion order, which is the row order every expected list
            // below follows.
            DatabaseTests.CreateFresh(database);
            CreateTable("people", Column("id", FieldType.Int, 4, true), Column("name", FieldType.Varchar, 20), Column("age", FieldType.Int, 4));
            CreateTable("cities", Column("code", FieldType.Int, 4, true), Column("city", FieldType.Char, 10), Column("id", FieldType.Int, 4));
            Ok(Insert("people", new ValueInt(5), new ValueString("'ann'"), new ValueInt(30)));
            Ok(Insert("people", new ValueInt(3), new ValueString("'bob'"), new ValueNull()));
            // This insert names only two of the three columns, so age is never given rather than
            // set to NULL.
            InsertQuery cid = new InsertQuery();
            cid.SetTable("people");
            cid.AddField("id"); // action 14
            cid.AddField("name");
            cid.AddValue(new ValueInt(9));
            cid.AddValue(new ValueString("'cid'"));
            Ok(cid.Run());
            Ok(Insert("people", new ValueInt(1), new ValueString("'dan'"), new ValueInt(20)));
            Ok(Insert("cities", new ValueInt(5), new ValueString("'rio'"), new ValueInt(1)));
            // Cities point back to people crosswise: code 5 has id 1 and code 1 has id 5. Joining
            // on code or on id therefore pairs the rows differently.
            Ok(Insert("cities", new ValueInt(1), new ValueString("'sp'"), new ValueInt(5)));
        }

        private static LogicalCondition Logical(ConditionItem v1, LogicalOperation op, ConditionItem v2) {
            return new LogicalCondition() { Val1 = v1, Op = op, Val2 = v2 }; // as pos25e26 makes it
        }

        [Fact]
        public void SemanticoJoinsConditionsWithTheirOperatorInAnyCase() {
            // The parse is made to fail so the condition it built can be read from Semantico's
            // private field before any query runs.
            Semantico semantico = new Semantico();
            // the ")" stops the parse after the last condition, before action 11 runs the query
            Assert.Throws<SyntaticError>(() => new Sintatico().Parse(new Lexico("SELECT a FROM t WHERE a > 3 and b Is NULL OR c is not null )"), semantico));
            LogicalCondition or = (LogicalCondition)typeof(Semantico).GetField("condition", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(semantico);
            // The tree nests to the left, as (a > 3 and b is null) or c is not null, so the OR
            // holds the AND as its first operand.
            LogicalCondition and = (LogicalCondition)or.Val1;
            Assert.Equal(LogicalOperation.Or, or.Op);
            Assert.Equal(LogicalOperation.And, and.Op);
            // IS NULL becomes an Equal condition and IS NOT NULL a Different one, the same forms
            // Where builds with ValueNull.
            Assert.Equal(Operation.Equal, ((Condition)and.Val2).Op);
            Assert.Equal(Operation.Different, ((Condition)or.Val2).Op);
        }

        [Fact]
        public void AndOrKeepTheRowsOfTheWholeCondition() {
            CreatePeopleAndCities("selandor");
            Condition idOver3 = Where("id", Operation.GreaterThan, new ValueInt(3));
            Condition ageUnder100 = Where("age", Operation.LowerThan, new ValueInt(100));
            // Only id 5 passes both tests. Id 9 has no age, and ids 3 and 1 fail id > 3.
            Assert.Equal(new[] { "name='ann'" }, Rows(Select("name", "people", Logical(idOver3, LogicalOperation.And, ageUnder100))));
            Condition id1 = Where("id", Operation.Equal, new ValueInt(1));
            // OR keeps ids 5, 9 and 1, in record order.
            Assert.Equal(new[] { "name='ann'", "name='cid'", "name='dan'" }, Rows(Select("name", "people", Logical(idOver3, LogicalOperation.Or, id1))));
            Condition id3 = Where("id", Operation.Equal, new ValueInt(3));
            Condition ageSet = Where("age", Operation.Different, new ValueNull());
            // (id 3 or id 1) and age not null: id 3's age is NULL, which leaves id 1.
            Assert.Equal(new[] { "name='dan'" }, Rows(Select("name", "people", Logical(Logical(id3, LogicalOperation.Or, id1), LogicalOperation.And, ageSet))));
        }

        [Fact]
        public void SeveralTablesGiveTheCombinationsThatSatisfyTheWhere() {
            CreatePeopleAndCities("seljoin");
            Condition join = new Condition(new ValueField(new FieldDesc("id", "people")), Operation.Equal, new ValueField(new FieldDesc("code", "cities")));
            // people.id = cities.code pairs id 5 with code 5 (rio) and id 1 with code 1 (sp).
            Assert.Equal(new[] { "name='ann' city='rio'", "name='dan' city='sp'" }, Rows(Select("name, city", "people, cities", join)));
            // Without a condition every pairing comes back: 4 people times 2 cities gives 8 rows.
            Assert.Equal(8, Rows(Select("name, city", "people, cities")).Count);
            // The masks p and c let each side name the id field that both tables have. people.id =
            // cities.id pairs id 5 with sp and id 1 with rio.
            Condition sameName = new Condition(new ValueField(new FieldDesc("id", "p")), Operation.Equal, new ValueField(new FieldDesc("id", "c")));
            Assert.Equal(new[] { "name='ann' town='sp'", "name='dan' town='rio'" }, Rows(Select("p.name, c.city AS town", "people p, cities c", sameName)));
            // An unqualified id exists in both tables, so the query reports an error.
            Assert.True(Select("id", "people, cities").Run().Error);
        }

        [Fact]
        public void NullIsNoValueToCompare() {
            CreatePeopleAndCities("selnull");
            // A NULL age and an age never given both fail age > 26, leaving id 5 with 30.
            Assert.Equal(new[] { "name='ann' age=30" }, Rows(Select("name, age", "people", Where("age", Operation.GreaterThan, new ValueInt(26)))));
            Condition idUnderAge = new Condition(new ValueField(new FieldDesc("id")), Operation.LowerThan, new ValueField(new FieldDesc("age")));
            // Field against field: id < age holds for 5 < 30 and 1 < 20, and rows without an age
            // drop out.
            Assert.Equal(new[] { "name='ann'", "name='dan'" }, Rows(Select("name", "people", idUnderAge)));
            // The mask n replaces id as the printed key.
            Assert.Equal(new[] { "n=5 age=30", "n=1 age=20" }, Rows(Select("id AS n, age", "people", idUnderAge)));
            // Equal against ValueNull matches the NULL age and the omitted one alike, so both
            // count as NULL.
            Assert.Equal(new[] { "id=3 age= name='bob'", "id=9 age= name='cid'" }, Rows(Select("id, age, name", "people", Where("age", Operation.Equal, new ValueNull()))));
            Assert.Equal(new[] { "id=5", "id=1" }, Rows(Select("id", "people", Where("age", Operation.Different, new ValueNull()))));
            // No id is NULL here, so nothing matches.
            Assert.Empty(Rows(Select("id", "people", Where("id", Operation.Equal, new ValueNull()))));
            Condition ageOver0 = new Condition(new ValueField(new FieldDesc("age", "people")), Operation.GreaterThan, new ValueInt(0));
            // Record keys count from 1 in insertion order. The search returns the keys of records
            // whose age in the named table passes the condition.
            Assert.Equal(new[] { "1", "4" }, FileManager.GetKeysBySearch(ageOver0).Select(key => key.ToString())); // the records of ann and dan, past bob's and cid's
        }
    }
}
