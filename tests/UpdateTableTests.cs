/*
 * Tests UpdateTable.FillUpdateDataTable, which stages rows into numbered int and str columns with
 * a name list for each kind. Also tests SqlServerProject.Add, which copies rows into another
 * project of the same database.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BRISATIX.ECAD.DAL;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class UpdateTableTests
    {
        [Fact]
        public void StagesChangedRowsOfAProjectAndAddsThem()
        {
            int source;
            SqlServerProject db = ProjectDatabase.Open(out source);
            // The doubled quote is SQL escaping; the stored name is Set 'A'.
            db.ExecuteSQL("INSERT INTO DrawingSet (name, serialno, project_id) VALUES (N'Set ''A''', 1, " + source + ")");
            db.ExecuteSQL("INSERT INTO DrawingSet (name, serialno, project_id) VALUES (N'Set B', 2, " + source + ")");
            DataTable sets = db.GetTableBySQL2("SELECT serialno, name, id, project_id FROM DrawingSet WHERE project_id = " + source + " ORDER BY serialno");
            sets.Rows[1]["name"] = "Set C";

            UpdateTable.updateDTStruc changed = UpdateTable.FillUpdateDataTable(db, sets.Rows.Cast<DataRow>(), "DrawingSet", "ID", null, true, false, 1);
            // Numeric and string columns are listed apart, each name followed by a semicolon. The
            // key comes first in lower case, and project_id is not staged.
            Assert.Equal("id;serialno;", changed.m_nNames);
            Assert.Equal("name;", changed.m_sNames);
            Assert.Equal(new object[] { sets.Rows[1]["id"], 2, "Set C" }, new[] { changed.m_dt.Rows[1]["int1"], changed.m_dt.Rows[1]["int2"], changed.m_dt.Rows[1]["str1"] });
            // The staged string has its quote doubled again, ready for SQL text.
            Assert.Equal("Set ''A''", changed.m_dt.Rows[0]["str1"]);

            int target;
            db = ProjectDatabase.Open(out target);
            // Column serialno is listed, and the copied rows end up with a null serialno.
            db.Add("DrawingSet", sets.Rows.Cast<DataRow>(), new List<string> { "serialno" }, target, "id");
            DataTable added = db.GetTableBySQL2("SELECT name, serialno FROM DrawingSet WHERE project_id = " + target + " ORDER BY name");
            Assert.Equal(new[] { "Set 'A'", "Set C" }, added.Rows.Cast<DataRow>().Select(r => r["name"]));
            Assert.True(added.Rows.Cast<DataRow>().All(r => r.IsNull("serialno")));
            // An empty row list gives null rather than an empty staging table.
            Assert.Null(UpdateTable.FillUpdateDataTable(db, new DataRow[0], "DrawingSet", "id", null, true, true, 0));
        }
    }
}
