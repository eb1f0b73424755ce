/*
 * Drives DbCache against the tests' SQL Server database. Each test opens a new project, inserts
 * Symbol rows with plain SQL, empties the cache and then reads through it. Query loads a table
 * under a filter option (project, page, id or a custom column) and passes the cached table to a
 * callback that picks the rows. The tests check which rows get loaded, that cached rows stay stale
 * until their table is cleared, how hints and custom entries behave, and how ElectricalDbContext
 * reads long id lists. Each test clears the instance it gets from GetInstance first, so loads made
 * by another test cannot answer its queries.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using BRISATIX.ECAD.DAL;
using Bentley.Electrical.Data.Db;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class DbCacheTests
    {
        [Fact]
        public void CacheQueriesByProjectPageIdAndFilterAndClears()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            // Page ids are plain numbers in Symbol.page_id derived from the project id, so runs on
            // different projects use different pages: project 7 gives page 700, otherPage 701 and
            // the foreign page 702.
            int page = projectId * 100, otherPage = page + 1;
            int[] symbols = { AddSymbol(db, "-K1", page, 5, projectId), AddSymbol(db, "-K2", page, 6, projectId), AddSymbol(db, "-K3", otherPage, 5, projectId) };
            // Project id 0 keeps this row out of the project filter, so only the page filter can
            // load it.
            int foreign = AddSymbol(db, "-F1", page + 2, 5, 0);
            DbCache cache = DbCache.GetInstance();
            cache.ClearCache();

            DataTable ofProject = cache.Query(TableNames.Symbol, new DbCacheQueryOptions(DbCacheFilterOption.Project, projectId), t => t.AsEnumerable().Where(r => (int)r["project_id"] == projectId));
            Assert.Equal(symbols, ofProject.AsEnumerable().Select(r => (int)r["id"]));
            Assert.True(cache.IsInCache(TableNames.Symbol, new DbCacheQueryOptions(DbCacheFilterOption.Project, projectId)));
            // Only the three project rows are loaded so far; the foreign row joins the cached
            // table with the page query below.
            Assert.Equal(3, cache.GetTable(TableNames.Symbol).Rows.Count);

            DataTable onPage = cache.Query(TableNames.Symbol, new DbCacheQueryOptions(DbCacheFilterOption.Page, page + 2), t => t.AsEnumerable().Where(r => (int)r["page_id"] == page + 2));
            Assert.Equal(foreign, (int)onPage.Rows.Cast<DataRow>().Single()["id"]);
            DataTable byId = cache.Query(TableNames.Symbol, new DbCacheQueryOptions(DbCacheFilterOption.Id, symbols[1]), t => t.AsEnumerable().Where(r => (int)r["id"] == symbols[1]));
            Assert.Equal("-K2", byId.Rows[0]["name"]);
            // A Custom filter names its column in CustomFilter and takes its values through AddId;
            // the generated clause starts with a space so it can follow a SELECT.
            DbCacheQueryOptions ofDevice = new DbCacheQueryOptions(DbCacheFilterOption.Custom) { CustomFilter = "device_id" };
            ofDevice.AddId(5);
            Assert.Equal(" where device_id = 5", ofDevice.GenerateWhereStatement());
            // The callback also checks project_id because the cached table now holds the foreign
            // row, whose device is 5 as well.
            DataTable ofDevice5 = cache.Query(TableNames.Symbol, ofDevice, t => t.AsEnumerable().Where(r => (int)r["device_id"] == 5 && (int)r["project_id"] == projectId));
            Assert.Equal(new[] { symbols[0], symbols[2] }, ofDevice5.AsEnumerable().Select(r => (int)r["id"]));
            DataTable joined = cache.QueryEx1(TableNames.Symbol, "SELECT Symbol.* FROM Symbol WHERE page_id = " + otherPage, t => t.AsEnumerable().Where(r => (int)r["page_id"] == otherPage));
            Assert.Equal("-K3", joined.Rows[0]["name"]);

            cache.AddHint(TableNames.SymbolCP, 7);
            cache.AddHint(TableNames.SymbolCP, 7);
            // Adding the same hint twice keeps one entry, and after ClearHints GetHints gives null
            // rather than an empty list.
            Assert.Equal(new[] { 7 }, cache.GetHints(TableNames.SymbolCP));
            cache.ClearHints(TableNames.SymbolCP);
            Assert.Null(cache.GetHints(TableNames.SymbolCP));
            cache.SetCustomCache("nonSingleCps", new List<int> { 3 });
            Assert.Equal(new[] { 3 }, cache.GetCustomCache<int>("nonSingleCps"));

            // The name is changed behind the cache. The next query with the already loaded project
            // filter still returns -K1 from the cached table, and only after ClearCache for Symbol
            // does a query read -K9.
            db.ExecuteSQL("UPDATE Symbol SET name = N'-K9' WHERE id = " + symbols[0]);
            DbCacheQueryOptions byProject = new DbCacheQueryOptions(DbCacheFilterOption.Project, projectId);
            Assert.Equal("-K1", cache.Query(TableNames.Symbol, byProject, t => t.AsEnumerable().Where(r => (int)r["id"] == symbols[0])).Rows[0]["name"]);
            cache.ClearCache(TableNames.Symbol);
            Assert.Null(cache.GetTable(TableNames.Symbol));
            Assert.Equal("-K9", cache.Query(TableNames.Symbol, byProject, t => t.AsEnumerable().Where(r => (int)r["id"] == symbols[0])).Rows[0]["name"]);
            // Clearing one table keeps custom entries; the argument-less ClearCache drops them and
            // also forgets which filters were loaded.
            Assert.NotNull(cache.GetCustomCache<int>("nonSingleCps"));
            cache.ClearCache();
            Assert.Null(cache.GetCustomCache<int>("nonSingleCps"));
            Assert.False(cache.IsInCache(TableNames.Symbol, byProject));
        }

        /// <summary>
        /// After a table is cleared, reloading it under one filter must not count another filter as
        /// loaded, so the page query has to read the foreign row again.
        /// </summary>
        [Fact]
        public void ClearingATableForgetsEveryFilterItWasLoadedBy()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            int page = projectId * 100;
            int foreign = AddSymbol(db, "-F1", page + 2, 5, 0);
            AddSymbol(db, "-K1", page, 5, projectId);
            DbCache cache = DbCache.GetInstance();
            cache.ClearCache();
            DbCacheQueryOptions byProject = new DbCacheQueryOptions(DbCacheFilterOption.Project, projectId);
            DbCacheQueryOptions onForeignPage = new DbCacheQueryOptions(DbCacheFilterOption.Page, page + 2);
            cache.Query(TableNames.Symbol, byProject, null);
            cache.Query(TableNames.Symbol, onForeignPage, null);

            cache.ClearCache(TableNames.Symbol);
            cache.Query(TableNames.Symbol, byProject, null);
            DataTable onPage = cache.Query(TableNames.Symbol, onForeignPage, t => t.AsEnumerable().Where(r => (int)r["page_id"] == page + 2));
            Assert.Equal(foreign, (int)onPage.Rows.Cast<DataRow>().Single()["id"]);
        }

        [Fact]
        public void QueriesWithoutOptionsCallbackOrResultAndAfterAFailedQueryAreAnswered()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            int symbol = AddSymbol(db, "-K1", projectId * 100, 5, projectId);
            DbCache cache = DbCache.GetInstance();
            cache.ClearCache();

            // A failing statement surfaces as SqlException and the cache still answers the next
            // query; with a null callback QueryEx1 gives null.
            Assert.Throws<SqlException>(() => cache.QueryEx1(TableNames.Symbol, "SELECT * FROM NoSuchTable", null));
            Assert.Null(cache.QueryEx1(TableNames.Symbol, "SELECT * FROM Symbol WHERE id = " + symbol, null));
            cache.ClearCache(TableNames.Symbol);
            // A callback that returns null makes Query hand back the cached table itself, the same
            // object GetTable returns.
            DataTable whole = cache.Query(TableNames.Symbol, new DbCacheQueryOptions(DbCacheFilterOption.Id, symbol), t => null);
            Assert.Same(cache.GetTable(TableNames.Symbol), whole);
            // Null options are accepted; the second pass meets the table already loaded by the
            // first.
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal("-K1", cache.Query(TableNames.Symbol, null, t => t.AsEnumerable().Where(r => (int)r["id"] == symbol)).Rows[0]["name"]);
            }
        }

        [Fact]
        public void IdListsAreReadInBatchesBelowAThousand()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            int first = AddSymbol(db, "-K1", projectId * 100, 5, projectId), last = AddSymbol(db, "-K2", projectId * 100, 5, projectId);
            // 1002 ids: the two real symbols at either end and 1000 negative ids between them that
            // no inserted row has, so the two real ids land in different batches when the list is
            // split below a thousand.
            List<int> ids = new List<int> { first };
            ids.AddRange(Enumerable.Range(1, 1000).Select(i => -i));
            ids.Add(last);
            ElectricalDbContext context = new ElectricalDbContext();

            DataTable table = context.GetTableByIntList("SELECT id, name FROM Symbol WHERE id IN ({0})", ids);
            Assert.Equal(new[] { "-K1", "-K2" }, table.AsEnumerable().Select(r => r["name"]));
            // An empty list yields a table without columns.
            Assert.Empty(context.GetTableByIntList("SELECT id FROM Symbol WHERE id IN ({0})", new List<int>()).Columns);
        }

        /// <summary>
        /// The new id is read back with max(id), which is the inserted row's id only while nothing
        /// else inserts into Symbol meanwhile; the assembly runs the tests one at a time.
        /// </summary>
        private static int AddSymbol(SqlServerProject db, string name, int page, int device, int projectId)
        {
            db.ExecuteSQL("INSERT INTO Symbol (name, page_id, device_id, project_id) VALUES (N'" + name + "', " + page + ", " + device + ", " + projectId + ")");
            return (int)db.GetObjectBySQL("SELECT max(id) FROM Symbol");
        }
    }
}
