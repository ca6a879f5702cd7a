/*
 * Tests creating, loading and dropping a database through the query objects, and the errors for
 * creating one twice or loading one that is gone. The other test classes call CreateFresh to start
 * from an empty database of their own name.
 */
using System;
using System.IO;
using MyPersonalDB.sql;
using Xunit;

// FileManager keeps the open database in a static: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MyPersonalDB.Tests {
    public class DatabaseTests {
        // Creates the database through its query, as action 11 runs it, after removing what a failed run left
        internal static void CreateFresh(string name) {
            // Dropping first lets a name be used again after a run that stopped before its own
            // drop. Without this step the create below reports an error, as the second test shows.
            if (FileManager.DatabaseExists(name)) {
                FileManager.DropDatabase(name);
            }
            CreateDatabaseQuery create = new CreateDatabaseQuery();
            create.SetDatabase(new Database(name));
            QueryResult result = create.Run();
            // Passing the message makes a failing assertion show why the create was refused.
            Assert.False(result.Error, result.Message);
        }

        [Fact]
        public void CreateSetAndDropDatabase() {
            CreateFresh("dbjobs");
            Assert.True(Directory.Exists(new Database("dbjobs").GetDirectory()));

            SetQuery set = new SetQuery();
            set.SetDatabase("dbjobs");
            Assert.Equal("Database dbjobs loaded", set.Run().Message);
            // A successful SET also replaces the static FileManager.DB, which later queries act
            // on.
            Assert.Equal("dbjobs", FileManager.DB.Name);

            DropDatabaseQuery drop = new DropDatabaseQuery();
            drop.SetDatabase("dbjobs");
            Assert.False(drop.Run().Error);
            Assert.False(FileManager.DatabaseExists("dbjobs"));
        }

        [Fact]
        public void CreateExistingAndSetMissingDatabaseFail() {
            CreateFresh("dbtwice");
            CreateDatabaseQuery again = new CreateDatabaseQuery();
            again.SetDatabase(new Database("dbtwice"));
            Assert.True(again.Run().Error);
            // The database is dropped through FileManager directly so that the SET below finds
            // nothing. In that case SET is expected to throw ArgumentException instead of
            // returning a result with Error set.
            FileManager.DropDatabase("dbtwice");

            SetQuery set = new SetQuery();
            set.SetDatabase("dbtwice");
            Assert.Throws<ArgumentException>(() => set.Run());
        }
    }
}
