/*
 * Tests the DataTable extension helpers and the expiring DataTableCache on tables held in memory.
 */
using System;
using System.Data;
using System.Threading;
using BRISATIX.ECAD.DAL;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class DataTableHelpersTests
    {
        [Fact]
        public void ColumnsAreReorderedRenamedAndTrackedAsModified()
        {
            DataTable table = new DataTable("Page");
            table.Columns.Add("id", typeof(int));
            table.Columns.Add("name", typeof(string));
            table.Columns.Add("page_id", typeof(int));

            // The named columns move to the front in the given order and the rest follow, which
            // gives page_id, id, name.
            table.SetColumnsOrder("page_id", "id");
            table.RenameColumn("page_id", "pageid");
            // Renaming a column that does not exist is expected to change nothing.
            table.RenameColumn("missing", "other");
            table.SetModifiedColumn(table.Columns["name"]);
            // DataTable column lookup ignores case, so NAME is the same column and the modified
            // list still holds it only once.
            table.SetModifiedColumn(table.Columns["NAME"]);
            table.Columns["id"].SetAllowNull(true);

            Assert.Equal(new[] { "pageid", "id", "name" }, new[] { table.Columns[0].ColumnName, table.Columns[1].ColumnName, table.Columns[2].ColumnName });
            Assert.Equal(new[] { "name" }, table.GetModifiedColumns());
            Assert.True(table.Columns["id"].GetAllowNull());
            Assert.False(table.Columns["name"].GetAllowNull());
        }

        [Fact]
        public void CacheExpiresAtItsTimeAndOnDemand()
        {
            DataTableCache cache = new DataTableCache();
            // A new cache with nothing set counts as expired.
            Assert.True(cache.IsExpired());

            cache.SetCache(new DataTable());
            cache.SetExpiration(TimeSpan.FromMinutes(1));
            Assert.False(cache.IsExpired());

            // The DateTime overload sets an absolute time, and a time already past expires the
            // cache at once.
            cache.SetExpiration(DateTime.Now.AddMilliseconds(-1));
            Assert.True(cache.IsExpired());

            cache.SetExpiration(DataTableCache.DURATION_60SECONDS);
            cache.Expire();
            Assert.True(cache.IsExpired());
        }
    }
}
