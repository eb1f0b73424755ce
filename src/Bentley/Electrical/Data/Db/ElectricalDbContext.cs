/*
 * Reads and writes the electrical project's records (pages, symbols, connection points, devices,
 * branches, wires, wire numbers, wire properties and related tables) and turns each DataRow into
 * its entity object. Most readers ask the DbCache singleton for a table, passing load options
 * (project, page, id list or custom filter) and a LINQ row filter, then map every returned row.
 * Other readers and the writers go straight to Utility.s_db, either with SQL text or with DataRows
 * built for its Save methods. Branch and connection point mappers leave id hints in DbCache, which
 * GetSymbolCPById and IsSingleWireCP fold into one batched load and then clear. The current
 * project comes from s_db through the ProjectId property.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using BRISATIX.ECAD.DAL;

namespace Bentley.Electrical.Data.Db
{
    /// <summary>
    /// One instance serves every factory interface listed here, so all callers share its lock. The
    /// methods marked MethodImpl(Synchronized) lock on this instance, so two of them never run at
    /// once on the same object. The unmarked methods (writers, raw SQL readers, IsSingleWireCP, the
    /// list overloads) take no lock at all.
    /// </summary>
    internal class ElectricalDbContext : IPageBranchFactory, IPageFormatFactory, IPageLinkFactory, IPartNumberFactory, ITempPotentialFactory, IBranchFactory, IDeviceFactory, IDrawingSetFactory, IForceConnectionFactory, IInstallationFactory, ILocationFactory, ILogicalLineFactory, IPageFactory, IParentDeviceFactory, IPotentialFactory, IPotentialGroupIndexFactory, IProjectFactory, ISymbolAttributeFactory, ISymbolCPFactory, ISymbolFactory, IWireNoTextFactory, IWirePropertyFactory
    {
        #region 基本 Sql

        /// <summary>
        /// 导线 Sql
        /// </summary>
        private const string SQL_LOGICALLINE = "SELECT id,x1,y1,x2,y2,page_id,potential_id,branch_id,PagePotential_id," +
            "PageBranch_id,wireproperty_id,cable_id,type,drawingmode,style,color,handle,bias,layer,project_id FROM LogicalLine";

        /// <summary>
        /// 导线号文字 Sql
        /// </summary>
        private const string SQL_WIRENOTEXT = "SELECT id, name, IsManual, tag, branchlabel, installation_id, location_id, " +
            "page_id, handle, handle2, logicalline_id, project_id FROM WireNoText";

        /// <summary>
        /// 电线属性 Sql
        /// </summary>
        private const string SQL_WIREPROPERTY = "SELECT wireproperty.id, wireproperty.gauge, wireproperty.color, " +
            "wireproperty.voltage, wireproperty.linecurrent, wireproperty.lineuse, wireproperty.type, wireproperty.partnumber, " +
            "wireproperty.user1, wireproperty.user2, wireproperty.user3, wireproperty.user4, wireproperty.user5, wireproperty.user6, " +
            "wireproperty.user7, wireproperty.user8, wireproperty.user9, wireproperty.user10, wireproperty.project_id FROM WireProperty";
        #endregion
        /// <summary>
        /// 根据DataRow获取 PageBranch对象
        /// </summary>
        /// <param name="row">DataRow对象</param>
        /// <returns>PageBranch对象，无匹配数据时返回null</returns>
        private PageBranch GetPageBranchByDataRow(DataRow row)
        {
            // Rows taken from table.Rows are never null, so this guard only matters for a caller
            // that passes a row it got elsewhere.
            if (row == null)
            {
                return null;
            }

            // id, cp1_id, cp2_id and project_id go through Convert.ToInt32, so a NULL in any of
            // them throws InvalidCastException. The remaining columns pass through
            // Utility.ToNullable into nullable fields.
            return new PageBranch
            {
                id = Convert.ToInt32(row["id"]),
                PagePotential_id = Utility.ToNullable<int>(row["PagePotential_id"]),
                page_id = Utility.ToNullable<int>(row["page_id"]),
                cp1_id = Convert.ToInt32(row["cp1_id"]),
                cp2_id = Convert.ToInt32(row["cp2_id"]),
                group_index = Utility.ToNullable<int>(row["group_index"]),
                isforce = Utility.ToNullable<int>(row["isforce"]),
                project_id = Convert.ToInt32(row["project_id"]),
                refid = Utility.ToNullable<int>(row["refid"])
            };
        }

        /// <summary>
        /// 根据DataTable获取 PageBranch列表
        /// </summary>
        /// <param name="table">DataTable对象</param>
        /// <returns>PageBranch列表，无匹配数据时返回空列表</returns>
        private List<PageBranch> GetPageBranchByDataTable(DataTable table)
        {
            // Rows are mapped in table order, so the id ordering set up by the calling query
            // carries over into the list. An empty table gives an empty list. A null table would
            // throw on table.Rows, which is why every caller checks for null before calling here.
            List<PageBranch> list = new List<PageBranch>();

            foreach (DataRow row in table.Rows)
            {
                list.Add(GetPageBranchByDataRow(row));
            }

            return list;
        }

        /// <summary>
        /// Returns a collection of page branches identified by the projectId
        /// </summary>
        /// <param name="projectId">A int containing the ProjectId</param>
        /// <returns>A list of PageBranch objects</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<PageBranch> GetPageBranchByProject(int projectId)
        {
            // The cache load is scoped to the project, and the row filter then keeps that
            // project's rows in ascending id order. A null table from the cache is returned as
            // null, not as an empty list, so callers have to handle both.
            DataTable table = DbCache.GetInstance().Query(TableNames.PageBranch, new DbCacheQueryOptions(DbCacheFilterOption.Project, projectId), t =>
                (from myRow in t.AsEnumerable()
                             where myRow.Field<int>("project_id") == projectId
                             orderby myRow.Field<int>("id")
                             select myRow));

            if (table != null)
            {
                return this.GetPageBranchByDataTable(table);
            }

            return null;
        }

        /// <summary>
        /// 根据页号获取 PageBranch列表
        /// </summary>
        /// <returns>PageBranch列表，无匹配数据时返回空列表</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<PageBranch> GetPageBranchByPage(int pageId)
        {
            // The cache load here is scoped by page rather than by project. page_id is nullable in
            // this table, so it is compared as int?, and rows with no page never equal pageId.
            DataTable table = DbCache.GetInstance().Query(TableNames.PageBranch, new DbCacheQueryOptions(DbCacheFilterOption.Page, pageId), t =>
                (from myRow in t.AsEnumerable()
                 where myRow.Field<int?>("page_id") == pageId
                 orderby myRow.Field<int>("id")
                 select myRow));

            if (table != null)
            {
                return this.GetPageBranchByDataTable(table);
            }

            return null;
        }

        /// <summary>
        /// 创建DataRow
        /// </summary>
        /// <param name="pageBranch">对象</param>
        /// <returns>DataRow</returns>
        private DataRow CreatePageBranchDataRow(PageBranch pageBranch)
        {
            // The table comes from s_db.CreateDataTable for PageBranch. Its save columns drop the
            // underscore used when reading: pageid, cp1id and projectid here versus page_id,
            // cp1_id and project_id in the mapper; group_index, isforce and refid keep their
            // names. NewRow does not add the row to that table; the row is only handed to
            // SavePageBranch.
            DataTable table = Utility.s_db.CreateDataTable(ECTTYPE_ENUM.PageBranch);
            DataRow row = table.NewRow();

            row["id"] = pageBranch.id;

            // Each nullable field is written only when it has a value. Otherwise the column keeps
            // whatever NewRow gave it.
            if (pageBranch.PagePotential_id.HasValue)
            {
                row["pagepotentialid"] = pageBranch.PagePotential_id.Value;
            }

            if (pageBranch.page_id.HasValue)
            {
                row["pageid"] = pageBranch.page_id.Value;
            }

            row["cp1id"] = pageBranch.cp1_id;
            row["cp2id"] = pageBranch.cp2_id;

            if (pageBranch.group_index.HasValue)
            {
                row["group_index"] = pageBranch.group_index.Value;
            }

            if (pageBranch.isforce.HasValue)
            {
                row["isforce"] = pageBranch.isforce.Value;
            }

            row["projectid"] = pageBranch.project_id;

            if (pageBranch.refid.HasValue)
            {
                row["refid"] = pageBranch.refid.Value;
            }

            return row;
        }

        /// <summary>
        /// AddPageBranch and UpdatePageBranch send the same kind of row and differ only in the
        /// second argument to SavePageBranch: 1 here, 0 in the update. The add passes on the int
        /// that SavePageBranch returns.
        /// </summary>
        public int AddPageBranch(PageBranch pageBranch)
        {
            return Utility.s_db.SavePageBranch(this.CreatePageBranchDataRow(pageBranch), 1);
        }

        public void UpdatePageBranch(PageBranch pageBranch)
        {
            Utility.s_db.SavePageBranch(this.CreatePageBranchDataRow(pageBranch), 0);
        }

        /// <summary>
        /// Deletes a branch
        /// </summary>
        /// <param name="pageBranch">Page branch</param>
        public void DeletePageBranch(PageBranch pageBranch)
        {
            StringBuilder sb = new StringBuilder();
            // The delete matches the primary key only; every other field of pageBranch is ignored.
            // The cached PageBranch table is not touched here, unlike DeleteForceConnection, which
            // also removes its cached row.
            sb.Append("DELETE FROM PageBranch WHERE id=").Append(pageBranch.id);
            string sql = sb.ToString();

            Utility.s_db.ExecuteSQL(sql);
            sb = null;
        }

        /// <summary>
        /// 根据DataRow获取 PageFormat对象
        /// </summary>
        /// <param name="row">DataRow对象</param>
        /// <returns>PageFormat对象，无匹配数据时返回null</returns>
        private PageFormat GetPageFormatByDataRow(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            // name and settings use ToString, and DBNull.ToString() returns an empty string, so a
            // NULL in the table reaches the object as "" and not as null. refid is the only
            // nullable int.
            return new PageFormat
            {
                id = Convert.ToInt32(row["id"]),
                name = row["name"].ToString(),
                settings = row["settings"].ToString(),
                project_id = Convert.ToInt32(row["project_id"]),
                refid = Utility.ToNullable<int>(row["refid"])
            };
        }

        /// <summary>
        /// 根据DataTable获取 PageFormat列表
        /// </summary>
        /// <param name="table">DataTable对象</param>
        /// <returns>PageFormat列表，无匹配数据时返回空列表</returns>
        private List<PageFormat> GetPageFormatsByDataTable(DataTable table)
        {
            // This helper has the same contract as the other list helpers: one object per row, in
            // table order, and an empty list for an empty table.
            List<PageFormat> list = new List<PageFormat>();

            foreach (DataRow row in table.Rows)
            {
                list.Add(GetPageFormatByDataRow(row));
            }

            return list;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public IList<PageFormat> GetPageFormatByProject(int projectId)
        {
            // Same pattern as the page branch reader: a project-scoped cache load, a filter on
            // project_id, ascending id order, and a null table returned as null.
            DataTable table = DbCache.GetInstance().Query(TableNames.PageFormat, new DbCacheQueryOptions(DbCacheFilterOption.Project, projectId), t =>
                (from myRow in t.AsEnumerable()
                 where myRow.Field<int>("project_id") == projectId
                 orderby myRow.Field<int>("id")
                 select myRow));

            if (table != null)
            {
                return this.GetPageFormatsByDataTable(table);
            }
            return null;
        }


        /// <summary>
        /// Return the PageFormat object identified by the PK
        /// </summary>
        /// <param name="id">Id</param>
        /// <returns>PageFormat</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public PageFormat GetPageFormatById(int id)
        {
            // The cache is loaded for the current ProjectId, not for a project taken from the
            // format. The row filter matches on id alone, and the first matching row is mapped;
            // with no match the result is null.
            DataTable table = DbCache.GetInstance().Query(TableNames.PageFormat, new DbCacheQueryOptions(DbCacheFilterOption.Project, ProjectId), t =>
                (from myRow in t.AsEnumerable()
                 where myRow.Field<int>("id") == id
                 select myRow));

            if (table != null && table.Rows.Count > 0)
            {
                return GetPageFormatByDataRow(table.Rows[0]);
            }

            return null;
        }
        #region PageLink
        /// <summary>
        /// 根据DataRow获取 PageLink对象
        /// </summary>
        /// <param name="row">DataRow对象</param>
        /// <returns>PageLink对象，无匹配数据时返回null</returns>
        private PageLink GetPageLinkByDataRow(DataRow row)
        {
            if (row == null)
            {
                return null;
            }
            // PageLink has no id column. symbolcp_id, symbol_id, device_id, parent_device_id,
            // type, page_id and project_id are required integers, and a NULL in any of them throws
            // in Convert.ToInt32.
            PageLink PageLink = new PageLink();

            PageLink.symbolcp_id = Convert.ToInt32(row["symbolcp_id"]);
            PageLink.symbol_id = Convert.ToInt32(row["symbol_id"]);
            PageLink.device_id = Convert.ToInt32(row["device_id"]);
            PageLink.parent_device_id = Convert.ToInt32(row["parent_device_id"]);
            PageLink.type = Convert.ToInt32(row["type"]);

            // group_name and layer are assigned only when the column is not NULL.
            // DBNull.ToString() would give "", so a NULL column instead leaves the field
            // unassigned.
            if (row["group_name"] != DBNull.Value)
            {
                PageLink.group_name = row["group_name"].ToString();
            }

            PageLink.cable_symbol_id = Utility.ToNullable<int>(row["cable_symbol_id"]);
            PageLink.wirenotext_id = Utility.ToNullable<int>(row["wirenotext_id"]);

            if (row["layer"] != DBNull.Value)
            {
                PageLink.layer = row["layer"].ToString();
            }

            PageLink.targetcp_id = Utility.ToNullable<int>(row["targetcp_id"]);
            PageLink.pagepotential_id = Utility.ToNullable<int>(row["pagepotential_id"]);
            PageLink.page_id = Convert.ToInt32(row["page_id"]);
            PageLink.project_id = Convert.ToInt32(row["project_id"]);

            return PageLink;
        }

        /// <summary>
        /// 创建DataRow
        /// </summary>
        /// <param name="pageLink">对象</param>
        /// <returns>DataRow</returns>
        private DataRow CreatePageLinkDataRow(PageLink pageLink)
        {
            // The save row uses underscore-free column names (symbolcpid, deviceid,
            // parentdeviceid, pageid, projectid and so on). The text fields are copied only when
            // not null, and the nullable ids only when they have a value.
            DataTable table = Utility.s_db.CreateDataTable(ECTTYPE_ENUM.PageLink);
            DataRow row = table.NewRow();
            row["symbolcpid"] = pageLink.symbolcp_id;
            row["symbolid"] = pageLink.symbol_id;
            row["deviceid"] = pageLink.device_id;
            row["parentdeviceid"] = pageLink.parent_device_id;
            row["type"] = pageLink.type;

            if (pageLink.group_name != null)
            {
                row["group_name"] = pageLink.group_name;
            }

            if (pageLink.cable_symbol_id.HasValue)
            {
                row["cablesymbolid"] = pageLink.cable_symbol_id.Value;
            }

            if (pageLink.wirenotext_id.HasValue)
            {
                row["wirenotextid"] = pageLink.wirenotext_id.Value;
            }

            if (pageLink.layer != null)
            {
                row["layer"] = pageLink.layer;
            }

            if (pageLink.targetcp_id.HasValue)
            {
                row["targetcpid"] = pageLink.targetcp_id.Value;
            }

            if (pageLink.pagepotential_id.HasValue)
            {
                row["pagepotentialid"] = pageLink.pagepotential_id.Value;
            }

            row["pageid"] = pageLink.page_id;
            row["projectid"] = pageLink.project_id;

            return row;
        }

        /// <summary>
        /// 根据DataTable获取 PageLink列表
        /// </summary>
        /// <param name="table">DataTable对象</param>
        /// <returns>PageLink列表，无匹配数据时返回空列表</returns>
        private List<PageLink> GetPageLinkByDataTable(DataTable table)
        {
            List<PageLink> list = new List<PageLink>();

            // One PageLink per row, in the order GetPageLinkByProject sorted them.
            foreach (DataRow row in table.Rows)
            {
                list.Add(GetPageLinkByDataRow(row));
            }

            return list;
        }

        /// <summary>
        /// Returns a collection of page links identified by the projectId
        /// </summary>
        /// <param name="projectId">A int containing the ProjectId</param>
        /// <returns>A list of PageLink objects</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<PageLink> GetPageLinkByProject(int projectId)
        {
            // Rows are sorted by symbolcp_id because the mapper reads no id column for PageLink. A
            // null cache table becomes a null result.
            DataTable table = DbCache.GetInstance().Query(TableNames.PageLink, new DbCacheQueryOptions(DbCacheFilterOption.Project, projectId), t =>
                (from myRow in t.AsEnumerable()
                 where myRow.Field<int>("project_id") == projectId
                 orderby myRow.Field<int>("symbolcp_id")
                 select myRow));

            if (table != null)
            {
                return this.GetPageLinkByDataTable(table);
            }

            return null;
        }

        public void UpdatePageLink(PageLink pageLink)
        {
            // Passes 0 to SavePageLink, the same second argument that UpdatePageBranch uses for
            // its save call.
            Utility.s_db.SavePageLink(this.CreatePageLinkDataRow(pageLink), 0);
        }
        #endregion PageLink

        /// <summary>
        /// Returns the ids of all symbol CPs that are listed as single wire connections of their part number
        /// </summary>
        /// <returns>A List of single wire connection symbol cp ids</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<int> GetPartNumberSingleWireCps()
        {
            // The result is kept in DbCache under a custom key. While GetCustomCache returns a
            // list for that key, the SQL below is not run again, so later changes to part numbers
            // or connection points are not seen until that entry is replaced.
            List<int> cachedSingleWireCps = DbCache.GetInstance().GetCustomCache<int>("PartNumberSingleWireConnection");
            if (cachedSingleWireCps != null)
            {
                return cachedSingleWireCps;
            }

            string singleWireConnectionEmptyCondition;

            // ODBC connections filter the column with a NOT ... IS NULL test, and every other
            // database type with <> ''. The chosen text is appended to the WHERE clause of the
            // join below.
            if ((int)DBType.ODBC == Utility.s_db.GetDBType()) {
                singleWireConnectionEmptyCondition = "not PartNumber.Single_Wire_Connection is null";
            } else {
                singleWireConnectionEmptyCondition = "PartNumber.Single_Wire_Connection <> ''";
            }

            // The joins go from part number to device part number (matched on part number text and
            // on project), then to each symbol of that device, then to each connection point of
            // that symbol. The result is limited to the current project's connection points and
            // gives one row per connection point per matching part number.
            string sql = string.Format(@"SELECT PartNumber.Single_Wire_Connection, SymbolCP.name,SymbolCP.id FROM PartNumber INNER JOIN
                          Device_PartNumber ON Device_PartNumber.partnumber = PartNumber.part_number AND
                          PartNumber.project_id = Device_PartNumber.project_id INNER JOIN
                          Symbol ON Symbol.device_id = Device_PartNumber.device_id INNER JOIN
                          SymbolCP ON SymbolCP.symbol_id = Symbol.id where SymbolCP.project_id ={0} and " + singleWireConnectionEmptyCondition, (Utility.s_db  as ProjectDb).ProjectId);
            DataTable table = Utility.s_db.GetTableBySQL2(sql);
            
            List<int> singleWireCps = new List<int>();
            foreach (DataRow row in table.Rows)
            {
                // Single_Wire_Connection is a comma-separated list of connection point names. For
                // example, "1,,3" splits to ["1", "3"] because empty entries are dropped. A CP
                // named "3" is kept, but one named " 3" or "13" is not, because Array.IndexOf
                // compares whole strings with case-sensitive equality.
                string[] singlewires = row["Single_Wire_Connection"].ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if(Array.IndexOf(singlewires, row["name"].ToString()) >= 0)
                {
                    int cpId = Convert.ToInt32(row["id"]);
                    singleWireCps.Add(cpId);
                }
            }

            // The list is stored even when it is empty, and the same list object is then returned
            // to the caller.
            DbCache.GetInstance().SetCustomCache<int>("PartNumberSingleWireConnection", singleWireCps);
            return singleWireCps;
        }
        #region TempPotential
        /// <summary>
        /// 创建DataRow
        /// </summary>
        /// <param name="pot">对象</param>
        /// <returns>DataRow</returns>
        private DataRow CreateTempPotentialDataRow(TempPotential pot)
        {
            // Unlike the other save rows, this table is built here with just three columns and
            // underscored names. id and project_id reject DBNull; refid accepts it and is written
            // only when pot.refid has a value.
            DataTable table = new DataTable("TempPotential");

            table.Columns.Add("id", typeof(int)).AllowDBNull = false;
            table.Columns.Add("project_id", typeof(int)).AllowDBNull = false;
            table.Columns.Add("refid", typeof(int)).AllowDBNull = true;

            DataRow row = table.NewRow();
            row["id"] = pot.id;
            row["project_id"] = pot.project_id;

            if (pot.refid.HasValue)
            {
                row["refid"] = pot.refid.Value;
            }

            return row;
        }

        /// <summary>
        /// 根据DataRow获取 TempPotential对象
        /// </summary>
        /// <param name="row">DataRow对象</param>
        /// <returns>TempPotential对象，无匹配数据时返回null</returns>
        private TempPotential GetTempPotentialByDataRow(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            // id and project_id are required, and refid is nullable. This is the same three-column
            // shape as CreateTempPotentialDataRow.
            return new TempPotential
            {
                id = Convert.ToInt32(row["id"]),
                project_id = Convert.ToInt32(row["project_id"]),
                refid = Utility.ToNullable<int>(row["refid"])
            };
        }

        /// <summary>
        /// 根据DataTable获取 TempPotential列表
        /// </summary>
        /// <param name="table">DataTable对象</param>
        /// <returns>TempPotential列表，无匹配数据时返回空列表</returns>
        private List<TempPotential> GetTempPotentialByDataTable(DataTable table)
        {
            List<TempPotential> list = new List<TempPotential>();

            foreach (DataRow row in table.Rows)
            {
                list.Add(GetTempPotentialByDataRow(row));
            }

            return list;
        }

        /// <summary>
        /// Returns a collection of all temp potentials identified by the projectId
        /// </summary>
        /// <param name="projectId">Project ID</param>
        /// <returns>A collection of TempPotential objects</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<TempPotential> GetTempPotentialByProject(int projectId)
        {
            // No ordering is applied, unlike most project readers, so rows come back in whatever
            // order the cache table yields them.
            DataTable table = DbCache.GetInstance().Query(TableNames.TempPotential, new DbCacheQueryOptions(DbCacheFilterOption.Project, projectId), t =>
                (from myRow in t.AsEnumerable()
                 where myRow.Field<int>("project_id") == projectId
                 select myRow));

            if (table != null)
            {
                return this.GetTempPotentialByDataTable(table);
            }

            return null;
        }

        public int GetNextPotentialID()
        {
            // Delegates to s_db; this class keeps no id counter of its own.
            return Utility.s_db.GetNextPotentialID();
        }

        public int AddTempPotential(TempPotential pot)
        {
            return 0;
        }
        #endregion TempPotential

        #region Branch

        /// <summary>
        /// 根据DataRow获取 Branch对象
        /// </summary>
        /// <param name="row">DataRow对象</param>
        /// <returns>Branch对象，无匹配数据时返回null</returns>
        private Branch GetBranchByDataRow(DataRow row)
        {
            if (row == null)
            {
                return null;
            }
            // id, cp1_id, cp2_id and project_id are required ints. group_index, potential_id,
            // wireproperty_id, isforce and page_id may be NULL.
            Branch b = new Branch();

            b.id = Convert.ToInt32(row["id"]);
            b.group_index = Utility.ToNullable<int>(row["group_index"]);
            b.potential_id = Utility.ToNullable<int>(row["potential_id"]);
            b.wireproperty_id = Utility.ToNullable<int>(row["wireproperty_id"]);
            b.cp1_id = Convert.ToInt32(row["cp1_id"]);
            b.cp2_id = Convert.ToInt32(row["cp2_id"]);
            b.isforce = Utility.ToNullable<int>(row["isforce"]);
            b.page_id = Utility.ToNullable<int>(row["page_id"]);
            b.project_id = Convert.ToInt32(row["project_id"]);

            // Each mapped branch registers both of its connection point ids as hints for the
            // SymbolCP and SingalPointCPs tables. GetSymbolCPById and IsSingleWireCP later read
            // these hints, load all pending points in one query and clear them. Mapping a list of
            // branches before asking about their connection points therefore costs one cache load
            // instead of one per point.
            DbCache.GetInstance().AddHint(TableNames.SymbolCP, b.cp1_id);
            DbCache.GetInstance().AddHint(TableNames.SymbolCP, b.cp2_id);
            DbCache.GetInstance().AddHint(TableNames.SingalPointCPs, b.cp1_id);
            DbCache.GetInstance().AddHint(TableNames.SingalPointCPs, b.cp2_id);

            return b;
        }

        /// <summary>
        /// 根据DataTable获取 Branch列表
        /// </summary>
        /// <param name="table">DataTable对象</param>
        /// <returns>Branch列表，无匹配数据时返回空列表</returns>
        private List<Branch> GetBranchesByDataTable(DataTable table)
        {
            // Every row goes through GetBranchByDataRow, so mapping a table of N branches leaves
            // up to 2N connection point hints pending.
            List<Branch> list = new List<Branch>();

            foreach (DataRow row in table.Rows)
            {
                list.Add(GetBranchByDataRow(row));
            }

            return list;
        }

        /// <summary>
        /// 根据Branch Id获取Branch对象
        /// </summary>
        /// <param name="id">Id</param>
        /// <returns>Branch对象，无匹配数据时返回null</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public Branch GetBranchById(int id)
        {
            // Looks up the id within the current project's cached Branch rows. The ternary returns
            // null for a missing table or no match; a match also registers its connection point
            // hints.
            DataTable table = DbCache.GetInstance().Query(TableNames.Branch, new DbCacheQueryOptions(DbCacheFilterOption.Project, (Utility.s_db as ProjectDb).ProjectId), t =>
                (from myRow in t.AsEnumerable()
                 where myRow.Field<int>("id") == id
                 select myRow));

            return table != null && table.Rows.Count > 0 ? this.GetBranchByDataRow(table.Rows[0]) : null;
        }

       /// <summary>
        /// 根据导线获得Branch对象
        /// </summary>
        /// <param name="wireId">导线id</param>
        /// <returns>Branch对象</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public Branch GetBranchByWireId(int wireId)
        {
            // Makes two cached lookups: the LogicalLine row for wireId supplies branch_id, then
            // the Branch row with that id is mapped. An unknown wireId also leaves branch_id at 0,
            // and the second lookup then finds nothing.
            DbCache c = DbCache.GetInstance();
            DataTable table = c.Query(TableNames.LogicalLine, new DbCacheQueryOptions(DbCacheFilterOption.Project, ProjectId), t =>
                 (from myRow in t.AsEnumerable()
                  where myRow.Field<int>("id") == wireId
                  select myRow));

            int branch_id = 0;

            if (table != null && table.Rows.Count > 0)
            {
                // A wire without a branch keeps 0, which no branch has.
                branch_id = table.Rows[0].Field<int?>("branch_id") ?? 0;
            }

            table = c.Query(TableNames.Branch, new DbCacheQueryOptions(DbCacheFilterOption.Project, ProjectId), t =>
                 (from myRow in t.AsEnumerable()
                  where myRow.Field<int>("id") == branch_id
                  select myRow));

            return table != null && table.Rows.Count > 0 ? this.GetBranchByDataRow(table.Rows[0]) : null;
        }


        /// <summary>
        /// 根据ProjectId和TableType获取Branch列表
        /// </summary>
        /// <param name="projectId">ProjectId</param>
        /// <returns>Branch列表</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<Branch> GetBranchByProject(int projectId)
        {
            // Rows are in ascending id order and filtered to the given project. A null cache table
            // becomes null.
            DataTable table = DbCache.GetInstance().Query(TableNames.Branch, new DbCacheQueryOptions(DbCacheFilterOption.Project, projectId), t =>
                (from myRow in t.AsEnumerable()
                 where myRow.Field<int>("project_id") == projectId
                 orderby myRow.Field<int>("id")
                 select myRow));

            if (table != null)
            {
                return this.GetBranchesByDataTable(table);
            }

            return null;
        }

        /// <summary>
        /// 根据Potential获取Branch列表
        /// </summary>
        /// <param name="potentialId">Potential Id</param>
        /// <returns>Branch列表</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<Branch> GetBranchByPotential(int potentialId)
        {
            // potential_id is nullable, so branches without a potential never match. Results are
            // in ascending id order and come from the current project's cache load.
            DataTable table = DbCache.GetInstance().Query(TableNames.Branch, new DbCacheQueryOptions(DbCacheFilterOption.Project, ProjectId), t =>
                (from myRow in t.AsEnumerable()
                 where myRow.Field<int?>("potential_id") == potentialId
                 orderby myRow.Field<int>("id")
                 select myRow));

            if (table != null)
            {
                return this.GetBranchesByDataTable(table);
            }

            return null;
        }

        /// <summary>
        /// 获取与指定Branch同一电位的所有Branch
        /// </summary>
        /// <param name="branchId">Branch Id</param>
        /// <returns>Branch列表，无匹配数据时返回空列表</returns>
        public List<Branch> GetBranchInPotentialByBranch(int branchId)
        {
            // Returns an empty list, never null, when the branch is missing or has no potential.
            // For example, branch 12 on potential 40 yields every branch whose potential_id is 40,
            // branch 12 included, in id order. The potential id is read as an object and parsed
            // from its string form.
            DataTable table = DbCache.GetInstance().Query(TableNames.Branch, new DbCacheQueryOptions(DbCacheFilterOption.Project, ProjectId), t =>
                (from myRow in t.AsEnumerable()
                 where myRow.Field<int>("id") == branchId
                 select myRow));

            if (table != null && table.Rows.Count > 0)
            {
                object potentialId = table.Rows[0]["potential_id"];

                if (potentialId == null || DBNull.Value == potentialId)
                {
                    return new List<Branch>();
                }

                // The result here is whatever GetBranchByPotential returns, which can be null when
                // the cache gives no table. This differs from the empty-list returns around it.
                return this.GetBranchByPotential(int.Parse(potentialId.ToString()));
            }

            return new List<Branch>();
        }

        /// <summary>
        /// 创建DataRow
        /// </summary>
        /// <param name="branch">Branch对象</param>
        /// <returns>DataRow</returns>
        private DataRow CreateBranchDataRow(Branch branch)
        {
            // Uses the save column names without underscores (cp1id, cp2id, pageid, potentialid,
            // projectid). group_index, isforce, page_id and potential_id are written only when
            // they have a value.
            DataTable table = Utility.s_db.CreateDataTable(ECTTYPE_ENUM.Branch);
            DataRow row = table.NewRow();

            row["cp1id"] = branch.cp1_id;
            row["cp2id"] = branch.cp2_id;
            if (branch.group_index.HasValue)
            {
                row["group_index"] = branch.group_index;
            }

            row["id"] = branch.id;

            if (branch.isforce.HasValue)
            {
                row["isforce"] = branch.isforce.Value;
            }

            if (branch.page_id.HasValue)
            {
                row["pageid"] = branch.page_id.Value;
            }

            if (branch.potential_id.HasValue)
            {
                row["potentialid"] = branch.potential_id.Value;
            }

            row["projectid"] = branch.project_id;

            return row;
        }

        /// <summary>
        /// 新增Branch
        /// </summary>
        /// <param name="branch">Branch对象</param>
        public void AddBranch(Branch branch)
        {
                // For ODBC both the id column and its value are left out, so the database assigns
                // the id; other types take it from SEQ_Branch.NEXTVAL. Null fields become the
                // literal null. For example, non-ODBC with potential 7, cps 3 and 4, isforce 1,
                // page 2, project 5 and no group index or wire property gives
                // "values(SEQ_Branch.NEXTVAL,null,7,null,3,4,1,2,5)".
                StringBuilder sb = new StringBuilder();
                sb.Append("INSERT INTO Branch(")
                    .Append(Utility.s_db.GetDBType() == (int)DBType.ODBC ? string.Empty : "id,")
                    .Append(" group_index, potential_id, wireproperty_id,cp1_id,cp2_id,isforce,page_id,project_id) values(")
                    .Append(Utility.s_db.GetDBType() == (int)DBType.ODBC ? string.Empty : "SEQ_Branch.NEXTVAL,")
                    .Append(!branch.group_index.HasValue ? "null" : branch.group_index.ToString())
                    .Append(",").Append(!branch.potential_id.HasValue ? "null" : branch.potential_id.ToString())
                    .Append(",").Append(!branch.wireproperty_id.HasValue ? "null" : branch.wireproperty_id.ToString())
                    .Append(",").Append(branch.cp1_id).Append(",").Append(branch.cp2_id).Append(",").Append(!branch.isforce.HasValue ? "null" : branch.isforce.ToString())
                    .Append(",").Append(!branch.page_id.HasValue ? "null" : branch.page_id.ToString()).Append(",").Append(branch.project_id).Append(")");

                string sql = sb.ToString();

                // branch.id is neither used nor updated, and the id the database assigns is not
                // read back here.
                Utility.s_db.ExecuteSQL(sql);
                sb = null;

        }

        /// <summary>
        /// 更新Branch
        /// </summary>
        /// <param name="branch">Branch对象</param>
        public void UpdateBranch(Branch branch)
        {
            StringBuilder sb = new StringBuilder();
            // Every column is written, so a null field sets the stored column to NULL instead of
            // leaving it unchanged. The row is chosen by branch.id alone, and project_id is
            // rewritten too.
            sb.Append("UPDATE Branch SET ")
                .Append("group_index=").Append(!branch.group_index.HasValue ? "null" : branch.group_index.ToString())
                .Append(", potential_id=").Append(!branch.potential_id.HasValue ? "null" : branch.potential_id.ToString())
                .Append(", wireproperty_id=").Append(!branch.wireproperty_id.HasValue ? "null" : branch.wireproperty_id.ToString())
                .Append(",cp1_id=").Append(branch.cp1_id).Append(",cp2_id=").Append(branch.cp2_id).Append(",isforce=").Append(!branch.isforce.HasValue ? "null" : branch.isforce.ToString())
                .Append(",page_id=").Append(!branch.page_id.HasValue ? "null" : branch.page_id.ToString()).Append(",project_id=").Append(branch.project_id)
                .Append(" WHERE id=").Append(branch.id);
            string sql = sb.ToString();

            Utility.s_db.ExecuteSQL(sql);
            sb = null;
        }

        /// <summary>
        /// 删除Branch
        /// </summary>
        /// <param name="branch">Branch对象</param>
        public void DeleteBranch(Branch branch)
        {
            StringBuilder sb = new StringBuilder();
            // Deletes by id only. Neither the cached Branch rows nor any LogicalLine referencing
            // this branch are touched here.
            sb.Append("DELETE FROM Branch WHERE id=").Append(branch.id);
            string sql = sb.ToString();

            Utility.s_db.ExecuteSQL(sql);
            sb = null;
        }
        #endregion Branch

        #region Device
        /// <summary>
        /// 根据DataRow获取 Device对象
        /// </summary>
        /// <param name="row">DataRow对象</param>
        /// <returns>Device对象，无匹配数据时返回null</returns>
        private Device GetDeviceByDataRow(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            // name uses ToString, so a NULL becomes "". devicefamily, type and tag go through
            // Utility.ToNullableString instead. parent_device_id and project_id are required ints.
            return new Device
            {
                id = Convert.ToInt32(row["id"]),
                name = row["name"].ToString(),
                parent_device_id = Convert.ToInt32(row["parent_device_id"]),
                devicefamily = Utility.ToNullableString(row["devicefamily"]),
                type = Utility.ToNullableString(row["type"]),
                devinfo_id = Utility.ToNullable<int>(row["devinfo_id"]),
                tag = Utility.ToNullableString(row["tag"]),
                project_id = Convert.ToInt32(row["project_id"])
            };
        }

        /// <summary>
        /// 根据DataTable获取 Device列表
        /// </summary>
        /// <param name="table">DataTable对象</param>
        /// <returns>Device列表，无匹配数据时返回空列表</returns>
        private List<Device> GetDevicesByDataTable(DataTable table)
        {
            List<Device> list = new List<Device>();

            foreach (DataRow row in table.Rows)
            {
                list.Add(GetDeviceByDataRow(row));
            }

            return list;
        }

        /// <summary>
        /// 根据Device Id获取Device对象
        /// </summary>
        /// <param name="id">Device Id</param>
        /// <returns>Device对象，无匹配数据时返回null</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public Device GetDeviceById(int id)
        {
            // Matches on id within the current project's cached Device rows; the first match is
            // mapped, and no match gives null.
            DataTable table = DbCache.GetInstance().Query(TableNames.Device, new DbCacheQueryOptions(DbCacheFilterOption.Project, ProjectId), 
                DeviceTable => 
                    (from myRow in DeviceTable.AsEnumerable()
                     where myRow.Field<int>("id") == id
                     select myRow));

            if (table != null && 0 < table.Rows.Count)
            {
                return this.GetDeviceByDataRow(table.Rows[0]);
            }

            return null;
        }

        /// <summary>
        /// 根据Symbol Id获取Device对象
        /// </summary>
        /// <param name="symbolId">Symbol Id</param>
        /// <returns>Device对象，无匹配数据时返回null</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public Device GetDeviceBySymbol(int symbolId)
        {
            DbCache c = DbCache.GetInstance();

            // GetSymbolById returns null for an unknown symbolId; no device matches it then.
            Symbol symbol = this.GetSymbolById(symbolId);

            // Besides the unknown symbol covered above, a symbol whose device_id is NULL also
            // yields null. Both sides of the comparison are int?, and a null on one side makes the
            // lifted == false for every row.
            DataTable table = c.Query(TableNames.Device, new DbCacheQueryOptions(DbCacheFilterOption.Project, ProjectId), 
                DeviceTable => 
                    (from myRow in DeviceTable.AsEnumerable()
                     where myRow.Field<int>("id") == symbol?.device_id
                     select myRow));

            if (table != null && 0 < table.Rows.Count)
            {
                return this.GetDeviceByDataRow(table.Rows[0]);
            }

            return null;
        }
        /// <summary>
        ///根据ProjectId和TableType获取Device列表
        /// </summary>
        /// <param name="projectId">ProjectId</param>
        /// <returns>Device列表</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public IList<Device> GetDeviceByProject(int projectId)
        {
            // No ordering is applied; the rows are filtered to the given project only.
            DataTable table = DbCache.GetInstance().Query(TableNames.Device, new DbCacheQueryOptions(DbCacheFilterOption.Project, projectId),
                DeviceTable =>
                    (from myRow in DeviceTable.AsEnumerable()
                     where myRow.Field<int>("project_id") == projectId
                     select myRow));

            if (table != null)
            {
                return this.GetDevicesByDataTable(table);
            }

            return null;
        }

        /// <summary>
        /// Returns a collection of devices attached to a parent device (identified by parentDeviceId)
        /// </summary>
        /// <param name="parentDeviceId">Parent Device Id</param>
        /// <returns>Device列表</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public IList<Device> GetDeviceByParentDevice(int parentDeviceId)
        {
            // parent_device_id is a required int here, so every device row takes part in the
            // comparison. The cache load is scoped to the current ProjectId.
            DataTable table = DbCache.GetInstance().Query(TableNames.Device, new DbCacheQueryOptions(DbCacheFilterOption.Project, ProjectId),
                DeviceTable =>
                    (from myRow in DeviceTable.AsEnumerable()
                     where myRow.Field<int>("parent_device_id") == parentDeviceId
                     select myRow));

            if (table != null)
            {
                return this.GetDevicesByDataTable(table);
            }

            return null;
        }

        /// <summary>
        /// Returns a collection of devices attached to a symbols from the page identified by pageId
        /// </summary>
        /// <param name="pageId">A Page ID</param>
        /// <returns>Device列表</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<Device> GetDeviceByPage(int pageId)
        {
            // The page's symbols are read first through the cache. Their device ids, with 0 for a
            // symbol without a device, are deduplicated, so symbols on devices 4, 4, none and 9
            // give devIDs [4, 0, 9]. QueryEx1 then receives both a SQL join listing the page's
            // devices in id order and a row filter on devIDs.
            DbCache c = DbCache.GetInstance();
            var symbols = GetSymbolByPage(pageId);
            var devIDs = (from s in symbols select s.device_id.HasValue ? s.device_id.Value : 0).Distinct().ToList();            

            DataTable table = c.QueryEx1(TableNames.Device, string.Format("Select Device.* from Device inner join " +
"(Select distinct Symbol.device_id from Symbol where Symbol.page_id = {0}) S on Device.id = S.device_id " +
"order by Device.id", pageId),  t =>
                          (from myRow in t.AsEnumerable()
                           where devIDs.Contains(myRow.Field<int>("id"))
                           select myRow));

            if (table != null)
            {
                return this.GetDevicesByDataTable(table);
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<Device> GetDeviceByPages(List<int> pageIds)
        {
            DbCache c = DbCache.GetInstance();
            // An empty list returns null before any query. pageIds must not be null, because Count
            // is read first.
            if (pageIds.Count == 0)
            {
                return null;
            }
            var symbols = GetSymbolByPages(pageIds);
            var devIDs = (from s in symbols select s.device_id.HasValue ? s.device_id.Value : 0).Distinct().ToList();

            // The page ids are joined into one IN list, so [3, 8] gives "Symbol.page_id in (3,8)".
            // The list is not split into batches the way GetTableByIntList does.
            DataTable table = c.QueryEx1(TableNames.Device, string.Format("Select Device.* from Device inner join " +
"(Select distinct Symbol.device_id from Symbol where Symbol.page_id in ({0})) S on Device.id = S.device_id " +
"order by Device.id", string.Join(",", pageIds.Select(x => x.ToString()).ToArray())), t =>
                          (from myRow in t.AsEnumerable()
                           where devIDs.Contains(myRow.Field<int>("id"))
                           select myRow));

            if (table != null)
            {
                return this.GetDevicesByDataTable(table);
            }

            return null;
        }
        #endregion Device

        #region DrawingSet

        /// <summary>
        /// 根据DataRow获取 DrawingSet对象
        /// </summary>
        /// <param name="row">DataRow对象</param>
        /// <returns>DrawingSet对象，无匹配数据时返回null</returns>
        private DrawingSet GetDrawingSetByDataRow(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            // serialno is the only nullable field. name becomes "" when NULL.
            return new DrawingSet
            {
                id = Convert.ToInt32(row["id"]),
                name = row["name"].ToString(),
                serialno = Utility.ToNullable<int>(row["serialno"]),
                project_id = Convert.ToInt32(row["project_id"])
            };
        }

        /// <summary>
        /// 根据DataTable获取 DrawingSet列表
        /// </summary>
        /// <param name="table">DataTable对象</param>
        /// <returns>DrawingSet列表，无匹配数据时返回空列表</returns>
        private List<DrawingSet> GetDrawingSetsByDataTable(DataTable table)
        {
            List<DrawingSet> list = new List<DrawingSet>();

            foreach (DataRow row in table.Rows)
            {
                // One DrawingSet per row, in table order.
                list.Add(GetDrawingSetByDataRow(row));
            }

            return list;
        }

        /// <summary>
        /// 根据DrawingSet Id获取DrawingSet对象
        /// </summary>
        /// <param name="id">Id</param>
        /// <returns>DrawingSet对象，无匹配数据时返回null</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public DrawingSet GetDrawingSetById(int id)
        {
            // Matches on id within the current project's cached rows; the first match is mapped,
            // and no match gives null.
            DataTable table = DbCache.GetInstance().Query(TableNames.DrawingSet, new DbCacheQueryOptions(DbCacheFilterOption.Project, ProjectId),
                DrawingSetTable =>
                    (from myRow in DrawingSetTable.AsEnumerable()
                     where myRow.Field<int>("id") == id
                     select myRow));

            if (table != null && 0 < table.Rows.Count)
            {
                return this.GetDrawingSetByDataRow(table.Rows[0]);
            }

            return null;
        }

        /// <summary>
        /// 根据ProjectId获取DrawingSet列表
        /// </summary>
        /// <param name="projectId">ProjectId</param>
        /// <returns>DrawingSet列表</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<DrawingSet> GetDrawingSetByProject(int projectId)
        {
            // No ordering is applied, so the rows keep the cache table's order.
            DataTable table = DbCache.GetInstance().Query(TableNames.DrawingSet, new DbCacheQueryOptions(DbCacheFilterOption.Project, projectId),
                DrawingSetTable =>
                    (from myRow in DrawingSetTable.AsEnumerable()
                     where myRow.Field<int>("project_id") == projectId
                     select myRow));

            if (table != null)
            {
                return this.GetDrawingSetsByDataTable(table);
            }

            return null;
        }
        #endregion DrawingSet

        #region ForceConnection

        /// <summary>
        /// 根据DataRow获取 ForceConnection对象
        /// </summary>
        /// <param name="row">DataRow对象</param>
        /// <returns>ForceConnection对象，无匹配数据时返回null</returns>
        private ForceConnection GetForceConnectionByDataRow(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            // Every column except cable_id is required. isracewayresult is read as an int, not a
            // bool.
            return new ForceConnection
            {
                id = Convert.ToInt32(row["id"]),
                cp1_id = Convert.ToInt32(row["cp1_id"]),
                cp2_id = Convert.ToInt32(row["cp2_id"]),
                cable_id = Utility.ToNullable<int>(row["cable_id"]),
                line_id = Convert.ToInt32(row["line_id"]),
                IsRacewayResult = Convert.ToInt32(row["isracewayresult"]),
                project_id = Convert.ToInt32(row["project_id"])
            };

        }

        /// <summary>
        /// 根据DataTable获取 ForceConnection列表
        /// </summary>
        /// <param name="table">DataTable对象</param>
        /// <returns>ForceConnection列表，无匹配数据时返回空列表</returns>
        private List<ForceConnection> GetForceConnectionByDataTable(DataTable table)
        {
            List<ForceConnection> list = new List<ForceConnection>();

            foreach (DataRow row in table.Rows)
            {
                list.Add(GetForceConnectionByDataRow(row));
            }

            return list;
        }

        /// <summary>
        /// Returns a list of forceconnection identified by the projectId
        /// </summary>
        /// <param name="projectId">A int containing the ProjectId</param>
        /// <returns>A list of ForceConnection objects</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<ForceConnection> GetForceConnectionByProject(int projectId)
        {
            // Sorted by ascending id. GetForceConnection and ForceConnectionCount both rely on
            // this reader for the current project.
            DataTable table = DbCache.GetInstance().Query(TableNames.ForceConnection, new DbCacheQueryOptions(DbCacheFilterOption.Project, projectId),
                t =>
                    (from myRow in t.AsEnumerable()
                     where myRow.Field<int>("project_id") == projectId
                     orderby myRow.Field<int>("id")
                     select myRow));

            if (table != null)
            {
                return this.GetForceConnectionByDataTable(table);
            }

            return null;
        }

        /// <summary>
        /// Returns boolean value indicating whether is a force connection
        /// </summary>
        /// <param name="cp1id">ConnectionPoint ID 1</param>
        /// <param name="cp2id">ConnectionPoint ID 2</param>
        /// <returns>Boolean</returns>
        public bool IsForceConnection(int cp1id, int cp2id)
        {
            // The order of the two ids does not matter, because GetForceConnection checks both
            // orientations.
            return this.GetForceConnection(cp1id, cp2id) != null;
        }

        /// <summary>
        /// The GetForceConnection function gets the ForceConnection identified by the cp1id and cp2id
        /// </summary>
        /// <param name="cp1id">ConnectorPoint 1 ID</param>
        /// <param name="cp2id">ConnectorPoint 2 ID</param>
        /// <returns>Returns the matching ForceConnection, or null if there is none</returns>
        public ForceConnection GetForceConnection(int cp1id, int cp2id)
        {
            // Loads every force connection of the current project and scans them in memory,
            // matching the pair in either order: asking for (4, 9) also finds a stored (9, 4). The
            // match with the lowest id is returned, since the list comes sorted by id.
            List<ForceConnection> forcedConnections = GetForceConnectionByProject((Utility.s_db as ProjectDb).ProjectId);
            if (forcedConnections == null)
            {
                return null;
            }

            var conns = from f in forcedConnections where (f.cp1_id == cp1id && f.cp2_id == cp2id) || (f.cp1_id == cp2id && f.cp2_id == cp1id) select f;
            if (0 < conns.Count())
            {
                return conns.First();
            }

            return null;
        }

        /// <summary>
        /// Returns the total count of forced connections
        /// </summary>
        /// <returns>int</returns>
        public int ForceConnectionCount()
        {
            // Counts through the same project load as GetForceConnection, so a null cache table
            // counts as 0.
            List<ForceConnection> forcedConnections = GetForceConnectionByProject((Utility.s_db as ProjectDb).ProjectId);
            if (forcedConnections == null)
            {
                return 0;
            }

            return forcedConnections.Count;
        }

        /// <summary>
        /// The DeleteForceConnection function deletes the given ForceConnection
        /// </summary>
        /// <param name="ForceConnection">A ForceConnection</param>
        public void DeleteForceConnection(ForceConnection ForceConnection)
        {
            if (ForceConnection == null)
            {
                return;
            }

            // The table returned by Query is discarded. GetTable then gives the cached
            // ForceConnection table itself, and its row for this id is removed alongside the
            // database row.
            DbCache c = DbCache.GetInstance();
            c.Query(TableNames.ForceConnection, new DbCacheQueryOptions(DbCacheFilterOption.Project, ProjectId), null);
            DataTable table = c.GetTable(TableNames.ForceConnection);
            // DataTable.Select takes a filter expression, such as "id = 17". Only the first
            // matching row is deleted.
            DataRow[] rows = table.Select("id = " + ForceConnection.id);
            bool isAcceptChanges = false;
            if (rows != null && rows.Length > 0)
            {
                // Delete only marks the cached row as Deleted; it stays in the table until
                // AcceptChanges runs below. AcceptChanges comes after ExecuteSQL, so if the SQL
                // throws, the cached row stays marked Deleted but is not removed.
                rows[0].Delete();
                isAcceptChanges = true;
            }

            string sql = "Delete from ForceConnection where id = " + ForceConnection.id;

            Utility.s_db.ExecuteSQL(sql);

            if (isAcceptChanges)
            {
                // AcceptChanges commits every pending change in the cached table, not just this
                // row.
                table.AcceptChanges();
            }
        }

        #endregion ForceConnection

        #region Installation

        /// <summary>
        /// 根据DataRow获取 Installation对象
        /// </summary>
        /// <param name="row">DataRow对象</param>
        /// <returns>Installation对象，无匹配数据时返回null</returns>
        private Installation GetInstallationByDataRow(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            // IsEnclosure is a nullable bool, and EnclosureAlias becomes "" when NULL. id, name
            // and project_id are always set.
            return new Installation
            {
                id = Convert.ToInt32(row["id"]),
                name = row["name"].ToString(),
                IsEnclosure = Utility.ToNullable<bool>(row["IsEnclosure"]),
                EnclosureAlias = row["EnclosureAlias"].ToString(),
                project_id = Convert.ToInt32(row["project_id"]),
            };
        }

        /// <summary>
        /// 根据DataTable获取 Installation列表
        /// </summary>
        /// <param name="table">DataTable对象</param>
        /// <returns>Installation列表，无匹配数据时返回空列表</returns>
        private List<Installation> GetInstallationsByDataTable(DataTable table)
        {
            List<Installation> list = new List<Installation>();

            foreach (DataRow row in table.Rows)
            {
                list.Add(GetInstallationByDataRow(row));
            }

            return list;
        }

        /// <summary>
        /// 根据Installation Id获取Installation对象
        /// </summary>
        /// <param name="id">Id</param>
        /// <returns>Installation对象，无匹配数据时返回null</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public Installation GetInstallationById(int id)
        {
            // Looks up by id in the current project's cache; no match gives null.
            DataTable table = DbCache.GetInstance().Query(TableNames.Installation, new DbCacheQueryOptions(DbCacheFilterOption.Project, ProjectId),
                t =>
                    (from myRow in t.AsEnumerable()
                     where myRow.Field<int>("id") == id
                     select myRow));

            if (table != null && table.Rows.Count > 0)
            {
                return this.GetInstallationByDataRow(table.Rows[0]);
            }

            return null;
        }

        /// <summary>
        /// Returns null if an installation with the name doesn't exist,otherwise it returns an Installation
        /// </summary>
        /// <param name="name">Installation name</param>
        /// <returns>Installation</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public Installation GetInstallationByName(string name, int projectId)
        {
            // The name comparison is exact and case-sensitive (string ==). A null name matches
            // rows whose name is NULL, because Field<string> returns null for DBNull. The first
            // match wins.
            DataTable table = DbCache.GetInstance().Query(TableNames.Installation, new DbCacheQueryOptions(DbCacheFilterOption.Project, projectId),
                t =>
                    (from myRow in t.AsEnumerable()
                     where myRow.Field<int>("project_id") == projectId && myRow.Field<string>("name") == name
                     select myRow));

            if (table != null && table.Rows.Count > 0)
            {
                return this.GetInstallationByDataRow(table.Rows[0]);
            }

            return null;
        }

        /// <summary>
        ///根据ProjectId和TableType获取Installation列表
        /// </summary>
        /// <param name="projectId">ProjectId</param>
        /// <returns>Installation列表</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<Installation> GetInstallationByProject(int projectId)
        {
            // No ordering is applied; the rows are filtered to the given project.
            DataTable table = DbCache.GetInstance().Query(TableNames.Installation, new DbCacheQueryOptions(DbCacheFilterOption.Project, projectId),
                t =>
                    (from myRow in t.AsEnumerable()
                     where myRow.Field<int>("project_id") == projectId
                     select myRow));

            if (table != null)
            {
                return this.GetInstallationsByDataTable(table);
            }

            return null;
        }
        #endregion Installation

        #region Location

        /// <summary>
        /// 根据DataRow获取 Location对象
        /// </summary>
        /// <param name="row">DataRow对象</param>
        /// <returns>Location对象，无匹配数据时返回null</returns>
        private Location GetLocationByDataRow(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            // installation_id and IsEnclosure are nullable, and name and EnclosureAlias become ""
            // when NULL.
            return new Location
            {
                id = Convert.ToInt32(row["id"]),
                name = row["name"].ToString(),
                installation_id = Utility.ToNullable<int>(row["installation_id"]),
                IsEnclosure = Utility.ToNullable<bool>(row["IsEnclosure"]),
                EnclosureAlias = row["EnclosureAlias"].ToString(),
                project_id = Convert.ToInt32(row["project_id"])
            };
        }

        /// <summary>
        /// 根据DataTable获取 Location列表
        /// </summary>
        /// <param name="table">DataTable对象</param>
        /// <returns>Location列表，无匹配数据时返回空列表</returns>
        private List<Location> GetLocationsByDataTable(DataTable table)
        {
            List<Location> list = new List<Location>();

            foreach (DataRow row in table.Rows)
            {
                list.Add(GetLocationByDataRow(row));
            }

            return list;
        }

        /// <summary>
        /// 根据Location Id获取Location对象
        /// </summary>
        /// <param name="id">Id</param>
        /// <returns>Location对象，无匹配数据时返回null</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public Location GetLocationById(int id)
        {
            // Looks up by id in the current project's cache; no match gives null.
            DataTable table = DbCache.GetInstance().Query(TableNames.Location, new DbCacheQueryOptions(DbCacheFilterOption.Project, ProjectId),
                LocationTable =>
                    (from myRow in LocationTable.AsEnumerable()
                     where myRow.Field<int>("id") == id
                     select myRow)
                     );

            if (table != null && table.Rows.Count > 0)
            {
                return this.GetLocationByDataRow(table.Rows[0]);
            }

            return null;
        }

        /// <summary>
        ///根据ProjectId和TableType获取Location列表
        /// </summary>
        /// <param name="projectId">ProjectId</param>
        /// <returns>Location列表</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<Location> GetLocationByProject(int projectId)
        {
            // No ordering is applied; the rows are filtered to the given project.
            DataTable table = DbCache.GetInstance().Query(TableNames.Location, new DbCacheQueryOptions(DbCacheFilterOption.Project, projectId),
                LocationTable =>
                    (from myRow in LocationTable.AsEnumerable()
                     where myRow.Field<int>("project_id") == projectId
                     select myRow));

            if (table != null)
            {
                return this.GetLocationsByDataTable(table);
            }

            return null;
        }
 

        /// <summary>
        /// 根据Installation获取Location列表
        /// </summary>
        /// <param name="installation">Installation</param>
        /// <returns>Location列表</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<Location> GetLocationByInstallation(Installation installation)
        {
            // A null installation gives null, not an empty list.
            if (installation == null)
            {
                return null;
            }

            // The cache load uses the installation's own project_id rather than the current
            // ProjectId. installation_id is nullable, so locations without an installation never
            // match.
            DataTable table = DbCache.GetInstance().Query(TableNames.Location, new DbCacheQueryOptions(DbCacheFilterOption.Project, installation.project_id),
                LocationTable =>
                    (from myRow in LocationTable.AsEnumerable()
                     where myRow.Field<int?>("installation_id") == installation.id 
                     select myRow));

            if (table != null)
            {
                return this.GetLocationsByDataTable(table);
            }

            return null;
        }
        #endregion Location

        #region LogicalLine

        /// <summary>
        /// 根据DataRow获取 LogicalLine对象
        /// </summary>
        /// <param name="row">DataRow对象</param>
        /// <returns>LogicalLine对象，无匹配数据时返回null</returns>
        private LogicalLine GetLogicalLineByDataRow(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            return new LogicalLine
            {
                id = Convert.ToInt32(row["id"]),
                x1 = Convert.ToDouble(row["x1"]),
                y1 = Convert.ToDouble(row["y1"]),
                x2 = Convert.ToDouble(row["x2"]),
                y2 = Convert.ToDouble(row["y2"]),
                page_id = Convert.ToInt32(row["page_id"]),
                potential_id = Utility.ToNullable<int>(row["potential_id"]),
                branch_id = Utility.ToNullable<int>(row["branch_id"]),
                PagePotential_id = Utility.ToNullable<int>(row["PagePotential_id"]),
                PageBranch_id = Utility.ToNullable<int>(row["PageBranch_id"]),
                wireproperty_id = Utility.ToNullable<int>(row["wireproperty_id"]),
                cable_id = Utility.ToNullable<int>(row["cable_id"]),
                type = row["type"].ToString(),
                drawingmode = row["drawingmode"].ToString(),
                style = row["style"].ToString(),
                color = Utility.ToNullable<int>(row["color"]),
                handle = row["handle"].ToString(),
                bias = Convert.ToInt32(row["bias"]),
                layer = row["layer"].ToString(),
                project_id = Convert.ToInt32(row["project_id"]),
                rightabout = Convert.ToBoolean(row["rightabout"])
            };
        }

        /// <summary>
        /// 根据DataTable获取 LogicalLine列表
        /// </summary>
        /// <param name="table">DataTable对象</param>
        /// <returns>LogicalLine列表，无匹配数据时返回空列表</returns>
        private List<LogicalLine> GetLogicalLinesByDataTable(DataTable table)
        {
            // One LogicalLine per row, in table order; an empty table gives an empty list.
            List<LogicalLine> list = new List<LogicalLine>();

            foreach (DataRow row in table.Rows)
            {
                list.Add(GetLogicalLineByDataRow(row));
            }

            return list;
        }

        /// <summary>
        /// 根据LogicalLine Id获取LogicalLine对象
        /// </summary>
        /// <param name="id">Id</param>
        /// <returns>LogicalLine对象，无匹配数据时返回null</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public LogicalLine GetLogicalLineById(int id)
        {
            // Looks up by id in the current project's cache; the first match is mapped.
            DataTable table = DbCache.GetInstance().Query(TableNames.LogicalLine, new DbCacheQueryOptions(DbCacheFilterOption.Project, (Utility.s_db as ProjectDb).ProjectId),
                t =>
                    (from myRow in t.AsEnumerable()
                     where myRow.Field<int>("id") == id
                     select myRow));

            if (table != null && 0 < table.Rows.Count)
            {
                return this.GetLogicalLineByDataRow(table.Rows[0]);
            }

            return null;
        }

        /// <summary>
        /// This overload carries no Synchronized attribute, unlike the single-id overload.
        /// ids.Contains is a linear search over the list for every row. A duplicate in ids does not
        /// duplicate a row in the result.
        /// </summary>
        public List<LogicalLine> GetLogicalLineById(List<int> ids)
        {
            DataTable table = DbCache.GetInstance().Query(TableNames.LogicalLine,
                new DbCacheQueryOptions(DbCacheFilterOption.Project, ProjectId),
                t => from myRow in t.AsEnumerable()
                    where ids.Contains(myRow.Field<int>("id"))
                    select myRow);

            if (table != null)
            {
                return this.GetLogicalLinesByDataTable(table);
            }

            return null;
        }


        /// <summary>
        ///根据Branch获取LogicalLine列表
        /// </summary>
        /// <param name="branchId">Branch Id</param>
        /// <returns>LogicalLine列表</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<LogicalLine> GetLogicalLineByBranch(int branchId)
        {
            // A NULL branch_id is turned into -1 before the comparison. So branchId -1 returns the
            // lines that have no branch, and any other id returns only the lines of that branch.
            DataTable table = DbCache.GetInstance().Query(TableNames.LogicalLine, new DbCacheQueryOptions(DbCacheFilterOption.Project, ProjectId),
                t =>
                    (from myRow in t.AsEnumerable()
                     where branchId == (myRow.Field<int?>("branch_id") ?? -1)
                     select myRow));

            if (table != null)
            {
                return this.GetLogicalLinesByDataTable(table);
            }

            return null;
        }

        /// <summary>
        ///根据Potential获取LogicalLine列表
        /// </summary>
        /// <param name="potentialId">Potential Id</param>
        /// <returns>LogicalLine列表</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<LogicalLine> GetLogicalLineByPotential(int potentialId)
        {
            // Same NULL-to--1 rule as for branches: potentialId -1 returns the lines without a
            // potential.
            DataTable table = DbCache.GetInstance().Query(TableNames.LogicalLine,
                new DbCacheQueryOptions(DbCacheFilterOption.Project, ProjectId),
                t => from myRow in t.AsEnumerable()
                    where potentialId == (myRow.Field<int?>("potential_id") ?? -1)
                    select myRow);

            if (table != null)
            {
                return this.GetLogicalLinesByDataTable(table);
            }

            return null;
        }

        /// <summary>
        ///根据Handle和PageId获取LogicalLine对象
        /// </summary>
        /// <param name="lineHandle">lineHandle</param>
        /// <param name="PageId">Page Id</param>
        /// <returns>LogicalLine列表</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public LogicalLine GetLogicalLineByHandle(string lineHandle, int pageId)
        {
            // Both the handle (an exact, case-sensitive comparison) and the page have to match.
            // The first matching row is mapped.
            DataTable table = DbCache.GetInstance().Query(TableNames.LogicalLine, new DbCacheQueryOptions(DbCacheFilterOption.Project, ProjectId), t =>
                 (from myRow in t.AsEnumerable()
                  where myRow.Field<string>("handle") == lineHandle && myRow.Field<int>("page_id") == pageId
                  select myRow));

            if (table != null && 0 < table.Rows.Count)
            {
                return this.GetLogicalLineByDataRow(table.Rows[0]);
            }

            return null;
        }

        /// <summary>
        ///根据PageId获取LogicalLine列表
        /// </summary>
        /// <param name="PageId">Page Id</param>
        /// <returns>LogicalLine列表</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<LogicalLine> GetLogicalLineByPage(int pageId)
        {
            // The cache load is scoped by page; page_id is a required int for lines.
            DataTable table = DbCache.GetInstance().Query(TableNames.LogicalLine, new DbCacheQueryOptions(DbCacheFilterOption.Page, pageId),
                t =>
                    (from myRow in t.AsEnumerable()
                     where myRow.Field<int>("page_id") == pageId
                     select myRow));

            if (table != null)
            {
                return this.GetLogicalLinesByDataTable(table);
            }

            return null;
        }

        /// <summary>
        ///根据ProjectId和TableType获取LogicalLine列表
        /// </summary>
        /// <param name="projectId">ProjectId</param>
        /// <returns>LogicalLine列表</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<LogicalLine> GetLogicalLineByProject(int projectId)
        {
            // No ordering is applied; the rows are filtered to the given project.
            DataTable table = DbCache.GetInstance().Query(TableNames.LogicalLine, new DbCacheQueryOptions(DbCacheFilterOption.Project, projectId),
                t =>
                    (from myRow in t.AsEnumerable()
                     where myRow.Field<int>("project_id") == projectId
                     select myRow));

            if (table != null)
            {
                return this.GetLogicalLinesByDataTable(table);
            }

            return null;
        }

        /// <summary>
        /// 新增LogicalLine，保存到数据库，返回流水号Id
        /// </summary>
        /// <param name="LogicalLine">LogicalLine对象</param>
        /// <returns>LogicalLine Id</returns>
        public int AddLogicalLine(LogicalLine LogicalLine)
        {
            // Passes 1 to SaveLogicalLine and returns its int. UpdateLogicalLine passes 0 and
            // DeleteLogicalLine passes -1, each with a full row from CreateLogicalLineDataRow.
            DataRow dr = this.CreateLogicalLineDataRow(LogicalLine);
            return Utility.s_db.SaveLogicalLine(dr, 1);
        }

        /// <summary>
        /// 更新LogicalLine 保存到数据库
        /// </summary>
        /// <param name="LogicalLine">LogicalLine对象</param>
        public void UpdateLogicalLine(LogicalLine LogicalLine)
        {
            DataRow dr = this.CreateLogicalLineDataRow(LogicalLine);
            Utility.s_db.SaveLogicalLine(dr, 0);
        }

        /// <summary>
        /// 删除LogicalLine
        /// </summary>
        /// <param name="LogicalLine">LogicalLine对象</param>
        public void DeleteLogicalLine(LogicalLine LogicalLine)
        {
            DataRow dr = this.CreateLogicalLineDataRow(LogicalLine);
            // A delete still builds the whole row. Only the -1 argument tells SaveLogicalLine what
            // to do with it.
            Utility.s_db.SaveLogicalLine(dr, -1);
        }

        /// <summary>
        /// 创建DataRow
        /// </summary>
        /// <param name="LogicalLine">LogicalLine对象</param>
        /// <returns>DataRow</returns>
        private DataRow CreateLogicalLineDataRow(LogicalLine LogicalLine)
        {
            // Writes the id, the four coordinates, pageid, the optional potentialid, branchid,
            // cableid and color, and the type, drawingmode, style, handle, bias and layer columns.
            // The save table's names drop the underscores used by the reader.
            DataTable table = Utility.s_db.CreateDataTable(ECTTYPE_ENUM.LogicalLine);
            DataRow row = table.NewRow();

            row["id"] = LogicalLine.id;
            row["x1"] = LogicalLine.x1;
            row["y1"] = LogicalLine.y1;
            row["x2"] = LogicalLine.x2;
            row["y2"] = LogicalLine.y2;
            row["pageid"] = LogicalLine.page_id;

            if (LogicalLine.potential_id.HasValue)
            {
                row["potentialid"] = LogicalLine.potential_id.Value;
            }

            if (LogicalLine.branch_id.HasValue)
            {
                row["branchid"] = LogicalLine.branch_id.Value;
            }

            if (LogicalLine.cable_id.HasValue)
            {
                row["cableid"] = LogicalLine.cable_id.Value;
            }

            row["type"] = LogicalLine.type;
            row["drawingmode"] = LogicalLine.drawingmode;
            row["style"] = LogicalLine.style;

            if (LogicalLine.color.HasValue)
            {
                row["color"] = LogicalLine.color;
            }

            row["handle"] = LogicalLine.handle;
            row["bias"] = LogicalLine.bias;
            row["layer"] = LogicalLine.layer;

            return row;
        }

        #endregion LogicalLine

        #region Page

        /// <summary>
        /// 根据DataRow获取 Page对象
        /// </summary>
        /// <param name="row">DataRow对象</param>
        /// <returns>Page对象，无匹配数据时返回null</returns>
        private Page GetPageByDataRow(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            // date_created and date_modify go through Convert.ToDateTime, so a NULL in either
            // throws. document_id and pageFormat_id are required ints, while location,
            // installation, scale and drawingFile_id may be NULL.
            return new Page
            {
                id = Convert.ToInt32(row["id"]),
                name = row["name"].ToString(),
                installation_id = Utility.ToNullable<int>(row["installation_id"]),
                Location_id = Utility.ToNullable<int>(row["location_id"]),
                document_id = Convert.ToInt32(row["document_id"]),
                pageMode = row["pageMode"].ToString(),
                fileName = row["fileName"].ToString(),
                date_created = Convert.ToDateTime(row["date_created"]),
                pageFormat_id = Convert.ToInt32(row["pageFormat_id"]),
                titleblock = Utility.ToNullableString(row["titleblock"]),
                scale = Utility.ToNullable<double>(row["scale"]),
                username = Utility.ToNullableString(row["username"]),
                state = Utility.ToNullableString(row["state"]),
                date_modify = Convert.ToDateTime(row["date_modify"]),
                drawingFile_id = Utility.ToNullable<int>(row["drawingFile_id"]),
                project_id = Convert.ToInt32(row["project_id"])
            };
        }

        /// <summary>
        /// 根据DataTable获取 Page列表
        /// </summary>
        /// <param name="table">DataTable对象</param>
        /// <returns>Page列表，无匹配数据时返回空列表</returns>
        private List<Page> GetPagesByDataTable(DataTable table)
        {
            // One Page per row, in table order.
            List<Page> list = new List<Page>();

            foreach (DataRow row in table.Rows)
            {
                list.Add(GetPageByDataRow(row));
            }

            return list;
        }

        /// <summary>
        ///根据Page Id获取Page对象
        /// </summary>
        /// <param name="id">Page Id</param>
        /// <returns>Page对象</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public Page GetPageById(int id)
        {
            // Looks up by id in the current project's cache; no match gives null.
            DataTable table = DbCache.GetInstance().Query(TableNames.Page, new DbCacheQueryOptions(DbCacheFilterOption.Project, ProjectId),
                t =>
                    (from myRow in t.AsEnumerable()
                     where myRow.Field<int>("id") == id
                     select myRow));

            if (table != null && 0 < table.Rows.Count)
            {
                return this.GetPageByDataRow(table.Rows[0]);
            }

            return null;
        }

        /// <summary>
        ///根据ProjectId和TableType获取Page列表
        /// </summary>
        /// <param name="projectId">ProjectId</param>
        /// <returns>Page列表</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<Page> GetPageByProject(int projectId)
        {
            // SetProjectID is called with the requested id before the cache query.
            // GetParentDeviceByProject and GetSymbolByProject take the same step.
            Utility.s_db.SetProjectID(projectId);
            DataTable table = DbCache.GetInstance().Query(TableNames.Page, new DbCacheQueryOptions(DbCacheFilterOption.Project, projectId),
                t =>
                    (from myRow in t.AsEnumerable()
                     where myRow.Field<int>("project_id") == projectId
                     select myRow));

            if (table != null)
            {
                return this.GetPagesByDataTable(table);
            }

            return null;
        }

        /// <summary>
        ///根据DrawingSet获取Page列表
        /// </summary>
        /// <param name="drawingSetId">Drawing Set ID</param>
        /// <returns>Page列表</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<Page> GetPageByDrawingSet(int drawingSetId)
        {
            // document_id has to equal the drawing set id, and rows whose project_id is 0 or
            // negative are excluded as well.
            DataTable table = DbCache.GetInstance().Query(TableNames.Page, new DbCacheQueryOptions(DbCacheFilterOption.Project, ProjectId),
                t =>
                    (from myRow in t.AsEnumerable()
                     where myRow.Field<int>("document_id") == drawingSetId && myRow.Field<int>("project_id") > 0
                     select myRow));

            if (table != null)
            {
                return this.GetPagesByDataTable(table);
            }

            return null;
        }

        /// <summary>
        /// 根据Location获取Page列表
        /// </summary>
        /// <param name="locationId">Location Id</param>
        /// <returns>Page列表</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<Page> GetPageByLocation(int locationId)
        {
            // location_id is nullable, so pages without a location never match. Rows with
            // project_id 0 or below are excluded.
            DataTable table = DbCache.GetInstance().Query(TableNames.Page, new DbCacheQueryOptions(DbCacheFilterOption.Project, ProjectId),
                t =>
                    (from myRow in t.AsEnumerable()
                     where myRow.Field<int?>("location_id") == locationId && myRow.Field<int>("project_id") > 0
                     select myRow));

            if (table != null)
            {
                return this.GetPagesByDataTable(table);
            }

            return null;
        }

        /// <summary>
        /// 根据Installation获取Page列表
        /// </summary>
        /// <param name="installationId">Installation Id</param>
        /// <returns>Page列表</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<Page> GetPageByInstallation(int installationId)
        {
            // installation_id is nullable and compared as int?. The same project_id > 0 condition
            // applies as in the other page filters.
            DataTable table = DbCache.GetInstance().Query(TableNames.Page, new DbCacheQueryOptions(DbCacheFilterOption.Project, ProjectId),
                t =>
                    (from myRow in t.AsEnumerable()
                     where myRow.Field<int?>("installation_id") == installationId && myRow.Field<int>("project_id") > 0
                     select myRow));

            if (table != null)
            {
                return this.GetPagesByDataTable(table);
            }

            return null;
        }
        #endregion Page

        #region ParentDevice

        /// <summary>
        /// 根据DataRow获取 ParentDevice对象
        /// </summary>
        /// <param name="row">DataRow对象</param>
        /// <returns>ParentDevice对象，无匹配数据时返回null</returns>
        private ParentDevice GetParentDeviceByDataRow(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            // installation_id and location_id are required ints here, and userflag is the only
            // nullable value.
            return new ParentDevice
            {
                id = Convert.ToInt32(row["id"]),
                name = row["name"].ToString(),
                ismanual = Convert.ToInt32(row["ismanual"]),
                installation_id = Convert.ToInt32(row["installation_id"]),
                location_id = Convert.ToInt32(row["location_id"]),
                userflag = Utility.ToNullableString(row["userflag"]),
                project_id = Convert.ToInt32(row["project_id"])
            };
        }

        /// <summary>
        /// 根据DataTable获取 ParentDevice 列表
        /// </summary>
        /// <param name="table">DataTable对象</param>
        /// <returns>ParentDevice列表</returns>
        private List<ParentDevice> GetParentDevicesByDataTable(DataTable table)
        {
            List<ParentDevice> list = new List<ParentDevice>();

            foreach (DataRow row in table.Rows)
            {
                list.Add(GetParentDeviceByDataRow(row));
            }

            return list;
        }

        /// <summary>
        /// Returns a single parent device object for the given parent device id
        /// </summary>
        /// <param name="id">A int containing the id of the parent device</param>
        /// <returns>A ParentDevice object</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public ParentDevice GetParentDeviceById(int id)
        {
            // Looks up by id in the current project's cache; no match gives null.
            DataTable table = DbCache.GetInstance().Query(TableNames.ParentDevice, new DbCacheQueryOptions(DbCacheFilterOption.Project, ProjectId),
                ParentDeviceTable =>
                    (from myRow in ParentDeviceTable.AsEnumerable()
                     where myRow.Field<int>("id") == id
                     select myRow));

            if (table != null && 0 < table.Rows.Count)
            {
                return this.GetParentDeviceByDataRow(table.Rows[0]);
            }

            return null;
        }

        /// <summary>
        /// Returns a list of all parent device that belongs to the given projectid
        /// </summary>
        /// <param name="projectId">A int containing the projectId</param>
        /// <returns>A list of ParentDevice objects</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public IList<ParentDevice> GetParentDeviceByProject(int projectId)
        {
            // SetProjectID runs first. The cache options then use the ProjectId property, while
            // the row filter uses the projectId argument.
            Utility.s_db.SetProjectID(projectId);
            DataTable table = DbCache.GetInstance().Query(TableNames.ParentDevice, new DbCacheQueryOptions(DbCacheFilterOption.Project, ProjectId),
                ParentDeviceTable =>
                    (from myRow in ParentDeviceTable.AsEnumerable()
                     where myRow.Field<int>("project_id") == projectId
                     select myRow)
                     );

            if (table != null)
            {
                return this.GetParentDevicesByDataTable(table);
            }

            return null;
        }

        #endregion ParentDevice

        #region Potential

        /// <summary>
        /// Builds potentials from raw SQL on every call, without going through DbCache. One
        /// Potential is made per distinct potential_id found on the project's lines, and each
        /// carries the wire number texts seen on those lines.
        /// </summary>
        public List<Potential> GetPotentialsByProject(int projectId)
        {
            List<Potential> list = new List<Potential>();

            // Maps a potential id to its Potential, so later rows append to the object already in
            // the list instead of creating a duplicate.
            Dictionary<int, Potential> cache = new Dictionary<int, Potential>();

            // The left outer join keeps lines that have no wire number. DISTINCT drops repeated
            // potential/tag/anum/installation/location combinations, and the rows come ordered by
            // anum.
            string sql = "select distinct logicalline.potential_id, wirenotext.tag, wirenotext.anum, wirenotext.installation_id, wirenotext.location_id " +
                "from logicalline left outer join wirenotext on logicalline.id = wirenotext.logicalline_id " +
                "where logicalline.project_id = " + projectId + " order by wirenotext.anum";

            DataTable table = Utility.s_db.GetTableBySQL2(sql);

            Potential temp = null;

            foreach (DataRow row in table.Rows)
            {
                // Rows whose potential_id is NULL, meaning lines without a potential, are skipped
                // entirely.
                if(row["potential_id"] != DBNull.Value)
                {
                    int potential_id = int.Parse(row["potential_id"].ToString());

                    // Rows (7, A), (3, B), (7, C) give [potential 7 with A and C, potential 3 with
                    // B]. Potentials appear in the order of their first row, and texts in row
                    // order.
                    if (!cache.ContainsKey(potential_id))
                    {
                        temp = new Potential();
                        temp.id = potential_id;
                        temp.project_id = projectId;
                        list.Add(temp);
                        cache.Add(potential_id, temp);
                    }
                    else
                    {
                        temp = cache[potential_id];
                    }

                    // Every row adds one WireNoText, including outer-join rows with no wire
                    // number. Those carry "" for tag and anum and -1 for both ids.
                    WireNoText wnt = new WireNoText();
                    wnt.tag = row["tag"] != DBNull.Value ? row["tag"].ToString() : string.Empty;
                    wnt.anum = row["anum"] != DBNull.Value ? row["anum"].ToString() : string.Empty;
                    wnt.installation_id = row["installation_id"] != DBNull.Value ? int.Parse(row["installation_id"].ToString()) : -1;
                    wnt.location_id = row["location_id"] != DBNull.Value ? int.Parse(row["location_id"].ToString()) : -1;

                    temp.WireNoTexts.Add(wnt);
                }
            }

            return list;
        }

        /// <summary>
        /// Returns one Potential per distinct named wire number rather than one per potential id.
        /// It also runs raw SQL on every call.
        /// </summary>
        public List<Potential> GetNamedPotentialsByProject(int projectId)
        {
            List<Potential> list = new List<Potential>();

            // The inner join keeps only lines that carry a wire number, filtered on the wire
            // number's project. Including logicalline.id means DISTINCT keeps one row per line per
            // combination.
            string sql = "select distinct logicalline.id, logicalline.potential_id, wirenotext.tag, wirenotext.anum, wirenotext.installation_id, wirenotext.location_id " +
                "from wirenotext inner join logicalline on wirenotext.logicalline_id = logicalline.id " +
                "where wirenotext.project_id = " + projectId + " order by wirenotext.anum";

            DataTable table = Utility.s_db.GetTableBySQL2(sql);

            HashSet<String> uniqueEntries = new HashSet<string>();

            foreach (DataRow row in table.Rows)
            {
                WireNoText unique = new WireNoText();
                unique.logicalline_id = Convert.ToInt32(row["id"]);
                unique.tag = row["tag"] != DBNull.Value ? row["tag"].ToString() : string.Empty;
                unique.anum = row["anum"] != DBNull.Value ? row["anum"].ToString() : string.Empty;
                unique.installation_id = row["installation_id"] != DBNull.Value ? Convert.ToInt32(row["installation_id"]) : -1;
                unique.location_id = row["location_id"] != DBNull.Value ? Convert.ToInt32(row["location_id"]) : -1;

                // A row is skipped when its tag is empty (NULL included) or its location_id is
                // below 1; a NULL location has already become -1.
                if (unique.tag.Length == 0 || unique.location_id < 1)
                {
                    continue;
                }

                // The key joins tag, installation and location with spaces, for example "W12 3 5".
                // The first row in anum order wins, and later rows with the same key are skipped
                // even when they come from another potential.
                string key = unique.tag + " " + unique.installation_id + " " + unique.location_id;
                if (uniqueEntries.Contains(key))
                {
                    continue;
                }

                uniqueEntries.Add(key);

                // Each kept row becomes its own Potential holding exactly one WireNoText, so one
                // potential id can appear several times in the list. A NULL potential_id gives id
                // 0.
                Potential pot = new Potential();
                pot.id = row["potential_id"] != DBNull.Value ? Convert.ToInt32(row["potential_id"]) : 0;
                pot.project_id = projectId;
                list.Add(pot);
                pot.WireNoTexts.Add(unique);
            }

            return list;
        }

        public Potential GetPotentialById(int potentialId)
        {
            // The left outer join keeps the potential's lines that have no wire number, so their
            // rows come back with a NULL tag.
            string sql = "select distinct logicalline.potential_id, wirenotext.tag, wirenotext.installation_id, wirenotext.location_id, logicalline.project_id " +
                "from logicalline left outer join wirenotext on logicalline.id = wirenotext.logicalline_id " +
                "where logicalline.potential_id = " + potentialId +
                " order by wirenotext.tag";

            DataTable table = Utility.s_db.GetTableBySQL2(sql);

            Potential pot = null;

            foreach (DataRow row in table.Rows)
            {
                int project_id = Convert.ToInt32(row["project_id"]);
                // A Potential is created for the first row, and again whenever project_id differs
                // from the current one. A replaced Potential and its texts are dropped, so only
                // the last project's group survives. The rows are ordered by tag, not by project.
                if (pot == null || pot.project_id != project_id)
                {
                    pot = new Potential();
                    pot.id = potentialId;
                    pot.project_id = project_id;
                }

                WireNoText wnt = new WireNoText();
                wnt.tag = row["tag"] != DBNull.Value ? row["tag"].ToString() : string.Empty;
                wnt.installation_id = row["installation_id"] != DBNull.Value ? Convert.ToInt32(row["installation_id"]) : -1;
                wnt.location_id = row["location_id"] != DBNull.Value ? Convert.ToInt32(row["location_id"]) : -1;

                List<WireNoText> wnts = pot.WireNoTexts;

                // If the first entry has an empty tag, it is removed before the next one is added.
                // Tags "", "W1", "W2" end as [W1, W2], while a single row with tag "" stays [""].
                // Only index 0 is checked.
                if (wnts.Count > 0 && wnts[0].tag.Length == 0)
                {
                    wnts.RemoveAt(0);
                }

                wnts.Add(wnt);
            }
            // null when no logical line has this potential id.
            return pot;
        }
        #endregion Potential

        #region PotentialGroupIndex
        private ForceConnection_GroupIndex GetForceConnectionGroupIndexByDataRow(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            // All five columns are required ints; isracewayresult stays an int here as well.
            return new ForceConnection_GroupIndex
            {
                id = Convert.ToInt32(row["id"]),
                cp1_id = Convert.ToInt32(row["cp1_id"]),
                cp2_id = Convert.ToInt32(row["cp2_id"]),
                IsRacewayResult = Convert.ToInt32(row["isracewayresult"]),
                project_id = Convert.ToInt32(row["project_id"])
            };
        }

        private Parent_Child GetParentChildByDataRow(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            // node1_id, node2_id and project_id are required. movetype is assigned only when the
            // column is not NULL.
            Parent_Child pc = new Parent_Child();

            pc.node1_id = Convert.ToInt32(row["node1_id"]);
            pc.node2_id = Convert.ToInt32(row["node2_id"]);

            if (row["movetype"] != DBNull.Value)
            {
                pc.movetype = Convert.ToInt32(row["movetype"]);
            }

            pc.project_id = Convert.ToInt32(row["project_id"]);

            return pc;
        }

        private List<ForceConnection_GroupIndex> GetForceConnectionGroupIndexByDataTable(DataTable table)
        {
            // One object per row, in table order.
            List<ForceConnection_GroupIndex> list = new List<ForceConnection_GroupIndex>();

            foreach (DataRow row in table.Rows)
            {
                list.Add(GetForceConnectionGroupIndexByDataRow(row));
            }

            return list;
        }

        private List<Parent_Child> GetParentChildByDataTable(DataTable table)
        {
            List<Parent_Child> list = new List<Parent_Child>();

            foreach (DataRow row in table.Rows)
            {
                list.Add(GetParentChildByDataRow(row));
            }

            return list;
        }

        /// <summary>
        /// Project-scoped cache read with no ordering and no Synchronized attribute.
        /// </summary>
        public List<ForceConnection_GroupIndex> GetForceConnectionGroupIndexForProject(int projectId)
        {
            DataTable table = DbCache.GetInstance().Query(TableNames.ForceConnection_GroupIndex, new DbCacheQueryOptions(DbCacheFilterOption.Project, projectId),
                t =>
                    (from myRow in t.AsEnumerable()
                     where myRow.Field<int>("project_id") == projectId
                     select myRow));

            if (table != null)
            {
                return this.GetForceConnectionGroupIndexByDataTable(table);
            }

            return null;
        }

        /// <summary>
        /// Same project-scoped pattern as the group index reader.
        /// </summary>
        public List<Parent_Child> GetParentChildForProject(int projectId)
        {
            DataTable table = DbCache.GetInstance().Query(TableNames.Parent_Child, new DbCacheQueryOptions(DbCacheFilterOption.Project, projectId),
                t =>
                    (from myRow in t.AsEnumerable()
                     where myRow.Field<int>("project_id") == projectId
                     select myRow));

            if (table != null)
            {
                return this.GetParentChildByDataTable(table);
            }

            return null;
        }

        public void AddForceConnectionGroupIndex(int cp1Id, int cp2Id, bool isRacewayResult, int projectId)
        {
            // The bool is written as 1 or 0. No id column is given, so the database has to supply
            // one.
            string sql = string.Format("insert  into ForceConnection_GroupIndex(cp1_id,cp2_id,IsRacewayResult,project_id) values({0},{1},{2},{3})", cp1Id, cp2Id, isRacewayResult ? 1 : 0, projectId);

            Utility.s_db.ExecuteSQL(sql);
        }

        public void AddParentChild(int node1id, int node2id, int movetype, int projectId)
        {
            string sql = string.Format("insert into Parent_Child(node1_id,node2_id,movetype,project_id) values({0},{1},{2},{3})", node1id, node2id, movetype, projectId);
            Utility.s_db.ExecuteSQL(sql);
        }

        public void DeleteForceConnectionGroupIndex(int cp1id, int cp2id)
        {
            // The pair is matched in the stored order only, unlike GetForceConnection, so deleting
            // (9, 4) leaves a stored (4, 9) in place. The delete is not limited to a project.
            string sql = string.Format("Delete from ForceConnection_GroupIndex where cp1_id = {0} and cp2_id = {1}", cp1id, cp2id);
            Utility.s_db.ExecuteSQL(sql);
        }

        public void DeleteForceConnectionGroupIndex(int cp1id)
        {
            // Removes every row whose cp1_id matches, whatever its cp2_id, in every project.
            string sql = string.Format("Delete from ForceConnection_GroupIndex where cp1_id = {0}", cp1id);
            Utility.s_db.ExecuteSQL(sql);
        }

        public void DeleteParentChild(int node1id, int node2id)
        {
            // Exact node1/node2 order, across every project.
            string sql = string.Format("Delete from Parent_Child where node1_id = {0} and node2_id = {1}", node1id, node2id);
            Utility.s_db.ExecuteSQL(sql);
        }

        public void DeleteParentChild(int node1id)
        {
            // Removes all rows with this node1_id, whatever their node2_id.
            string sql = string.Format("Delete from Parent_Child where node1_id = {0}", node1id);
            Utility.s_db.ExecuteSQL(sql);
        }
        #endregion PotentialGroupIndex

        #region Project
        /// <summary>
        /// 根据DataRow获取 Project对象
        /// </summary>
        /// <param name="row">DataRow对象</param>
        /// <returns>Project对象，无匹配数据时返回null</returns>
        private Project GetProjectByDataRow(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            // date_create goes through Convert.ToDateTime and must not be NULL. The text columns
            // become "" when NULL.
            Project p = new Project();
            p.id = Convert.ToInt32(row["id"]);
            p.name = row["name"].ToString();
            p.templatename = row["templatename"].ToString();
            p.username = row["username"].ToString();
            p.date_create = Convert.ToDateTime(row["date_create"]);
            p.version = row["version"].ToString();
            p.prjpath = row["prjpath"].ToString();
            p.guid = row["guid"].ToString();

            // ModifyTime and ConnectionBuildTime are set only when the column is not NULL;
            // otherwise they keep the object's default.
            if (DBNull.Value != row["ModifyTime"])
            {
                p.ModifyTime = Convert.ToDateTime(row["ModifyTime"]);
            }

            if (DBNull.Value != row["ConnectionBuildTime"])
            {
                p.ConnectionBuildTime = Convert.ToDateTime(row["ConnectionBuildTime"]);
            }

            p.isLock = Utility.ToNullable<int>(row["isLock"]);

            return p;
        }

        /// <summary>
        /// 根据DataTable获取 Project列表
        /// </summary>
        /// <param name="table">DataTable对象</param>
        /// <returns>Project列表，无匹配数据时返回空列表</returns>
        private List<Project> GetProjectsByDataTable(DataTable table)
        {
            // One Project per row, in table order.
            List<Project> list = new List<Project>();

            foreach (DataRow row in table.Rows)
            {
                list.Add(GetProjectByDataRow(row));
            }

            return list;
        }

        /// <summary>
        /// Returns null if a projects with the id doesn't exist,otherwise it returns an Project
        /// </summary>
        /// <param name="id">Project id</param>
        /// <returns>Project</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public Project GetProjectById(int id)
        {
            // Scans the full project list in memory. Count() and First() each enumerate the
            // filtered sequence, and the first project with the id is returned.
            var projects = this.GetProjects().Where(p => p.id == id);
            if (projects.Count() == 0)
            {
                return null;
            }

            return projects.First();
        }

        /// <summary>
        /// 获取所有Project列表
        /// </summary>
        /// <returns>Project列表</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<Project> GetProjects()
        {
            // FilterOption.None loads the Project rows with no project restriction, and the lambda
            // keeps every row.
            DataTable table = DbCache.GetInstance().Query(TableNames.Project, new DbCacheQueryOptions(DbCacheFilterOption.None),
                t =>
                    (from myRow in t.AsEnumerable()
                     select myRow));

            if (table != null)
            {
                return this.GetProjectsByDataTable(table);
            }

            return null;
        }
        #endregion Project

        #region SymbolAttribute
        /// <summary>
        /// 根据DataRow获取 SymbolAttribute对象
        /// </summary>
        /// <param name="row">DataRow对象</param>
        /// <returns>SymbolAttribute对象，无匹配数据时返回null</returns>
        private SymbolAttribute GetSymbolAttributeByDataRow(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            // visible goes through Convert.ToByte, so a NULL throws InvalidCastException and a
            // value outside 0 to 255 throws OverflowException.
            return new SymbolAttribute
            {
                id = Convert.ToInt32(row["id"]),
                name = row["name"].ToString(),
                symbol_id = Convert.ToInt32(row["symbol_id"]),
                type = row["type"].ToString(),
                value = row["value"].ToString(),
                lanno = row["lanno"].ToString(),
                subType = row["subType"].ToString(),
                visible = Convert.ToByte(row["visible"]),
                project_id = Convert.ToInt32(row["project_id"])
            };
        }

        /// <summary>
        /// 根据DataTable获取SymbolAttribute列表
        /// </summary>
        /// <param name="table">DataTable对象</param>
        /// <returns>SymbolAttribute列表，无匹配数据时返回空列表</returns>
        private List<SymbolAttribute> GetSymbolAttributesByDataTable(DataTable table)
        {
            // One SymbolAttribute per row, in table order.
            List<SymbolAttribute> list = new List<SymbolAttribute>();

            foreach (DataRow row in table.Rows)
            {
                list.Add(GetSymbolAttributeByDataRow(row));
            }

            return list;
        }

        /// <summary>
        /// Returns an attribute identified by the attribute Id
        /// </summary>
        /// <param name="id">Symbol Attribute Id</param>
        /// <returns>SymbolAttribute</returns>
        public SymbolAttribute GetSymbolAttributeById(int id)
        {
            // Bypasses DbCache and runs SQL on each call. If GetRowBySQL returns null, the
            // mapper's guard returns null.
            string sql = "SELECT id,name,symbol_id,type,value,lanno,subType,visible,project_id FROM SymbolAttribute " +
                "Where id=" + id;
            DataRow row = Utility.s_db.GetRowBySQL(sql);

            return this.GetSymbolAttributeByDataRow(row);
        }

        /// <summary>
        /// Returns an attribute identified by the projectId
        /// </summary>
        /// <param name="projectId">Project Id</param>
        /// <returns>A collection of SymbolAttribute objects</returns>
        public IList<SymbolAttribute> GetSymbolAttributeByProject(int projectId)
        {
            // A direct SQL read that does not go through DbCache. The result order is whatever the
            // database returns.
            string sql = "SELECT id,name,symbol_id,type,value,lanno,subType,visible,project_id FROM SymbolAttribute " +
                "Where project_id=" + projectId;
            DataTable table = Utility.s_db.GetTableBySQL2(sql);

            return this.GetSymbolAttributesByDataTable(table);
        }

        /// <summary>
        /// A list of SymbolAttribute
        /// </summary>
        /// <param name="symbolId">Symbol Id</param>
        /// <returns>A collection of SymbolAttribute objects</returns>
        public IList<SymbolAttribute> GetSymbolAttributeBySymbol(int symbolId)
        {
            // Same direct SQL read, filtered by symbol_id.
            string sql = "SELECT id,name,symbol_id,type,value,lanno,subType,visible,project_id FROM SymbolAttribute " +
                "Where symbol_id=" + symbolId;
            DataTable table = Utility.s_db.GetTableBySQL2(sql);

            return this.GetSymbolAttributesByDataTable(table);
        }
        #endregion SymbolAttribute

        #region SymbolCP
        /// <summary>
        /// 根据DataRow获取 SymbolCP对象
        /// </summary>
        /// <param name="row">DataRow对象</param>
        /// <returns>SymbolCP对象，无匹配数据时返回null</returns>
        private SymbolCP GetSymbolCPByDataRow(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            SymbolCP symbolCP = new SymbolCP();

            // id, symbol_id and project_id are required. x and y are nullable doubles, and the
            // text fields go through ToNullableString.
            symbolCP.id = Convert.ToInt32(row["id"]);
            symbolCP.name = row["name"].ToString();
            symbolCP.x = Utility.ToNullable<double>(row["x"]);
            symbolCP.y = Utility.ToNullable<double>(row["y"]);
            symbolCP.type = Utility.ToNullableString(row["type"]);
            symbolCP.symbol_id = Convert.ToInt32(row["symbol_id"]);
            symbolCP.entHandle = Utility.ToNullableString(row["entHandle"]);
            symbolCP.config = Utility.ToNullableString(row["config"]);
            symbolCP.PagePotential_id = Utility.ToNullable<int>(row["PagePotential_id"]);
            symbolCP.xmldata = Utility.ToNullableString(row["xmldata"]);
            symbolCP.project_id = Convert.ToInt32(row["project_id"]);

            // Registers the connection point's symbol id as a hint for the Symbol table in
            // DbCache.
            DbCache.GetInstance().AddHint(TableNames.Symbol, symbolCP.symbol_id);

            return symbolCP;
        }

        /// <summary>
        /// 根据DataTable获取SymbolCP列表
        /// </summary>
        /// <param name="table">DataTable对象</param>
        /// <returns>SymbolCP列表，无匹配数据时返回空列表</returns>
        private List<SymbolCP> GetSymbolCPsByDataTable(DataTable table)
        {
            // Every row passes through GetSymbolCPByDataRow, so each mapped point leaves a Symbol
            // hint.
            List<SymbolCP> list = new List<SymbolCP>();

            foreach (DataRow row in table.Rows)
            {
                list.Add(GetSymbolCPByDataRow(row));
            }

            return list;
        }

        /// <summary>
        /// Return the connection point identified by the id
        /// </summary>
        /// <param name="id">CP Id</param>
        /// <returns>SYmbolCP</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public SymbolCP GetSymbolCPById(int id)
        {
            // Gathers the pending SymbolCP hints, adds the requested id, and asks the cache to
            // load all of them in one query, so the points of recently mapped branches are loaded
            // together.
            DbCache c = DbCache.GetInstance();
            List<int> h = c.GetHints(TableNames.SymbolCP);
            if (h == null)
            {
                h = new List<int>();
            }

            if (!h.Contains(id))
            {
                h.Add(id);
            }

            DbCacheQueryOptions options;

            // One id uses the single-id constructor, and several use AddId for each hint. For
            // example, hints 11 and 12 from a mapped branch plus the requested id 30 give an Id
            // filter on 11, 12 and 30.
            if (h.Count == 1)
            {
                options = new DbCacheQueryOptions(DbCacheFilterOption.Id, h[0]);
            }
            else
            {
                options = new DbCacheQueryOptions();
                options.FilterOption = DbCacheFilterOption.Id;
                foreach (int cp in h)
                {
                    options.AddId(cp);
                }
            }

            DbCacheQueryOptions projOptions = new DbCacheQueryOptions(DbCacheFilterOption.Project, ProjectId);
            // When IsInCache reports the project-wide SymbolCP load for the current project, those
            // options replace the id list.
            if (c.IsInCache(TableNames.SymbolCP, projOptions))
            {
                options = projOptions;
            }

            DataTable table = c.Query(TableNames.SymbolCP, options,
                t =>
                    (from myRow in t.AsEnumerable()
                     where myRow.Field<int>("id") == id
                     select myRow));

            // Hints are cleared after every lookup, whether or not the id was found, so the next
            // call starts a new batch.
            c.ClearHints(TableNames.SymbolCP);

            if (table != null && 0 < table.Rows.Count)
            {
                return this.GetSymbolCPByDataRow(table.Rows[0]);
            }

            return null;
        }

        /// <summary>
        /// Returns a collection of cp attributes identified by the projectId
        /// </summary>
        /// <param name="projectId">Project Id</param>
        /// <returns>A collection of SymbolCP objects</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<SymbolCP> GetSymbolCPByProject(int projectId)
        {
            // Project-scoped cache read; each mapped point also leaves a Symbol hint.
            DataTable table = DbCache.GetInstance().Query(TableNames.SymbolCP, new DbCacheQueryOptions(DbCacheFilterOption.Project, projectId),
                t =>
                    (from myRow in t.AsEnumerable()
                     where myRow.Field<int>("project_id") == projectId
                     select myRow));

            if (table != null)
            {
                return this.GetSymbolCPsByDataTable(table);
            }

            return null;
        }

        /// <summary>
        /// Returns a collection of connection points identified by the symbolId
        /// </summary>
        /// <param name="symbolId">Symbol Id</param>
        /// <returns>A collection of SymbolCP objects</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<SymbolCP> GetSymbolCPBySymbol(int symbolId)
        {
            DbCache c = DbCache.GetInstance();
            
            List<int> ids = c.GetHints(TableNames.SymbolCP);

            // The custom filter loads this symbol's points plus any pending hinted ids: symbol 12
            // with hints 3 and 4 gives "symbol_id = 12 or id in (3,4)". The row filter below keeps
            // only symbol 12's rows.
            string filter = "symbol_id = " + symbolId;
            if (ids != null && ids.Count > 0)
            {
                filter = filter + " or id in (" + string.Join(",", ids.Select(x => x.ToString()).ToArray()) + ")";
            }

            DbCacheQueryOptions opt = new DbCacheQueryOptions(DbCacheFilterOption.Custom);
            opt.CustomFilter = filter;

            DataTable table = c.Query(TableNames.SymbolCP, opt,
                t =>
                    (from myRow in t.AsEnumerable()
                     where myRow.Field<int>("symbol_id") == symbolId
                     select myRow));

            // The hints folded into the filter above are cleared here, so later lookups do not
            // load them again.
            c.ClearHints(TableNames.SymbolCP);

            if (table != null)
            {
                return this.GetSymbolCPsByDataTable(table);
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<SymbolCP> GetSymbolCPByPage(int pageId)
        {
            // The page's symbols come from the cache first. QueryEx1 then receives a SQL join that
            // lists the page's connection points in id order, and a row filter on those symbol
            // ids.
            DbCache c = DbCache.GetInstance();
            var symbols = GetSymbolByPage(pageId);
            var symbolIds = symbols.Select(s => s.id).ToList();

            DataTable table = c.QueryEx1(TableNames.SymbolCP, string.Format(
@"Select SymbolCP.* from SymbolCP inner join Symbol on SymbolCP.symbol_id = Symbol.id where symbol.page_id = {0} order by SymbolCP.id", pageId),  t =>
                (from myRow in t.AsEnumerable()
                 where symbolIds.Contains(myRow.Field<int>("symbol_id"))
                 select myRow));

            if (table != null)
            {
                return this.GetSymbolCPsByDataTable(table);
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<SymbolCP> GetSymbolCPByPages(List<int> pageIds)
        {
            //要求PageId列表为非空列表

            DbCache c = DbCache.GetInstance();
            // An empty pageIds list makes GetSymbolByPages return null, which becomes an empty
            // list here.
            var symbols = GetSymbolByPages(pageIds) ?? new List<Symbol>();
            var symbolIds = symbols.Select(s => s.id).ToList();

            string tempFilter = string.Empty;
            // With no page ids the SQL has no WHERE clause, but the row filter on the empty symbol
            // id list then keeps nothing.
            if (pageIds.Count > 0)
            {
                tempFilter = "where symbol.page_id in (" + string.Join(",", pageIds.Select(x => x.ToString()).ToArray()) + ")";
            }

            DataTable table = c.QueryEx1(TableNames.SymbolCP, string.Format(
@"Select SymbolCP.* from SymbolCP inner join Symbol on SymbolCP.symbol_id = Symbol.id {0} order by SymbolCP.id", tempFilter), t =>
                (from myRow in t.AsEnumerable()
                 where symbolIds.Contains(myRow.Field<int>("symbol_id"))
                 select myRow));

            if (table != null)
            {
                return this.GetSymbolCPsByDataTable(table);
            }

            return null;
        }
        #endregion SymbolCP

        #region SingalPointCP
        /// <summary>
        /// 根据DataRow获取 SingalPointCP对象
        /// </summary>
        /// <param name="row">DataRow对象</param>
        /// <returns>SingalPointCP对象，无匹配数据时返回null</returns>
        private SingalPointCP GetSinglePointCpByDataRow(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            // Both columns are required ints; there is no separate id.
            return new SingalPointCP
            {
                cp_id = Convert.ToInt32(row["cp_id"]),
                project_id = Convert.ToInt32(row["project_id"])
            };
        }

        /// <summary>
        /// 根据DataTable获取 SingalPointCP列表
        /// </summary>
        /// <param name="table">DataTable对象</param>
        /// <returns>SingalPointCP列表，无匹配数据时返回空列表</returns>
        private List<SingalPointCP> GetSinglePointCpsByDataTable(DataTable table)
        {
            // One SingalPointCP per row, in table order.
            List<SingalPointCP> list = new List<SingalPointCP>();

            foreach (DataRow row in table.Rows)
            {
                list.Add(GetSinglePointCpByDataRow(row));
            }

            return list;
        }

        public bool IsSingleWireCP(int cpId)
        {
            DbCache c = DbCache.GetInstance();

            // nonSingleCps is a custom cache list of connection point ids already found to have no
            // SingalPointCPs row. A hit answers false without any query.
            List<int> nonSingleCps = c.GetCustomCache<int>("nonSingleCps");
            if (nonSingleCps != null)
            {
                if (nonSingleCps.Contains(cpId))
                {
                    return false;
                }
            }
            else
            {
                nonSingleCps = new List<int>();
            }

            // Pending hints left by GetBranchByDataRow, plus cpId, form the batch to check, so one
            // query settles every connection point of recently mapped branches.
            List<int> h = c.GetHints(TableNames.SingalPointCPs);
            if (h == null)
            {
                h = new List<int>();
            }

            if (!h.Contains(cpId))
            {
                h.Add(cpId);
            }

            DbCacheQueryOptions qryOptions;

            if (h.Count == 1)
            {
                // One id uses the single-id constructor, and several are added to FilterIds under
                // the ConnectionPoint option.
                qryOptions = new DbCacheQueryOptions(DbCacheFilterOption.ConnectionPoint, h[0]);
            }
            else
            {
                qryOptions = new DbCacheQueryOptions();
                qryOptions.FilterOption = DbCacheFilterOption.ConnectionPoint;
                foreach (int cp in h)
                {
                    qryOptions.FilterIds.Add(cp);
                }
            }

            DataTable table = c.Query(TableNames.SingalPointCPs, qryOptions,
                t =>
                    (from myRow in t.AsEnumerable()
                     select myRow));

            // This is a left anti-join. GroupJoin pairs each hinted id with its rows,
            // DefaultIfEmpty adds a null for ids that have none, and only those null pairs are
            // kept. Hints 5, 7 and 9 with rows only for cp 7 yield 5 and 9.
            var query = h.GroupJoin(table.AsEnumerable(), hint => hint, cp => cp.Field<int>("cp_id"), (hint, temp) => new { hint, temp })
                .SelectMany(x => x.temp.DefaultIfEmpty(), (y, nonmatch) => new { y, nonmatch })
                .Where(d => d.nonmatch == null).Select(d => d.y.hint);


            // Union merges the new non-single ids with the earlier ones without duplicates, and
            // the result is stored back. Ids that did have a row are not remembered, so asking
            // about them again runs the query again.
            var singleCps = query.Union(from cp in nonSingleCps select cp).ToList();

            c.SetCustomCache<int>("nonSingleCps", singleCps);

            c.ClearHints(TableNames.SingalPointCPs);

            // True exactly when cpId had a matching row in this query's table. In the example
            // above, cpId 7 returns true and 9 returns false.
            return !singleCps.Contains(cpId);

        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<int> GetPlugTypeSymbolCps()
        {
            // The result is kept under its own custom cache key. Once stored, it is returned
            // without running the SQL.
            List<int> plugSymbolCPList = DbCache.GetInstance().GetCustomCache<int>("SymbolCps_GetPlugTypeSymbolCps");
            if (plugSymbolCPList != null)
            {
                return plugSymbolCPList;
            }

            // Only connection points whose symbol type is exactly 'plug' in the current project
            // are selected.
            string sql = string.Format(
                "select symbolcp.id from symbolcp inner join symbol on symbolcp.symbol_id = symbol.id where symbolcp.project_id = {0} and symbol.type ='plug'", 
                (Utility.s_db  as ProjectDb).ProjectId);
            DataTable table = Utility.s_db.GetTableBySQL2(sql);
            List<int> symbolCPs = new List<int>();

            foreach (DataRow row in table.Rows)
            {
                int cpId = Convert.ToInt32(row["id"]);
                symbolCPs.Add(cpId);
            }

            DbCache.GetInstance().SetCustomCache<int>("SymbolCps_GetPlugTypeSymbolCps", symbolCPs);

            return symbolCPs;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<SingalPointCP> GetSingleWireCPByProject(int projectId)
        {

            // Project-scoped cache read of the SingalPointCPs rows.
            DataTable table = DbCache.GetInstance().Query(TableNames.SingalPointCPs, new DbCacheQueryOptions(DbCacheFilterOption.Project, projectId),
                t =>
                    (from myRow in t.AsEnumerable()
                     where myRow.Field<int>("project_id") == projectId
                     select myRow));

            if (table != null)
            {
                return this.GetSinglePointCpsByDataTable(table);
            }

            return null;
        }

        public void AddSingleWireCP(SingalPointCP singleWireCP)
        {
            // Inserts the cp with its own project id.
            string sql = string.Format("insert into SingalPointCPs (cp_id, project_id) values ({0}, {1})", singleWireCP.cp_id, singleWireCP.project_id);
            Utility.s_db.ExecuteSQL(sql);
            // IsSingleWireCP answers from the cached rows and the "nonSingleCps" list, so both go.
            DbCache.GetInstance().ClearCache(TableNames.SingalPointCPs);
            DbCache.GetInstance().SetCustomCache<int>("nonSingleCps", null);
        }
        
        public void DeleteSingleWireCP(SingalPointCP singleWireCP)
        {
            // The delete matches cp_id alone, across every project, and is followed by the same
            // two cache resets as in AddSingleWireCP.
            string sql = string.Format("delete from SingalPointCPs where cp_id = {0}", singleWireCP.cp_id);
            Utility.s_db.ExecuteSQL(sql);
            DbCache.GetInstance().ClearCache(TableNames.SingalPointCPs);
            DbCache.GetInstance().SetCustomCache<int>("nonSingleCps", null);
        }

        #endregion SingalPointCP

        #region Symbol
        /// <summary>
        /// 根据DataRow获取 Symbol对象
        /// </summary>
        /// <param name="row">DataRow对象</param>
        /// <returns>Symbol对象，无匹配数据时返回null</returns>
        private Symbol GetSymbolByDataRow(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            // x, y, page_id and project_id are required. name, type and handle become "" when
            // NULL, while the other text fields go through ToNullableString.
            return new Symbol
            {
                id = Convert.ToInt32(row["id"]),
                name = row["name"].ToString(),
                x = Convert.ToDouble(row["x"]),
                y = Convert.ToDouble(row["y"]),
                page_id = Convert.ToInt32(row["page_id"]),
                device_id = Utility.ToNullable<int>(row["device_id"]),
                field_id = Utility.ToNullable<int>(row["field_id"]),
                pagecolumn = Utility.ToNullableString(row["pagecolumn"]),
                subtype = Utility.ToNullableString(row["subtype"]),
                corename = Utility.ToNullableString(row["corename"]),
                zone = Utility.ToNullableString(row["zone"]),
                line_no = Utility.ToNullableString(row["line_no"]),
                drawingmode = Utility.ToNullableString(row["drawingmode"]),
                type = row["type"].ToString(),
                handle = row["handle"].ToString(),
                terminalno = Utility.ToNullableString(row["terminalno"]),
                scalex = Utility.ToNullable<double>(row["scalex"]),
                scaley = Utility.ToNullable<double>(row["scaley"]),
                mirror = Utility.ToNullable<int>(row["mirror"]),
                angle = Utility.ToNullable<double>(row["angle"]),
                balloongroup = Utility.ToNullableString(row["balloongroup"]),
                project_id = Convert.ToInt32(row["project_id"])
            };
        }

        /// <summary>
        /// 根据DataTable获取 Symbol列表
        /// </summary>
        /// <param name="table">DataTable对象</param>
        /// <returns>Symbol列表，无匹配数据时返回空列表</returns>
        private List<Symbol> GetSymbolsByDataTable(DataTable table)
        {
            // One Symbol per row, in table order.
            List<Symbol> list = new List<Symbol>();

            foreach (DataRow row in table.Rows)
            {
                list.Add(GetSymbolByDataRow(row));
            }

            return list;
        }

        /// <summary>
        /// Returns the symbol identified by the id
        /// </summary>
        /// <param name="id">Symbol Id</param>
        /// <returns>A Symbol object</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public Symbol GetSymbolById(int id)
        {
            // Looks up by id in the current project's cache; no match gives null.
            // GetDeviceBySymbol depends on this lookup.
            DataTable table = DbCache.GetInstance().Query(TableNames.Symbol, new DbCacheQueryOptions(DbCacheFilterOption.Project, ProjectId),
                SymbolTable =>
                    (from myRow in SymbolTable.AsEnumerable()
                     where myRow.Field<int>("id") == id
                     select myRow));

            if (table != null && 0 < table.Rows.Count)
            {
                return this.GetSymbolByDataRow(table.Rows[0]);
            }

            return null;
        }

        /// <summary>
        /// Returns a sybol identified by the pageid
        /// </summary>
        /// <param name="symHandle">A string containing the symbol handle</param>
        /// <param name="pageId">A string containing the symbol page id</param>
        /// <returns>A Symbol object</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public Symbol GetSymbolByHandle(string symHandle, int pageId)
        {
            // Both the page and the exact, case-sensitive handle have to match; the first match is
            // mapped.
            DataTable table = DbCache.GetInstance().Query(TableNames.Symbol, new DbCacheQueryOptions(DbCacheFilterOption.Project, ProjectId),
                SymbolTable =>
                    (from myRow in SymbolTable.AsEnumerable()
                     where myRow.Field<int>("page_id") == pageId && myRow.Field<string>("handle") == symHandle
                     select myRow));

            if (table != null && 0 < table.Rows.Count)
            {
                return this.GetSymbolByDataRow(table.Rows[0]);
            }

            return null;
        }

        /// <summary>
        /// Returns a collection of Symbols identified by the projectId
        /// </summary>
        /// <param name="projectId">Project ID</param>
        /// <returns>A collection of Symbol objects</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<Symbol> GetSymbolByProject(int projectId)
        {
            // SetProjectID runs first, then the cache options use the ProjectId property while the
            // filter uses the argument.
            Utility.s_db.SetProjectID(projectId);
            DataTable table = DbCache.GetInstance().Query(TableNames.Symbol, new DbCacheQueryOptions(DbCacheFilterOption.Project, ProjectId),
                SymbolTable =>
                    (from myRow in SymbolTable.AsEnumerable()
                     where myRow.Field<int>("project_id") == projectId
                     select myRow));

            if (table != null)
            {
                return this.GetSymbolsByDataTable(table);
            }

            return null;
        }

        /// <summary>
        /// Returns a collection of Symbols attached to devices which are attached to a parent device identidied by parentDeviceId
        /// </summary>
        /// <param name="parentDeviceId">Parent Device Id</param>
        /// <returns>A collection of Symbol objects</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<Symbol> GetSymbolByParentDevice(int parentDeviceId)
        {
            // Reads the parent device's devices first, then keeps the symbols whose device id is
            // among them. A NULL device_id becomes -1 and so never matches.
            DbCache c = DbCache.GetInstance();
            var devices = GetDeviceByParentDevice(parentDeviceId);
            var ids = devices.Select(d => d.id).ToList();

            DataTable table = c.Query(TableNames.Symbol, new DbCacheQueryOptions(DbCacheFilterOption.Project, ProjectId),
                SymbolTable =>
                    (from symbol in SymbolTable.AsEnumerable()
                     where ids.Contains(symbol.Field<int?>("device_id") ?? -1)
                     select symbol));

            if (table != null)
            {
                return this.GetSymbolsByDataTable(table);
            }

            return null;
        }

        /// <summary>
        /// Returns a collection of Symbols attached to the device identified by deviceId
        /// </summary>
        /// <param name="deviceId">Device ID</param>
        /// <returns>A collection of Symbol objects</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<Symbol> GetSymbolByDevice(int deviceId)
        {
            // A NULL device_id becomes -1, so deviceId -1 returns the symbols that have no device.
            DataTable table = DbCache.GetInstance().Query(TableNames.Symbol, new DbCacheQueryOptions(DbCacheFilterOption.Project, ProjectId),
                SymbolTable =>
                    (from myRow in SymbolTable.AsEnumerable()
                     where deviceId == (myRow.Field<int?>("device_id") ?? -1)
                     select myRow));

            if (table != null)
            {
                return this.GetSymbolsByDataTable(table);
            }

            return null;
        }

        /// <summary>
        /// 根据Page获取Symbol列表
        /// </summary>
        /// <param name="pageId">Page Id</param>
        /// <returns>Symbol列表</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<Symbol> GetSymbolByPage(int pageId)
        {
            // The cache load is scoped by page, and page_id is a required int for symbols.
            DataTable table = DbCache.GetInstance().Query(TableNames.Symbol, new DbCacheQueryOptions(DbCacheFilterOption.Page, pageId),
                SymbolTable =>
                    (from myRow in SymbolTable.AsEnumerable()
                     where myRow.Field<int>("page_id") == pageId
                     select myRow));

            if (table != null)
            {
                return this.GetSymbolsByDataTable(table);
            }

            return null;
        }

        /// <summary>
        /// Returns all symbols in a collection of pages.
        /// </summary>
        /// <param name="pageIds">Page id</param>
        /// <returns>A collection of Symbol objects</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<Symbol> GetSymbolByPages(List<int> pageIds)
        {
            // A null or empty list returns null, not an empty list. GetSymbolCPByPages turns that
            // null into an empty list.
            if (pageIds == null)
            {
                return null;
            }

            if (pageIds.Count == 0)
            {
                return null;
            }

            DbCache c = DbCache.GetInstance();
            // Puts every page id in one Page filter so a single cache load covers all the pages.
            // The row filter then keeps the rows whose page_id is in the list.
            DbCacheQueryOptions options = new DbCacheQueryOptions();
            options.FilterOption = DbCacheFilterOption.Page;
            foreach (int pageId in pageIds)
            {
                options.FilterIds.Add(pageId);
            }

            DataTable table = c.Query(TableNames.Symbol, options,
                SymbolTable =>
                    (from myRow in SymbolTable.AsEnumerable()
                     where pageIds.Contains(myRow.Field<int>("page_id"))
                     select myRow));

            if (table != null)
            {
                return this.GetSymbolsByDataTable(table);
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public SymbolIdentification GetSymbolIdentification(int symbolId)
        {
            // The inner joins require the symbol to have a device, the device a parent device,
            // that parent device a location, and the location an installation. If any link is
            // missing, no row comes back.
            string sql = @"SELECT Installation.name AS InstallationName, Location.name AS LocationName, ParentDevice.name AS DeviceTag, Device.devicefamily AS FamilyName,
                      Symbol.terminalno AS TerminalNumber, Symbol.id
                      FROM         Installation INNER JOIN
                      Location ON Installation.id = Location.installation_id INNER JOIN
                      ParentDevice ON Location.id = ParentDevice.location_id INNER JOIN
                      Device ON ParentDevice.id = Device.parent_device_id INNER JOIN
                      Symbol ON Device.id = Symbol.device_id
                      where Symbol.id = " + symbolId;

            // Symbol.id is selected but not mapped. The five text columns use Field<string>, which
            // gives null for NULL. FirstOrDefault returns null when there is no row.
            var resultQuery = Utility.s_db.GetTableBySQL2(sql).AsEnumerable().
                Select(r => new SymbolIdentification { InstallationName = r.Field<string>("InstallationName"), LocationName = r.Field<string>("LocationName"), DeviceTag = r.Field<string>("DeviceTag"), TerminalNumber = r.Field<string>("TerminalNumber"), FamilyName = r.Field<string>("FamilyName") });

            return resultQuery.FirstOrDefault();
        }
        #endregion Symbol

        #region WireNoText
        /// <summary>
        /// 根据DataRow获取 WireNoText对象
        /// </summary>
        /// <param name="row">DataRow对象</param>
        /// <returns>WireNoText对象，无匹配数据时返回null</returns>
        private WireNoText GetWireNoTextByDataRow(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            // installation_id, location_id, page_id and logicalline_id are required ints here,
            // unlike GetPotentialsByProject, which turns NULL ids into -1.
            return new WireNoText
            {
                id = Convert.ToInt32(row["id"]),
                name = row["name"].ToString(),
                IsManual = Convert.ToInt32(row["IsManual"]),
                tag = row["tag"].ToString(),
                branchlabel = row["branchlabel"].ToString(),
                installation_id = Convert.ToInt32(row["installation_id"]),
                location_id = Convert.ToInt32(row["location_id"]),
                page_id = Convert.ToInt32(row["page_id"]),
                handle = row["handle"].ToString(),
                handle2 = row["handle2"].ToString(),
                logicalline_id = Convert.ToInt32(row["logicalline_id"]),
                project_id = Convert.ToInt32(row["project_id"])
            };
        }

        /// <summary>
        /// 根据DataTable获取 WireNoText列表
        /// </summary>
        /// <param name="table">DataTable对象</param>
        /// <returns>WireNoText列表，无匹配数据时返回空列表</returns>
        private List<WireNoText> GetWireNoTextsByDataTable(DataTable table)
        {
            // One WireNoText per row, in table order; an empty table gives an empty list.
            List<WireNoText> list = new List<WireNoText>();

            foreach (DataRow row in table.Rows)
            {
                list.Add(GetWireNoTextByDataRow(row));
            }

            return list;
        }

        /// <summary>
        /// 根据WireNoText Id获取WireNoText对象
        /// </summary>
        /// <param name="id">Id</param>
        /// <returns>WireNoText对象，无匹配数据时返回null</returns>
        public WireNoText GetWireNoTextById(int id)
        {
            // SQL_WIRENOTEXT is the shared column list. Only the WHERE clause differs between
            // these readers, and all of them bypass DbCache.
            string sql = SQL_WIRENOTEXT + " Where id=" + id;
            DataRow row = Utility.s_db.GetRowBySQL(sql);

            return this.GetWireNoTextByDataRow(row);
        }

        public WireNoText GetWireNoTextByPotentialId(int potentialId)
        {
            // Selects the wire numbers on any line of the potential that have project_id above 0.
            // Only the row GetRowBySQL returns is mapped.
            string sql = SQL_WIRENOTEXT + string.Format(" Where logicalline_id in (select id from logicalline where potential_id={0}) And project_id>0", potentialId);
            DataRow row = Utility.s_db.GetRowBySQL(sql);

            return this.GetWireNoTextByDataRow(row);
        }

        public List<WireNoText> GetWireNoTextById(List<int> ids)
        {
            // The {0} placeholder is filled once per batch by GetTableByIntList, so ids [4, 8]
            // give "Where id in (4,8)". An empty list runs no query and returns an empty list.
            const string SQL = SQL_WIRENOTEXT + " Where id in ({0})";
            DataTable table = this.GetTableByIntList(SQL, ids);

            return GetWireNoTextsByDataTable(table);
        }

        /// <summary>
        /// 根据ProjectId和TableType获取WireNoText列表
        /// </summary>
        /// <param name="projectId">ProjectId</param>
        /// <returns>WireNoText列表</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<WireNoText> GetWireNoTextByProject(int projectId)
        {
            // A direct SQL read of the project's wire numbers; rows come in database order.
            string sql = SQL_WIRENOTEXT + " Where project_id=" + projectId;
            DataTable table = Utility.s_db.GetTableBySQL2(sql);

            return this.GetWireNoTextsByDataTable(table);
        }

        /// <summary>
        /// 据LogicalLine id获取WireNoText对象
        /// </summary>
        /// <param name="logicalLineId">Logical Line Id</param>
        /// <returns>WireNoText List</returns>
        public List<WireNoText> GetWireNoTextByLogicalLine(int logicalLineId)
        {
            // Rows with project_id 0 or below are left out.
            string sql = SQL_WIRENOTEXT + " Where logicalline_id=" + logicalLineId + " And project_id>0";
            DataTable table = Utility.s_db.GetTableBySQL2(sql);

            return this.GetWireNoTextsByDataTable(table);
        }

        public List<WireNoText> GetWireNoTextByLogicalLine(List<int> logicalLineIds)
        {
            // Same batching through GetTableByIntList, with the project_id > 0 condition kept on
            // every batch.
            const string SQL = SQL_WIRENOTEXT + " Where logicalline_id in ({0}) And project_id>0";
            DataTable table = this.GetTableByIntList(SQL, logicalLineIds);

            return GetWireNoTextsByDataTable(table);
        }

        public void SaveWireNoTextForBranch(WireNoText wnt, int branchId)
        {
            // Finds every line of the branch by SQL and rewrites the wire number rows of each
            // line, branch label included (isKeepBranchNo is false). A branch with no lines
            // changes nothing.
            string sql = "select id from logicalline where branch_id = " + branchId;
            List<int> lines = (from DataRow row in Utility.s_db.GetTableBySQL2(sql).AsEnumerable()
                              select int.Parse(row["id"].ToString())).ToList();

            foreach (int lineId in lines)
            {
                this.UpdateWireNoTextForLogicalLine(wnt, lineId, false);
            }
        }

        public void SaveWireNoTextForPotential(WireNoText wnt, int branchId, int potentialId)
        {
            // The branch's own lines are updated first with text and label. The potential's other
            // lines then get tag, installation, location and IsManual, but keep their branch
            // labels.
            this.SaveWireNoTextForBranch(wnt, branchId);

            // The IS NULL test is needed because != against a NULL branch_id yields unknown in
            // SQL, which would skip lines that have no branch. With branchId 5 and potential 40,
            // this picks lines of potential 40 on other branches or on none.
            string sql = string.Format("select id from logicalline where potential_id = {0} and (branch_id != {1} or branch_id is null)", potentialId, branchId);
            DataTable table = Utility.s_db.GetTableBySQL2(sql);

            // Nothing remains to update when the potential has no lines outside this branch.
            if (table.Rows.Count == 0)
            {
                return;
            }

            List<int> lines = (from DataRow row in table.AsEnumerable()
                              select int.Parse(row["id"].ToString())).ToList();

            foreach (int lineId in lines)
            {
                this.UpdateWireNoTextForLogicalLine(wnt, lineId, true);
            }
        }

        private void UpdateWireNoText(WireNoText wnt)
        {
            if (wnt == null)
            {
                return;
            }

            // Uses the wire number's own id as the key for the update.
            this.UpdateWireNoText(wnt, wnt.id);
        }

        private void UpdateWireNoText(WireNoText wnt, int id)
        {
            if (wnt == null)
            {
                return;
            }

            // EscapeSqlText doubles single quotes in the text before it is quoted. A null tag or
            // label is formatted by string.Format as empty, so the column is set to '' rather than
            // NULL.
            string sql = "update WireNoText set tag = '{0}', branchlabel = '{1}', installation_id = {2}, location_id = {3}, IsManual = {4} where id = {5}";
            Utility.s_db.ExecuteSQL(string.Format(sql, EscapeSqlText(wnt.tag), EscapeSqlText(wnt.branchlabel), wnt.installation_id, wnt.location_id, wnt.IsManual, id));
        }

        public void UpdateWireNoTextForLogicalLine(WireNoText wnt, int logicalLineId, bool isKeepBranchNo)
        {
            if (wnt == null)
            {
                return;
            }

            // Both forms match by logicalline_id, so every wire number row on the line receives
            // the same values. This form leaves branchlabel out of the SET list.
            if (isKeepBranchNo)
            {
                string sqlKeepBranchNo = "update WireNoText set tag = '{0}', installation_id = {1}, location_id = {2}, IsManual = {3} where logicalline_id = {4}";
                Utility.s_db.ExecuteSQL(string.Format(sqlKeepBranchNo, EscapeSqlText(wnt.tag), wnt.installation_id, wnt.location_id, wnt.IsManual, logicalLineId));
                return;
            }

            string sql = "update WireNoText set tag = '{0}', branchlabel = '{1}', installation_id = {2}, location_id = {3}, IsManual = {4} where logicalline_id = {5}";
            Utility.s_db.ExecuteSQL(string.Format(sql, EscapeSqlText(wnt.tag), EscapeSqlText(wnt.branchlabel), wnt.installation_id, wnt.location_id, wnt.IsManual, logicalLineId));
        }

        /// <summary>
        /// This returns the number of wires with a given wire tag in the current project
        /// </summary>
        /// <param name="tag">The wire tag</param>
        /// <returns>Number of wires</returns>
        public int CountWireTag(string tag)
        {
            // Project 0 is used when s_db is not a ProjectDb.
            int project_id = 0;
            if (Utility.s_db is ProjectDb)
            {
                project_id = (Utility.s_db as ProjectDb).ProjectId;
            }

            // The tag comparison is made by the database on the escaped text.
            string sql = string.Format("select count(id) from WireNoText where tag = '{0}' and project_id = {1}", EscapeSqlText(tag), project_id);

            int count = 0;
            // The scalar goes through ToString and TryParse, and a result that cannot be parsed
            // counts as 0.
            if (int.TryParse(Utility.s_db.GetObjectBySQL(sql).ToString(), out count))
            {
                return count;
            }

            return 0;
        }
        #endregion WireNoText

        #region WireProperty
        /// <summary>
        /// 根据DataRow获取 WireProperty对象
        /// </summary>
        /// <param name="row">DataRow对象</param>
        /// <returns>WireProperty对象，无匹配数据时返回null</returns>
        private WireProperty GetWirePropertyByDataRow(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            // Every text column is read with ToString, so a NULL becomes "". Only id and
            // project_id are ints.
            return new WireProperty
            {
                id = Convert.ToInt32(row["id"]),
                gauge = row["gauge"].ToString(),
                color = row["color"].ToString(),
                voltage = row["voltage"].ToString(),
                linecurrent = row["linecurrent"].ToString(),
                lineuse = row["lineuse"].ToString(),
                type = row["type"].ToString(),
                partnumber = row["partnumber"].ToString(),
                user1 = row["user1"].ToString(),
                user2 = row["user2"].ToString(),
                user3 = row["user3"].ToString(),
                user4 = row["user4"].ToString(),
                user5 = row["user5"].ToString(),
                user6 = row["user6"].ToString(),
                user7 = row["user7"].ToString(),
                user8 = row["user8"].ToString(),
                user9 = row["user9"].ToString(),
                user10 = row["user10"].ToString(),
                project_id = Convert.ToInt32(row["project_id"])
            };
        }

        /// <summary>
        /// 根据DataTable获取 WireProperty列表
        /// </summary>
        /// <param name="table">DataTable对象</param>
        /// <returns>WireProperty列表，无匹配数据时返回空列表</returns>
        private List<WireProperty> GetWirePropertiesByDataTable(DataTable table)
        {
            // One WireProperty per row, in table order.
            List<WireProperty> list = new List<WireProperty>();

            foreach (DataRow row in table.Rows)
            {
                list.Add(GetWirePropertyByDataRow(row));
            }

            return list;
        }

        /// <summary>
        /// This returns the wire properties from a potential. It is mainly used to populate the wire property dialog.
        /// </summary>
        /// <param name="potentialId">The potential ID</param>
        /// <returns>The wire propertyr</returns>
        public WireProperty GetWirePropertyByPotentialId(int potentialId)
        {
            // Joins through the potential's lines. When those lines carry different properties,
            // which one is mapped depends on the row GetRowBySQL returns.
            string sql = "SELECT wireproperty.id, wireproperty.gauge, wireproperty.color, " +
                "wireproperty.voltage, wireproperty.linecurrent, wireproperty.lineuse, wireproperty.type, wireproperty.partnumber, " +
                "wireproperty.user1, wireproperty.user2, wireproperty.user3, wireproperty.user4, wireproperty.user5, wireproperty.user6, " +
                "wireproperty.user7, wireproperty.user8, wireproperty.user9, wireproperty.user10, wireproperty.project_id FROM WireProperty " +
                "inner join logicalline on logicalline.wireproperty_id = wireproperty.id where logicalline.wireproperty_id is not null and logicalline.potential_id = " + potentialId;

            DataRow row = Utility.s_db.GetRowBySQL(sql);

            return this.GetWirePropertyByDataRow(row);
        }

        /// <summary>
        /// This returns the wire properties from a line. It is mainly used to populate the wire property dialog.
        /// </summary>
        /// <param name="lineId">The line ID</param>
        /// <returns>The wire propertyr</returns>
        public WireProperty GetWirePropertyByLineId(int lineId)
        {
            // The join on logicalline.id means a line without a wire property yields no row, and
            // so a null result.
            string sql = "SELECT wireproperty.id, wireproperty.gauge, wireproperty.color, " +
                "wireproperty.voltage, wireproperty.linecurrent, wireproperty.lineuse, wireproperty.type, wireproperty.partnumber, " +
                "wireproperty.user1, wireproperty.user2, wireproperty.user3, wireproperty.user4, wireproperty.user5, wireproperty.user6, " +
                "wireproperty.user7, wireproperty.user8, wireproperty.user9, wireproperty.user10, wireproperty.project_id FROM WireProperty " +
                "inner join logicalline on logicalline.wireproperty_id = wireproperty.id where logicalline.id = " + lineId;

            DataRow row = Utility.s_db.GetRowBySQL(sql);

            return this.GetWirePropertyByDataRow(row);
        }

        public List<WireProperty> GetWirePropertyByLineId(List<int> lineIds)
        {
            const string SQL = "SELECT wireproperty.id, wireproperty.gauge, wireproperty.color, " +
                "wireproperty.voltage, wireproperty.linecurrent, wireproperty.lineuse, wireproperty.type, wireproperty.partnumber, " +
                "wireproperty.user1, wireproperty.user2, wireproperty.user3, wireproperty.user4, wireproperty.user5, wireproperty.user6, " +
                "wireproperty.user7, wireproperty.user8, wireproperty.user9, wireproperty.user10, wireproperty.project_id FROM WireProperty " +
                "inner join logicalline on logicalline.wireproperty_id = wireproperty.id where logicalline.id in ({0})";
            // The line ids are sent in batches through GetTableByIntList, which fills the IN list.
            // Rows come back merged into one table.
            DataTable table = this.GetTableByIntList(SQL, lineIds);

            return GetWirePropertiesByDataTable(table);
        }

        /// <summary>
        /// 根据WireProperty Id获取WireProperty对象
        /// </summary>
        /// <param name="id">Id</param>
        /// <returns>WireProperty对象，无匹配数据时返回null</returns>
        public WireProperty GetWirePropertyById(int id)
        {
            // Direct SQL lookup by primary key. A null row from GetRowBySQL gives null.
            string sql = "SELECT wireproperty.id, wireproperty.gauge, wireproperty.color, " +
                "wireproperty.voltage, wireproperty.linecurrent, wireproperty.lineuse, wireproperty.type, wireproperty.partnumber, " +
                "wireproperty.user1, wireproperty.user2, wireproperty.user3, wireproperty.user4, wireproperty.user5, wireproperty.user6, " +
                "wireproperty.user7, wireproperty.user8, wireproperty.user9, wireproperty.user10, wireproperty.project_id " +
                "FROM WireProperty Where id=" + id;
            DataRow row = Utility.s_db.GetRowBySQL(sql);

            return this.GetWirePropertyByDataRow(row);
        }

        public List<WireProperty> GetWirePropertyById(List<int> ids)
        {
            const string SQL = "SELECT wireproperty.id, wireproperty.gauge, wireproperty.color, " +
                "wireproperty.voltage, wireproperty.linecurrent, wireproperty.lineuse, wireproperty.type, wireproperty.partnumber, " +
                "wireproperty.user1, wireproperty.user2, wireproperty.user3, wireproperty.user4, wireproperty.user5, wireproperty.user6, " +
                "wireproperty.user7, wireproperty.user8, wireproperty.user9, wireproperty.user10, wireproperty.project_id FROM WireProperty Where id in ({0})";
            // Same batching; duplicate ids within one batch match one row once.
            DataTable table = this.GetTableByIntList(SQL, ids);
            return GetWirePropertiesByDataTable(table);
        }

        /// <summary>
        /// This returns all the wire properties in a project. Mainly used when populating the revision a wires change list.
        /// </summary>
        /// <param name="projectId">The project ID</param>
        /// <returns>A list of wire properties</returns>
        public List<WireProperty> GetWirePropertyByProject(int projectId)
        {
            // A direct SQL read of the project's properties, without going through DbCache.
            string sql = "SELECT wireproperty.id, wireproperty.gauge, wireproperty.color, " +
                "wireproperty.voltage, wireproperty.linecurrent, wireproperty.lineuse, wireproperty.type, wireproperty.partnumber, " +
                "wireproperty.user1, wireproperty.user2, wireproperty.user3, wireproperty.user4, wireproperty.user5, wireproperty.user6, " +
                "wireproperty.user7, wireproperty.user8, wireproperty.user9, wireproperty.user10, wireproperty.project_id FROM WireProperty " +
                "Where project_id=" + projectId;
            DataTable table = Utility.s_db.GetTableBySQL2(sql);

            return this.GetWirePropertiesByDataTable(table);
        }

        /// <summary>
        /// 复制WireProperty
        /// </summary>
        /// <param name="wireProperty">对象</param>
        /// <returns></returns>
        public WireProperty CopyWireProperty(WireProperty wireProperty)
        {
            WireProperty temp = new WireProperty();

            // Copies every public instance property except id (compared case-insensitively), so
            // the copy keeps the default id. Reference values are shared rather than cloned, and
            // fields are not copied.
            foreach (PropertyInfo pi in typeof(WireProperty).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (pi.Name.Equals("id", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                pi.SetValue(temp, pi.GetValue(wireProperty, null), null);
            }

            return temp;
        }

        public void UpdateWireProperty(WireProperty wp)
        {
            if (wp == null)
            {
                return;
            }

            // Seventeen quoted text columns take placeholders {0} to {16}, each passed through
            // EscapeSqlText. The unquoted id is at {17}. project_id is not changed.
            string sql = "update WireProperty set gauge = '{0}', color = '{1}', voltage = '{2}', linecurrent = '{3}', " +
                "lineuse = '{4}', type = '{5}', partnumber = '{6}', user1 = '{7}', user2 = '{8}', user3 = '{9}', " +
                "user4 = '{10}', user5 = '{11}', user6 = '{12}', user7 = '{13}', user8 = '{14}', user9 = '{15}', user10 = '{16}' " +
                "where id = {17}";
            Utility.s_db.ExecuteSQL(
                string.Format(
                    sql,
                    EscapeSqlText(wp.gauge),
                    EscapeSqlText(wp.color),
                    EscapeSqlText(wp.voltage),
                    EscapeSqlText(wp.linecurrent),
                    EscapeSqlText(wp.lineuse),
                    EscapeSqlText(wp.type),
                    EscapeSqlText(wp.partnumber),
                    EscapeSqlText(wp.user1),
                    EscapeSqlText(wp.user2),
                    EscapeSqlText(wp.user3),
                    EscapeSqlText(wp.user4),
                    EscapeSqlText(wp.user5),
                    EscapeSqlText(wp.user6),
                    EscapeSqlText(wp.user7),
                    EscapeSqlText(wp.user8),
                    EscapeSqlText(wp.user9),
                    EscapeSqlText(wp.user10),
                    wp.id));
        }
        public void DeleteWireProperty(WireProperty wp)
        {
            if (wp == null)
            {
                return;
            }

            // References are cleared first, so no LogicalLine keeps pointing at the id once the
            // row is deleted.
            string sql = "update logicalline set wireproperty_id = NULL where wireproperty_id = {0}";
            Utility.s_db.ExecuteSQL(string.Format(sql, wp.id));

            sql = "delete from WireProperty where id = {0}";
            Utility.s_db.ExecuteSQL(string.Format(sql, wp.id));
        }
        #endregion WireProperty
        
        /// <summary>
        /// Casts s_db to ProjectDb on every read. If s_db is some other type, the cast gives null
        /// and the read throws NullReferenceException. The setter discards its value.
        /// </summary>
        private Int32 ProjectId
        {
            get
            {
                return (Utility.s_db as ProjectDb).ProjectId;
            }
            set { }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value">字符串</param>
        /// <returns>转义后的字符串</returns>
        private static string EscapeSqlText(string value)
        {
            // Doubles each single quote: "A'1" becomes "A''1". null stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 根据IntList获取表
        /// </summary>
        /// <param name="sql">语句</param>
        /// <param name="ids">ints</param>
        /// <returns>表</returns>
        public DataTable GetTableByIntList(string sql, List<int> ids)
        {
            // Runs sql once per batch of ids, with the comma-separated batch in place of {0}, and
            // merges the results into one table. With no ids, no query runs and the table has no
            // columns.
            int num = 0;
            DataTable dataTable = new DataTable();
            DataTable table = null;
            string tempSql = string.Empty;
            StringBuilder intIds = new StringBuilder();

            for (int i = 0; i < ids.Count; i++)
            {
                num++;

                // A batch is sent when num reaches 1000, so each batch holds at most 999 ids. For
                // example, 2500 ids run as 999, 999 and 502.
                if (num < 1000)
                {
                    if (intIds.Length > 0)
                    {
                        intIds.Append(",");
                    }

                    intIds.Append(ids[i]);
                }
                else
                {
                    // 当集合中id大于1000时进行如下操作
                    tempSql = string.Format(sql, intIds.ToString());
                    table = Utility.s_db.GetTableBySQL2(tempSql);
                    // Merge into the initially empty table adds the first batch's columns, and
                    // later batches append their rows.
                    dataTable.Merge(table);

                    intIds = new StringBuilder();
                    intIds.Append(ids[i]);
                    num = 1;
                }
            }

            // Sends the last, partial batch. With exactly 999 ids this is the only query; with
            // 1000 ids it holds the single id left after the first 999.
            if (intIds.ToString() != string.Empty)
            {
                tempSql = string.Format(sql, intIds.ToString());
                table = Utility.s_db.GetTableBySQL2(tempSql);
                dataTable.Merge(table);
            }

            return dataTable;
        }

        public void ExecuteByIntList(string sql, List<int> ids)
        {
            // Uses the same batching as GetTableByIntList, at most 999 ids per statement. Each
            // batch is a separate ExecuteSQL call, and nothing here groups them into one
            // transaction.
            int num = 0;
            string tempSql = string.Empty;
            StringBuilder intIds = new StringBuilder();

            for (int i = 0; i < ids.Count; i++)
            {
                num++;

                if (num < 1000)
                {
                    if (intIds.Length > 0)
                    {
                        intIds.Append(",");
                    }

                    intIds.Append(ids[i]);
                }
                else
                {
                    // 当集合中id大于1000时进行如下操作
                    tempSql = string.Format(sql, intIds.ToString());
                    // This batch is executed before the next one starts, so earlier batches have
                    // already run if a later statement fails.
                    Utility.s_db.ExecuteSQL(tempSql);

                    intIds = new StringBuilder();
                    intIds.Append(ids[i]);
                    num = 1;
                }
            }

            if (intIds.ToString() != string.Empty)
            {
                // Runs the remaining ids; an empty list sends no statement.
                tempSql = string.Format(sql, intIds.ToString());
                Utility.s_db.ExecuteSQL(tempSql);
            }
        }
    }
}
