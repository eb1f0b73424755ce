using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Text;

using BaseUtility;

namespace BRISATIX.ECAD.DAL
{
    public class DBModeLanguage
    {
        #region Fields
        private int m_nConnectionID = -1;
        private string m_strMDBFilePath;

        private DataTable m_DialogText;

        //for DPartDatabase
        private DataTable dtPhrases;

        public int licType = 3;
        protected DataTable m_modeTable;
        #endregion
        #region Constructor
        public DBModeLanguage()
        {
            string usingFlag = ApplicationConfiguration.SetupRootNode.Attributes["using"].Value;
            if (usingFlag.IndexOf("\'") > -1)
            {
                this.m_strMDBFilePath = ApplicationConfiguration.SetupRootNode.SelectSingleNode("//Config[@name=\"" + usingFlag + "\"]//LanguageDatabase").InnerText;
            }
            else
            {
                this.m_strMDBFilePath = ApplicationConfiguration.SetupRootNode.SelectSingleNode("//Config[@name='" + usingFlag + "']//LanguageDatabase").InnerText;
            }
            //for CAD dll and other place to call MDBProxy.Proxy.NewConnection_MDB()
            try
            {
                m_nConnectionID = MDBProxy.Proxy.NewConnection_MDB(m_strMDBFilePath);
            }
            catch
            {

            }
            if (m_nConnectionID != -1)
            {
                try
                {
                    UpdateLanguageDatabaseSchema();
                }
                finally
                {
                    MDBProxy.Proxy.HangUpConnection(m_nConnectionID);
                }
            }

        }
        #endregion

        public void Init(string dbpath)
        {
            if (string.Compare(this.m_strMDBFilePath, dbpath, true) != 0)
            {
                this.m_strMDBFilePath = dbpath;
                if (this.m_nConnectionID != -1)
                {
                    MDBProxy.Proxy.CloseConnection(ref this.m_nConnectionID);
                }
                this.m_nConnectionID = MDBProxy.Proxy.NewConnection_MDB(dbpath);
                if (this.m_nConnectionID != -1)
                {
                    try
                    {
                        this.UpdateLanguageDatabaseSchema();
                    }
                    finally
                    {
                        MDBProxy.Proxy.HangUpConnection(this.m_nConnectionID);
                    }
                }
            }
        }

        public void ResetConn()
        {
            if ((this.m_nConnectionID != -1) && (MDBProxy.Proxy.GetDataSource(this.m_nConnectionID) == this.m_strMDBFilePath))
            {
                return;
            }
            if (this.m_nConnectionID != -1)
            {
                MDBProxy.Proxy.CloseConnection(ref this.m_nConnectionID);
            }
            this.m_nConnectionID = MDBProxy.Proxy.NewConnection_MDB(this.m_strMDBFilePath);
            if (this.m_nConnectionID != -1)
            {
                try
                {
                    this.UpdateLanguageDatabaseSchema();
                }
                finally
                {
                    MDBProxy.Proxy.HangUpConnection(this.m_nConnectionID);
                }
            }
        }


        public bool IsConnectionValid()
        {
            if (this.m_nConnectionID == -1)
            {
                return false;
            }
            return true;
        }

        public void ResetModeLanguage(string mode, ref System.Collections.Hashtable hash)
        {
            try
            {
                hash = null;
                System.Data.DataTable dt = this.GetTableBySQL2(string.Format("select [DialogName],[Tag],[DisplayText] from DialogText inner join Dialog_Localization on DialogText.DialogID = Dialog_Localization.ID where DialogText.ModeID = (select top 1 id from mode where Mode_Inner_Name='{0}')", mode == null ? mode : mode.Replace("'", "''")));
                hash = new System.Collections.Hashtable();
                int mRow = dt.Rows.Count;
                for (int r = 0; r < mRow; ++r)
                {
                    System.Data.DataRow dr = dt.Rows[r];
                    string key = dr[0] + ";;" + dr[1];
                    if (!hash.ContainsKey(key))
                    {
                        hash.Add(key, dr[2]);
                    }
                }
            }
            catch
            {
            }
        }

        public string ParseModeToInnerName(string modeNameOrModeInnerName)
        {
            return this.GetModeByLanguage(modeNameOrModeInnerName, "Mode_Inner_Name");
        }

        public string ParseModeInnerNameToName(string modeNameOrModeInnerName)
        {
            return this.GetModeByLanguage(modeNameOrModeInnerName, "Mode_Name");
        }

        public string[] GetAllInnerDrawingMode()
        {
            try
            {
                string[] InnerModeName = null;
                DataTable dt = null;
                if (IsSubstationProduct())
                {
                    dt = this.GetTableBySQL2("select  Mode_Inner_Name  from Mode where Mode_Inner_Name<>'Hydraulic Mode' and Mode_Inner_Name<>'Pneumatic Mode' order by id");
                }
                else
                {
                    dt = this.GetTableBySQL2("select  Mode_Inner_Name  from Mode order by id");
                }
                int iMode = dt.Rows.Count;
                InnerModeName = new string[iMode];
                for (int i = 0; i < iMode; ++i)
                {
                    InnerModeName[i] = dt.Rows[i][0].ToString();
                }
                return InnerModeName;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, ErrorLevel.Error);
                return null;
            }
        }

        public string[] GetAllDrawingMode()
        {
            try
            {
                string[] ModeArrey = null;
                DataTable dt = null;
                if (IsSubstationProduct())
                {
                    dt = this.GetTableBySQL2("select  Mode_Name  from Mode where Mode_Inner_Name<>'Hydraulic Mode' and Mode_Inner_Name<>'Pneumatic Mode' order by id");
                }
                else
                {
                    dt = this.GetTableBySQL2("select  Mode_Name  from Mode order by id");
                }
                int iMode = dt.Rows.Count;
                ModeArrey = new string[iMode];
                for (int i = 0; i < iMode; ++i)
                {
                    ModeArrey[i] = dt.Rows[i][0].ToString();
                }
                return ModeArrey;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, ErrorLevel.Error);
                return null;
            }
        }

        public string[] GetAllPartFieldName()
        {
            try
            {
                string[] PartFieldName = null;
                DataRow[] drs;
                if (m_modeTable == null)
                {
                    drs = this.GetTableBySQL2("select  Part_Field_Name  from Mode where Mode_Inner_Name<>'Hydraulic Mode' and Mode_Inner_Name<>'Pneumatic Mode' order by id").Select();
                }
                else
                {
                    drs = m_modeTable.Select("Mode_Inner_Name<>'Hydraulic Mode' and Mode_Inner_Name<>'Pneumatic Mode'", "id");
                }

                int iPartField = drs.Length;
                PartFieldName = new string[iPartField];
                for (int i = 0; i < iPartField; ++i)
                {
                    PartFieldName[i] = drs[i]["Part_Field_Name"].ToString();
                }
                return PartFieldName;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, ErrorLevel.Error);
                return null;
            }
        }

        public DataTable GetExistColumnDataByCondition(string ColumnName, string TableName, string Column1Name, string Column1Data, string Column2Name, string Column2Data)
        {
            try
            {
                DataTable dt = null;
                if (Column2Name == string.Empty && Column2Data == string.Empty)
                {
                    dt = this.GetTableBySQL2("select [" + ColumnName + "] from [" + TableName + "] where " + Column1Name + " = '" + (Column1Data == null ? Column1Data : Column1Data.Replace("'", "''")) + "'");
                }
                else
                {
                    dt = this.GetTableBySQL2("select [" + ColumnName + "] from [" + TableName + "] where " + Column1Name + " = (" + Column1Data + ") and " + Column2Name + " = (" + Column2Data + ")");
                }
                return dt;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, ErrorLevel.Error);
                return null;
            }
        }

        public DataTable GetTableByTableName(string TableName)
        {
            try
            {
                return this.GetTableBySQL2("select * from [" + TableName + "]");
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, ErrorLevel.Error);
                return null;
            }
        }

        public DataTable DialogTextDataTable
        {
            get
            {
                if (m_DialogText == null)
                {
                    GetDialogText();
                }
                return m_DialogText;
            }
        }

        public DataTable GetDialogText()
        {
            try
            {
                this.m_DialogText = this.GetTableBySQL2("SELECT Dialog_Localization.DialogName as Dialog, DialogText.Tag, DialogText.DisplayText, Mode.Mode_Inner_Name\r\nFROM (Dialog_Localization INNER JOIN DialogText ON Dialog_Localization.ID = DialogText.DialogID) INNER JOIN Mode ON DialogText.ModeID = Mode.id");
                return this.m_DialogText;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, ErrorLevel.Error);
                return null;
            }
        }

        public void AddColumn(string TableName, string ColumnName, string ColType)
        {
            try
            {
                ExecuteSQL("alter table [" + TableName + "] add column [" + ColumnName + "] " + ColType);
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, ErrorLevel.Error);
            }
        }

        public void DeleteColumn(string TableName, string ColumnName)
        {
            try
            {
                ExecuteSQL("alter table [" + TableName + "] drop column [" + ColumnName + "]");
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, ErrorLevel.Error);
            }
        }

        public void ExecuteSQL1(string sql)
        {
            bool IsResume = MDBProxy.Proxy.ResumeConnection(this.m_nConnectionID);
            try
            {
                MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, sql);
            }
            finally
            {
                if (IsResume)
                {
                    MDBProxy.Proxy.HangUpConnection(this.m_nConnectionID);
                }
            }
        }

        public void ExecuteSQL(string sql)
        {
            bool IsResume = MDBProxy.Proxy.ResumeConnection(this.m_nConnectionID);
            try
            {
                MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, sql);
            }
            finally
            {
                if (IsResume)
                {
                    MDBProxy.Proxy.HangUpConnection(this.m_nConnectionID);
                }
            }
        }

        public DataTable GetTableBySQL2(string SQLStatement)
        {
            bool IsResume = MDBProxy.Proxy.ResumeConnection(this.m_nConnectionID);
            try
            {
                return MDBProxy.Proxy.GetTable(this.m_nConnectionID, SQLStatement);
            }
            finally
            {
                if (IsResume)
                {
                    MDBProxy.Proxy.HangUpConnection(this.m_nConnectionID);
                }
            }
        }

        public DataTable GetTableBySQL(string SQLStatement)
        {
            System.Data.DataTable dt = this.GetTableBySQL2(SQLStatement);
            if (dt.Rows.Count > 0)
            {
                return dt;
            }
            else
            {
                return null;
            }
        }

        public DataRow GetRowBySQL(string SQLStatement)
        {
            bool IsResume = MDBProxy.Proxy.ResumeConnection(this.m_nConnectionID);
            try
            {
                System.Data.DataTable dt = MDBProxy.Proxy.GetTable(this.m_nConnectionID, SQLStatement);
                if (dt.Rows.Count > 0)
                {
                    return dt.Rows[0];
                }
                else
                {
                    return null;
                }
            }
            finally
            {
                if (IsResume)
                {
                    MDBProxy.Proxy.HangUpConnection(this.m_nConnectionID);
                }
            }
        }

        public void AddData(string TableName, string ColumnName, string RowData)
        {
            bool IsResome = MDBProxy.Proxy.ResumeConnection(this.m_nConnectionID);
            try
            {
                string SQLStatement = "insert into " + TableName + "(" + ColumnName + ") values ('" + (RowData == null ? RowData : RowData.Replace("'", "''")) + "')";
                MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, SQLStatement);
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, ErrorLevel.Error);
            }
            finally
            {
                if (IsResome) MDBProxy.Proxy.HangUpConnection(this.m_nConnectionID);
            }
        }

        public string[] GetAllDisplayLanguage()
        {
            try
            {
                string[] LanguageArrey = null;
                DataTable dt = null;
                dt = this.GetTableBySQL2("SELECT * from phrases where 1=0");
                ArrayList innerArray = new ArrayList();
                for (int i = 0; i < dt.Columns.Count; ++i)
                {

                    if (dt.Columns[i].ColumnName.ToUpper() != "PHRASE" && dt.Columns[i].ColumnName.ToUpper() != "ANUM")
                    {
                        innerArray.Add(dt.Columns[i].ColumnName);
                    }
                }
                LanguageArrey = new string[innerArray.Count];
                for (int i = 0; i < innerArray.Count; ++i)
                {
                    LanguageArrey[i] = innerArray[i].ToString();
                }
                innerArray = null;
                return LanguageArrey;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, ErrorLevel.Error);
                return null;
            }
        }

        public DataTable GetLanguage()
        {
            DataTable Language = new DataTable("Languages");
            try
            {
                Language = this.GetTableBySQL2("select * from Phrases order by ANUM");
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, ErrorLevel.Error);
            }
            return Language;
        }

        public void SavePhrases(DataTable Phrases, int actionId)
        {
            try
            {
                switch (actionId)
                {
                    case (int)DBOperatingAction.Insert:
                        {
                            foreach (DataRow newRow in Phrases.Rows)
                            {
                                string column = string.Empty;
                                string value = string.Empty;
                                foreach (DataColumn newColumn in Phrases.Columns)
                                {
                                    column = column + newColumn.ColumnName.ToString() + ",";
                                    if (newRow[newColumn].ToString().IndexOf("\'") > -1)
                                    {
                                        value = value + "'" + newRow[newColumn].ToString().Replace("\'", "\'\'") + "',";
                                    }
                                    else
                                    {
                                        value = value + "'" + newRow[newColumn].ToString() + "',";
                                    }
                                }
                                column = column.Substring(0, column.Length - 1);
                                value = value.Substring(0, value.Length - 1);
                                this.ExecuteSQL("insert into Phrases(" + column + ") values(" + value + ")");
                            }
                        }
                        break;
                    case (int)DBOperatingAction.Update:
                        {
                            foreach (DataRow newRow in Phrases.Rows)
                            {
                                string sql = "update Phrases set ";
                                foreach (DataColumn newColumn in Phrases.Columns)
                                {
                                    sql = sql + "[" + newColumn.ColumnName.ToString() + "]='" + (newRow[newColumn].ToString().IndexOf("\'") > -1 ? newRow[newColumn].ToString().Replace("\'", "\'\'") : newRow[newColumn].ToString()) + "',";
                                }
                                sql = sql.Substring(0, sql.Length - 1) + " where Phrase='" + newRow["Phrase"].ToString().Replace("\'", "\'\'") + "'";
                                this.ExecuteSQL(sql);
                            }
                        }
                        break;
                    case (int)DBOperatingAction.Delete:
                        {
                            bool IsResome = MDBProxy.Proxy.ResumeConnection(this.m_nConnectionID);
                            try
                            {
                                foreach (DataRow newRow in Phrases.Rows)
                                {
                                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "DELETE * FROM Phrases WHERE Phrase='" + newRow["Phrase"].ToString().Replace("\'", "\'\'") + "'");
                                }
                            }
                            finally
                            {
                                if (IsResome) MDBProxy.Proxy.HangUpConnection(this.m_nConnectionID);
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, ErrorLevel.Error);
            }
        }

        //for DPartDatabase
        public DataTable GetPhrases()
        {
            if (dtPhrases == null)
            {
                dtPhrases = new DataTable();
                dtPhrases = GetTableByTableName("Phrases");
            }
            return dtPhrases;
        }

        //translation
        public string GetLanguageText(string languageNumber, string[] allLanguages)
        {
            try
            {
                string result = string.Empty;
                string allColumns = string.Empty;
                for (int i = 0; i < allLanguages.Length; ++i)
                {
                    if (allLanguages[i] != string.Empty)
                    {
                        allColumns = allColumns + allLanguages[i] + ",";
                    }
                }
                if (allColumns.Length > 0)
                {
                    allColumns = allColumns.Substring(0, allColumns.Length - 1);
                    allColumns = "select " + allColumns + " from Phrases where Phrase=";
                    string[] phrases = languageNumber.Split('~');
                    bool IsResome = MDBProxy.Proxy.ResumeConnection(this.m_nConnectionID);
                    try
                    {
                        for (int i = 0; i < phrases.Length; ++i)
                        {
                            if (phrases[i].ToString() != string.Empty)
                            {
                                string sql = allColumns + "'" + phrases[i].ToString().Replace("'", "''") + "'";
                                System.Data.DataTable PhraseTable = MDBProxy.Proxy.GetTable(this.m_nConnectionID, sql);
                                if (PhraseTable != null && PhraseTable.Rows.Count > 0)
                                {
                                    foreach (DataColumn dc in PhraseTable.Columns)
                                    {
                                        result = result + PhraseTable.Rows[0][dc] + "^";
                                    }
                                }
                                else
                                {
                                    if (i != 0)
                                    {
                                        result = result + "~" + phrases[i].ToString();
                                    }
                                    else
                                    {
                                        if (languageNumber.StartsWith("~"))
                                        {
                                            result = result + "~" + phrases[i].ToString();
                                        }
                                        else
                                        {
                                            result += phrases[i].ToString();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (IsResome) MDBProxy.Proxy.HangUpConnection(this.m_nConnectionID);
                    }
                    return result.TrimEnd("^".ToCharArray());
                }
                else
                {
                    return languageNumber;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, ErrorLevel.Warning);
                return System.String.Empty;
            }
        }

        public string GetModeByLanguage(string mode, string language)
        {
            if (m_modeTable == null)
            {
                m_modeTable = this.GetTableBySQL2("select * from mode");
            }

            foreach (System.Data.DataRow dr in m_modeTable.Rows)
            {
                for (int i = 0; i < m_modeTable.Columns.Count; ++i)
                {
                    if (string.Compare(dr[i].ToString(), mode, System.StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return dr[language].ToString();
                    }
                }
            }
            return mode;
        }

        public void ResetModeTable()
        {
            m_modeTable = null;
        }

        public void ConvertPhrases(string tdbfile, string target_file)
        {
            DataTable Language = new DataTable("Languages");
            DataTable dt = new DataTable("Text");
            try
            {
                int target_id = MDBProxy.Proxy.NewConnection_MDB(target_file);
                int source_id = MDBProxy.Proxy.NewConnection_MDB(tdbfile);
                try
                {
                    ArrayList PhaseColumns = new ArrayList();
                    string format = "insert into Phrases(Phrase,ANUM,";
                    string values = string.Empty;

                    dt = MDBProxy.Proxy.GetTable(source_id, "select * from [TEXT]");

                    foreach (DataColumn column in MDBProxy.Proxy.GetTable(target_id, "select * from Phrases where 1=0").Columns)
                    {
                        PhaseColumns.Add(column.ColumnName);
                    }
                    foreach (DataColumn column in dt.Columns)
                    {
                        if (column.ColumnName != "TEXTNO" && column.ColumnName != "ANUM")
                        {
                            format = format + column.ColumnName + ",";
                            if (!PhaseColumns.Contains(column.ColumnName))
                            {
                                MDBProxy.Proxy.ExecuteSQL(target_id, "ALTER TABLE Phrases ADD COLUMN " + column.ColumnName + " varchar(255) NULL");
                            }
                        }
                    }
                    format = format.Substring(0, format.Length - 1) + ") values(";

                    for (int i = 0; i < dt.Rows.Count; ++i)
                    {
                        values = values + "'" + dt.Rows[i]["TEXTNO"].ToString().Replace("\'", "\'\'") + "','" + Utility.GetOrderStr(dt.Rows[i]["TEXTNO"].ToString()).Replace("\'", "\'\'") + "',";
                        foreach (DataColumn column in dt.Columns)
                        {
                            if (column.ColumnName != "TEXTNO" && column.ColumnName != "ANUM")
                            {
                                if (dt.Rows[i][column.ColumnName].ToString().IndexOf("\'") > -1)
                                {
                                    values = values + "'" + dt.Rows[i][column.ColumnName].ToString().Replace("\'", "\'\'") + "',";
                                }
                                else
                                {
                                    values = values + "'" + dt.Rows[i][column.ColumnName].ToString() + "',";
                                }
                            }
                        }
                        values = values.Substring(0, values.Length - 1) + ")";
                        //first delete every row of the target, and then insert
                        MDBProxy.Proxy.ExecuteSQL(target_id, "Delete from Phrases where Phrase = '" + dt.Rows[i]["TEXTNO"].ToString().Replace("\'", "\'\'") + "'");
                        MDBProxy.Proxy.ExecuteSQL(target_id, format + values);
                        values = string.Empty;
                    }
                }
                finally
                {
                    MDBProxy.Proxy.CloseConnection(ref target_id);
                    MDBProxy.Proxy.CloseConnection(ref source_id);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, ErrorLevel.Error);
            }
        }
        private void UpdateLanguageDatabaseSchema()
        {
            System.Data.DataTable dt = MDBProxy.Proxy.GetTable(this.m_nConnectionID, "select * from Attributes where 0 = 1");
            bool hasAtt_Russian = false;
            bool hasAbbr_Russian = false;
            bool hasUnit_Russian = false;
            bool hasATT_Name = false;
            bool hasABBR = false;
            bool hasUnit = false;
            bool hasEnglish = false;
            bool hasExample = false;
            bool hasSharedValueOverTerminalStrip = false;
            foreach (System.Data.DataColumn c in dt.Columns)
            {
                if (c.ColumnName == "att_English")
                {
                    hasEnglish = true;
                }
                if (c.ColumnName == "att_Russian")
                {
                    hasAtt_Russian = true;
                }
                if (c.ColumnName == "abbr_Russian")
                {
                    hasAbbr_Russian = true;
                }
                if (c.ColumnName == "unit_Russian")
                {
                    hasUnit_Russian = true;
                }
                if (c.ColumnName == "att_Name")
                {
                    hasATT_Name = true;
                }
                if (c.ColumnName == "abbr")
                {
                    hasABBR = true;
                }
                if (c.ColumnName == "unit")
                {
                    hasUnit = true;
                }
                if (string.Compare(c.ColumnName, "example", true) == 0)
                {
                    hasExample = true;
                }
                if (c.ColumnName == "SharedValueOverTerminalStripID")
                {
                    hasSharedValueOverTerminalStrip = true;
                }
            }

            if (!hasExample)
            {
                try
                {
                    this.AddColumn("Attributes", "example", "text(255)");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
            }

            if (!hasATT_Name)
            {
                try
                {
                    this.AddColumn("Attributes", "att_Name", "text(255)");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "update Attributes set att_Name = att_English");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
            }
            if (!hasABBR)
            {
                try
                {
                    this.AddColumn("Attributes", "abbr", "text(255)");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "update Attributes set abbr = abbr_English");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
            }
            if (!hasUnit)
            {
                try
                {
                    this.AddColumn("Attributes", "unit", "text(255)");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "update Attributes set unit = unit_English");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
            }
            if (!hasSharedValueOverTerminalStrip)
            {
                try
                {
                    this.AddColumn("Attributes", "SharedValueOverTerminalStripID", "text(255)");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "update Attributes set SharedValueOverTerminalStripID = 0");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
            }

            try
            {
                if (hasEnglish)
                {
                    this.DeleteColumn("Attributes", "att_English");
                    this.DeleteColumn("Attributes", "att_Chinese");
                    this.DeleteColumn("Attributes", "att_German");
                    this.DeleteColumn("Attributes", "abbr_English");
                    this.DeleteColumn("Attributes", "abbr_Chinese");
                    this.DeleteColumn("Attributes", "abbr_German");
                    this.DeleteColumn("Attributes", "unit_English");
                    this.DeleteColumn("Attributes", "unit_Chinese");
                    this.DeleteColumn("Attributes", "unit_German");
                }
                if (hasAtt_Russian)
                {
                    this.DeleteColumn("Attributes", "att_Russian");
                }
                if (hasAbbr_Russian)
                {
                    this.DeleteColumn("Attributes", "abbr_Russian");
                }
                if (hasUnit_Russian)
                {
                    this.DeleteColumn("Attributes", "unit_Russian");
                }
            }
            catch (Exception exc)
            {
#if DEBUG
                ErrorLog.Show(exc.Message);
#endif
            }

            dt = MDBProxy.Proxy.GetTable(this.m_nConnectionID, "select * from Attributes where ID='TAG Associate'");
            if (dt.Rows.Count == 0)
            {
                try
                {
                    this.ExecuteSQL("insert into attributes(ID,att_Name,ask,unique_attr,default_attr,tag) values('TAG Associate','TAG Associate','user','-1','','TAG Associate')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
            }

            dt = MDBProxy.Proxy.GetTable(this.m_nConnectionID, "select * from Attributes where ID='CoreTag'");
            if (dt.Rows.Count == 0)
            {
                try
                {
                    this.ExecuteSQL("insert into attributes(ID,att_Name,ask,unique_attr,default_attr,tag) values('CoreTag','Core Tag','system','0','','CoreTag')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
            }

            dt = MDBProxy.Proxy.GetTable(this.m_nConnectionID, "select * from Mode");
            bool hasRussian = false;
            bool hasPartFieldName = false;
            bool hasInnerModeName = false;
            bool hasModeName = false;
            bool hasEnglish2 = false;
            foreach (System.Data.DataColumn c in dt.Columns)
            {
                if (c.ColumnName == "English")
                {
                    hasEnglish2 = true;
                }
                if (c.ColumnName == "Part_Field_Name")
                {
                    hasPartFieldName = true;
                }
                if (c.ColumnName == "Russian")
                {
                    hasRussian = true;
                }
                if (c.ColumnName == "Mode_Inner_Name")
                {
                    hasInnerModeName = true;
                }
                if (c.ColumnName == "Mode_Name")
                {
                    hasModeName = true;
                }
            }

            if (!hasPartFieldName)
            {
                try
                {
                    this.AddColumn("Mode", "Part_Field_Name", "text(255)");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }

                string[] layerDbModes = { "Schematic Mode", "Panel Layout Mode", "Wiring Diagram Mode", "Hydraulic Mode", "Pneumatic Mode", "Single Line Mode", "Graphical Plan Mode" };
                foreach (System.Data.DataRow modeName in dt.Rows)
                {
                    if (System.Array.IndexOf(layerDbModes, modeName["English"].ToString()) > 2)
                    {
                        try
                        {
                            MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, string.Format("update Mode set Part_Field_Name = '{0}' where id = {1}", modeName["English"].ToString().Replace(" ", "_").Replace("Mode", "Symbol"), System.Convert.ToInt32(modeName["id"].ToString())));
                        }
                        catch (Exception exc)
                        {
#if DEBUG
                            ErrorLog.Show(exc.Message);
#endif
                        }
                    }
                    else if (System.Array.IndexOf(layerDbModes, modeName["English"].ToString()) == 2)
                    {
                        try
                        {
                            MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, string.Format("update Mode set Part_Field_Name = 'Wire_Diagram_Symbol' where id = {0}", System.Convert.ToInt32(modeName["id"].ToString())));
                        }
                        catch (Exception exc)
                        {
#if DEBUG
                            ErrorLog.Show(exc.Message);
#endif
                        }
                    }
                    else if (System.Array.IndexOf(layerDbModes, modeName["English"].ToString()) == 1)
                    {
                        try
                        {
                            MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, string.Format("update Mode set Part_Field_Name = 'Layout_Symbol' where id = {0}", System.Convert.ToInt32(modeName["id"].ToString())));
                        }
                        catch (Exception exc)
                        {
#if DEBUG
                            ErrorLog.Show(exc.Message);
#endif
                        }
                    }
                    else
                    {
                        try
                        {
                            MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, string.Format("update Mode set Part_Field_Name = 'Schematic_Symbol' where id = {0}", System.Convert.ToInt32(modeName["id"].ToString())));
                        }
                        catch (Exception exc)
                        {
#if DEBUG
                            ErrorLog.Show(exc.Message);
#endif
                        }
                    }
                }
            }
            if (!hasInnerModeName)
            {
                try
                {
                    this.AddColumn("Mode", "Mode_Inner_Name", "text(255)");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "update Mode set Mode_Inner_Name = English");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
            }
            if (!hasModeName)
            {
                try
                {
                    this.AddColumn("Mode", "Mode_Name", "text(255)");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "update Mode set Mode_Name = English");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
            }
            try
            {
                if (hasEnglish2)
                {
                    this.DeleteColumn("Mode", "English");
                    this.DeleteColumn("Mode", "Chinese");
                    this.DeleteColumn("Mode", "German");
                }
                if (hasRussian)
                {
                    this.DeleteColumn("Mode", "Russian");
                }
            }
            catch (Exception exc)
            {
#if DEBUG
                ErrorLog.Show(exc.Message);
#endif
            }

            //for version 5.0 later
            dt = MDBProxy.Proxy.GetTable(this.m_nConnectionID, "select * from Phrases where 0 = 1");
            bool isHasPortuguese = false;
            foreach (object column in dt.Columns)
            {
                if ((column as DataColumn).ColumnName == ("Portuguese"))
                {
                    isHasPortuguese = true;
                }
            }
            if (!isHasPortuguese)
            {
                try
                {
                    this.AddColumn("Phrases", "Portuguese", "text(255)");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "update Phrases set Portuguese = English");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
            }

            if (1 != MDBProxy.Proxy.GetOleDbSchemaTable(this.m_nConnectionID, OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" }).Select("table_name='DialogText'").Length)
            {
                string strCreateDialogTextTableSQL = "CREATE TABLE DialogText (\r\n                                        ID int IDENTITY (1, 1) NOT NULL,\r\n                                                                                DialogID int NULL,\r\n                                                                                Tag text NULL,\r\n                                                                                ModeID int NULL,\r\n                                        DisplayText text NULL,\r\n                                        [Time] datetime NULL)";
                MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, strCreateDialogTextTableSQL);
            }

            if (1 != MDBProxy.Proxy.GetOleDbSchemaTable(this.m_nConnectionID, OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" }).Select("table_name='Dialog_Localization'").Length)
            {
                string strCreateDialogLocalizationSQL = "CREATE TABLE Dialog_Localization (\r\n                                        ID int IDENTITY (1, 1) NOT NULL,\r\n                                                                                DialogName Text  NULL,\r\n                                        Caption Text NULL)";

                MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, strCreateDialogLocalizationSQL);

                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Terminal.DTerminalMgr','Terminal/Pin-Plug Manager')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.DrawingMode.DModeCreateReName','Mode Manager - New/Rename Mode')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.PanelLayoutAccessories.ConduitProperties','Conduit Properties')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Wizard.DAddCatalog','promis-e Setup - Add Catalog')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.PartDatabase.DAddPartDB','promis-e Setup - Add Parts Database')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.PartDatabase.DAddRecordToPartDatabase','Part Database Editor - Add Record')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SymbolWizard.DAppendAttr','Symbol Create Wizard - Append Attribute')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.General.DAskPaste','Paste Options')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.DataEditor.DataEditor','Data Manager')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.General.DAttributeList','Attribute List')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.DBalloonNo','Balloon Number')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.General.DBuildConnectionString','promis-e Setup - Add/Edit Part Database - Build Connection')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.DIDTreeSetting','Insert Symbol By Device ID - Tree Settings')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Catalog.DImportCatalog','Catalog Manager - Import Catalog')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Terminal.DGraphicalPlans','Run Graphical Plan')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Options.DWirePropDisp','Options - Wire Options - Wire Properties Display')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.DInsertSymbol','Insert Symbol(s)')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.DIOTextDef','I/O Text Definition')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Terminal.DCableManager','Cable Manager')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.General.DCableText','Cable Text')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Catalog.DCatalogManager','Catalog Manager')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Catalog.DCatalogSearch','Catalog Manager - Search')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Options.DWireLabelFormat','Options - Wire Options - Wire Tag Format')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.DDeviceUsageChart','Connection Point')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Family.DCPS','Add/Edit Family - Connection Points')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Wizard.DCreateCatalog','promis-e Setup - Add Catalog - Create Catalog')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Base.DPage','New/Modify Page')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.PartDatabase.DSelectPart','Select Part Number')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.General.DSelectRecord','Navigate - Select Record')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.DExchangeFamily','Exchange Family')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Catalog.DExportCatalog','Catalog Manager - Export Catalog')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Terminal.DGraphicalPlanTemplateWizard','Graphical Plan Template Designer')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.DSymbolSetting','Symbol Settings')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.DSymbolText','Symbol Text')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Family.DSelectDeviceID','Family On The Fly - Select Device ID')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Family.DSelectFamilyForDevID','Family On The Fly - Apply/New')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.General.DSelectText','Language Text')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.LogicLines.DSelectWireLayer','Select Wire Layer')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.DDeviceFamily','Select Device Family')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.DDeviceIDAssign','Device Properties')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.DFieldParameter','Field Parameters')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.ForcedRoutingManager.DForcedRoutingManager','Forced Routing Manager')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Terminal.DGPCableCombo','Graphical Plan Template Designer - Place Cable Combo')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Base.DPageCopy','Copy/Move Page(s)')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.DDiagnolWireOrient','Diagonal Wire Orientation')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.General.DDWGNameBuilder','Options - Drawing Standards - Drawing Naming Convention')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.General.DDeviceIdFormat','Options - Display Format - Device ID Format')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.DDeviceSymbol','Search Symbols')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Revision.DEditPageRev','Project Manager - Revision Control - Edit Page Revisions')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Base.DSelectPageFormat','Select Page Format')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.General.DSelectPages','Select Page(s)')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.PanelLayoutAccessories.DinRailProperties','Din Rail Properties')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.DInsert3DBOX','3DBOX Settings')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Terminal.DInsertDeviceAndSpare','Terminal Manager - Insert Spare')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Base.DWorkSetManager','Project Manager')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.PartDatabase.DEditPartDatabase','Part Database Manager')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.EditPhrase.DEditPhrase','Phrase And Language Edit')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                //for version 5.0
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Family.DEditPotentialGroup','Add/Edit Family - Edit Potential Group')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Revision.DEditProjRev','Project Manager - Revision Control - Edit Project Revision')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.General.DEditRole','Options - Command Protection - Add/Edit Role')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SymbolWizard.DEnterText','Multiline Text')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.ErrorChecking.DErrorChecking','Error Checking')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Family.DFamily','Add/Edit Family')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Family.DFamilyDescription','Add/Edit Family - Description')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.DGroupSetting','Insert Symbol - Group Settings')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Options.DOptions','Options')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.LogicLines.DWireFind','Find and Replace')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Base.DProjectCopy','Copy Project')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Base.DPageDescription','Page Description')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Base.DProjectDescription','Project Description')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Base.DProjectRestore','Restore Project')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Base.DProjectSaveAs','Save Project As')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.LogicLines.DQuickSelect','Quick Select')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                //for version 5.0
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Options.DCross','Options - Display Format - Device Cross Referencing')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Revision.DDeleteProjRev','Project Manager - Delete Project Revision')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.LogicLines.DDeleteWire','Delete Wire Number(s)')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Base.DPartNoQty','Project Manager - Edit Part Number Quantity')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                //for version 5.0
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SymbolWizard.DPlaceArray','Symbol Create Wizard - Arraying Order')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Print.DPrintPages','Plot Page(s)')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Options.UCWireDiagram','Options - Wiring Diagram Settings')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Options.UCWireOption','Options - Wire Options')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Base.DSearch','Search')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.DSearchWireLink','Select Wire Link ID')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.General.DMendWires','Mend Wires')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.LogicLines.DWireMoreProp','Wire - More Properties')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                //for version 5.0
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Options.DLineCrossReference','Options - Display Format - Wire Link Cross Reference Format')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Family.DListAllFamilies','Family List')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Revision.DListExistRevision','Project Manager - Revision Control - Revision List')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Options.UCPLC','Options - PLC')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Options.UCRegionOptions','Options - Region Settings')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Options.UCRevision','Options - Revision Control')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.LogicLines.DLogicLineProp','Logic Line Properties')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Macro.DMacroDefinition','Create Macro')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.PageFormat.DPageFormatWzd','Page Format Designer')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Base.DPageRename','Rename Page')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.PartDatabase.DPartDatabaseFilter','Part Database Editor - Filter')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.PartDatabase.DPartDBShowDiff','Part Database Editor - Show Differences')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Base.DReGenPages','Regen Pages')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.DReplaceDevId','Replace Device ID')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.DReplacePageFormat','Replace Page Format')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.PartDatabase.DReplacePartNo','Replace Part Number')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.DReplaceText','Replace Text')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Revision.DRevisionPrompt','Prompt To Make Revisions')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Options.DWireLayerConfig','Options - Wire Options - Wire Layer Configuration')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.DWireLink','Wire Link ID')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.DWireLinkUsage','Wire Link Usage')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                //for version 5.0
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Base.DProjectBackup','Backup Project')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                //for version 5.0
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.DrawingMode.DModeManager','Mode Manager')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                //for version 5.0
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.DModifyCP','Modify Connection Point Text')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.PageFormat.DNewPageFormat','Import Legacy Page Formats Wizard - New Page Format')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Terminal.DStartNumber','Terminal Manager - Input Start Number')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                //for version 5.0
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Options.UCDisplayLanguage','Options - Display Language')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Options.UCDwgNaming','Options - Drawing Standards')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Base.DUpdateWiringDiagram','Update Wiring Diagram')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Options.UCDisplayFormat','Options - Display Format')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.PanelLayoutAccessories.NewEditWireway','Routing/Mounting Accessories - New/Edit Wireway')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.PluginManager.PluginManager','Plug-in Manager')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                //for version 5.0
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Terminal.DTerminalRename','Terminal/Pin-Plug Manager - Rename')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.General.DTextEditor','Edit Text Style')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Revision.DTextOnDrawing','Run Report - Text On Drawing')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Wizard.DTitleBlockWizard','Title Block Designer')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Terminal.DShowCablesFields','Cable Manager - Show Fields')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.PartDatabase.DShowPartNoAttributes','Part Database Editor - Attributes')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Family.DUpdateFamily','Update Family')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Base.DUpdateSymbol','Update Symbol')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                //for version 5.0
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Options.UCDefaultGrid','Options - Default Grid & Snap Settings')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                //for version 5.0
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Options.UCDefaultPageOptions','Options - Default Project Properties')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Options.UCUserPrompt','Options - Validation Prompts')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Options.UCCmdProtect','Options - Command Protection')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                //for version 5.0
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Options.UCAddressFile','Options - Address File')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Options.UCBalloon','Options - Balloon')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.General.DWireExpBuilder','Options - Wiring Diagram Settings - Expression Builder')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                //for version 5.0
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Options.UCShowToggle','Options - View Options')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Options.UCSymbolTexts','Options - Symbol Texts')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Options.UCTextStyle','Options - Text Settings')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Options.UCPreferences','Options - Preferences')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.PanelLayoutAccessories.NewEditConduit','Routing/Mounting Accessories - New/Edit Conduit')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.PanelLayoutAccessories.NewEditDinRail','Routing/Mounting Accessories - New/Edit DIN Rail')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.PanelLayoutAccessories.RoutingMountingAccessories','Routing/Mounting Accessories')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.LogicLines.DWireAutoLabel','Auto Wire Number')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.General.TempEDC','Engineering Design Consideration')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.SymbolByDeviceId','Insert Symbol By Device ID')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.SymbolByName','Insert Symbol By Name')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.SymbolByPartno','Insert Symbol By Part Number')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.PanelLayoutAccessories.WirewayProperties','Wireway Properties')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.PartDatabase.DEditPartDB','promis-e Setup - Edit Parts Database')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.General.DSelectWireNumber','Select Wire Number To Navigate')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Family.DAutoNumber','Auto Number')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Catalog.DCatalogModifySymbol','Modify Symbol in Catalog Manager')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                //for version 5.0
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.DrawingMode.DCreateMenuFile','Create Menu File')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Family.DReplaceFamily','Replace Family')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.LogicLines.DEditWires','Edit Wires')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.LogicLines.DSelectPrefixSuffix','Edit Prefix/Suffix')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.General.DComputerList','Computer List')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.General.DDefaultWireProperties','Default Wire Properties')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.General.DEditPartDBFilter','Eidt Part Database Filtering')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Base.DGraphSetting','Graphical Parts List Setting')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.ForcedRoutingManager.DInsertDevice','Insert Device In Forced Routing Manager')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.ForcedRoutingManager.DInsertGroup','Insert Group In Forced Routing Manager')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.ForcedRoutingManager.DSubGroupOrStarGroup','Select Group Type')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.MigrationWizard.DMigrationType','Migration Type')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.MigrationWizard.DMigrationWizard','Migration Wizard ACAD From Legacy')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.MigrationWizard.DMigrationWizard2','Migration Wizard From promise')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.MigrationWizard.DMigrationWizard4','Migration Wizard MicroStation From Legacy')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.MigrationWizard.DMigrationWizardMS2ACAD','Migration Wizard ACAD To MicroStation')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.MigrationWizard.DMigrationWizardACAD2MS','Migration Wizard MicroStation To ACAD')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.MigrationWizard.DExportToDWG','Export To DWG')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.PageFormat.DExtractPageFormat','Extract Page Format')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Base.DProjectArchiveToPW','Archive Project to ProjectWise')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Base.DRenameFields','Rename Fields')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Base.DSelectPlotFolder','Select Plot Folder')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Base.DUpdatePendingPages','Update Pages with Pending Changes')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Revision.DAddBaseRevision','Base Revision')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Revision.DAddOffPageRevision','Add Off Page Revision')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Revision.DAddPageRevision','Add Page Revision')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Revision.DAddProjectRevision','Add Project Revision')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.DBomAssign','Device BOM Assign')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Base.DBomAttribute','BOM Attribute')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.DExchangeEquipmentNoRLT','Exchange Results')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.DExchangeModelNumber','Exchange Equipment Numbers')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.DReplaceSymbol','Replace Symbol')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.DReplaceTextAsk','Replace Text')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.DReplaceTitleBlock','Replace Title Block')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SchematicElement.DWireLinkReseq','Re-sequence Wire Link')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }

                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SymbolWizard.DAttributeEditor','Attribute Editor')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SymbolWizard.DCPEditor','Connection Point Editor')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SymbolWizard.DEditAttr','Edit Attributes')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.SymbolWizard.DSymbolCreateWzd','Symbol Create Wizard')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Terminal.DDefineTarget','Define Target')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Terminal.DGPAttributeParameter','Attribute Parameter')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Terminal.DGPPartDatabaseParameter','Part Database Parameter')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Terminal.DJumperSelect','Select Jumper')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Terminal.DModifyCPText','Modify CP Text')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.MigrationWizard.DConfigAttributesForPartsDatabaseFields','Config Attributes For Parts Database Fields')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Wizard.DPageFormatImportWizard','Import Legacy Page Formats Wizard')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                //for version 5.0
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Wizard.DPretreatMSPageFormat','Pretreat Page Format')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.Wizard.DProjectWiseConfigure','ProjectWise Datasource Configuration')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('Bentley.Electrical.UI.MigrationWizard.DSelectLegacyDataFiles','Select Legacy Data Files')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('DataExchange.MainForm','Plant Exchange')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('BRISATIX.ECAD.BRISATIXPublisher.Form_Drawing_configure','Project Publisher - Drawing config')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('BRISATIX.ECAD.BRISATIXPublisher.Form_general_settings','Project Publisher - Edit Confiure')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('BRISATIX.ECAD.BRISATIXPublisher.Form_layerinfo','Project Publisher - Layer information')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('BRISATIX.ECAD.BRISATIXPublisher.Form_PDF_configure','Project Publisher - PDF config')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('BRISATIX.ECAD.BRISATIXPublisher.Form_publish','Project Publisher')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('BRISATIX.ECAD.BRISATIXPublisher.Form_Web_configure','Project Publisher - Web config')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('BRISATIX.ECAD.API.PlugIn.Panduit.ButtonTableEditorForm','Panduit - Button Table Editor')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('BRISATIX.ECAD.API.PlugIn.Panduit.GaugeEditorForm','Panduit - Gauge Table Editor')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('BRISATIX.ECAD.API.PlugIn.Panduit.IndexTableEditorForm','Panduit - Index Table Editor')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('PanduitLabels.CableTagsFilterControl','Panduit - Cable Tags Filter')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('PanduitLabels.DeviceLabelsFilterControl','Panduit - Device Labels Filter')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('PanduitLabels.ExeConfigurationForm','Panduit - Panduit Easy Mark Configuration')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('PanduitLabels.MainForm','Panduit - Panduit Labels')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('PanduitLabels.WaitingForm','Panduit - Wating From')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('PanduitLabels.WireLabelsFilterControl','Panduit - Wire Filter')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('PanduitWire.GenerateProgress','Panduit - Generating Progress')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('PanduitWire.InsertSymbolAuto','Panduit - Part Number Assignment')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('PanduitWire.NoteForm','Panduit - Wire Path Note Setting')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('PanduitWire.PanduitAutoSizeForm','Panduit - Panduit Auto Size And Space')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('PanduitWire.PanduitWireForm','Panduit - Panduit Wire')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('PanduitWire.PartNumberModifyForm','Panduit - Part Number Modification Form(Auto Size And Auto Space)')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('PanduitWire.PartNumberSelectForm','Panduit - Select Part Number(Outside Panduit Database)')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('PanduitWire.PartNumberSettingForm','Panduit - Part Number Setting')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('PanduitWire.WireCalculator','Panduit - Wire Calculator')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('PLCGeneratorPlugIn.GenerateProgress','PLC Generator - Generating Progress')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('PLCGenerator.MainForm','PLC Generator')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('RegEdt.GUILinkWayEditor','Shortest Distance Routing - Region Connection Editor')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('RegEdt.GUIValidityCheck','Shortest Distance Routing - Validity Check')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('RegEdt.PartNumbers','Shortest Distance Routing - Select a Part Number')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('RwUI.AutoBranchLabel','Shortest Distance Routing - Automatically Assign Branch Label')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('RwUI.PagesSelect','Shortest Distance Routing - Pages Selecting')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('RwUI.RoutingOptions','Shortest Distance Routing - Routing Options')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('RwUI.Setup','Shortest Distance Routing - Setup')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('RwUI.TemplateEditor','Shortest Distance Routing - Template Editor')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('RwUI.ValidationReport','Shortest Distance Routing - Validation Report')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "insert into Dialog_Localization(DialogName,Caption) values('RwUI.WiringRuleCfg','Shortest Distance Routing - Wiring Rule Configuration')");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(this.m_nConnectionID, "alter table Menu alter column MenuFile text(255) null");
                }
                catch (Exception exc)
                {
#if DEBUG
                    ErrorLog.Show(exc.Message);
#endif
                }
            }
            //for version 5.0
            string[] addModes = { "3D Layout Mode", "Documentation Mode" };
            for (int i = 0; i < addModes.Length; ++i)
            {
                dt = MDBProxy.Proxy.GetTable(this.m_nConnectionID, string.Format("select * from Mode where Mode_Inner_Name='{0}'", addModes[i]));
                if (dt.Rows.Count == 0)
                {
                    try
                    {
                        this.ExecuteSQL(string.Format("insert into Mode(Mode_Inner_Name,Mode_Name,Part_Field_Name) values('{0}','{1}','Layout_Symbol')", addModes[i],addModes[i]));
                    }
                    catch (Exception exc)
                    {
#if DEBUG
                        ErrorLog.Show(exc.Message);
#endif
                    }
                }
            }
        }

        public void CheckModeMappingFields(DBParts partdb)
        {
            Dictionary<string, string> modePartMapping = new Dictionary<string, string>(10);
            modePartMapping.Add("Schematic Mode", "Schematic_Symbol");
            modePartMapping.Add("Panel Layout Mode", "Layout_Symbol");
            modePartMapping.Add("Wiring Diagram Mode", "Wire_Diagram_Symbol");
            modePartMapping.Add("Hydraulic Mode", "Hydraulic_Symbol");
            modePartMapping.Add("Pneumatic Mode", "Pneumatic_Symbol");
            modePartMapping.Add("Single Line Mode", "Single_Line_Symbol");
            modePartMapping.Add("Graphical Plan Mode", "Graphical_Plan_Symbol");
            modePartMapping.Add("3D Layout Mode", "Symbol_3D_Layout");
            modePartMapping.Add("Documentation Mode", "Schematic_Symbol");
            modePartMapping.Add("Construction Mode", "Symbol_3D_Layout");

            bool IsResume = MDBProxy.Proxy.ResumeConnection(this.m_nConnectionID);
            try
            {
                DataTable tt = this.GetTableBySQL2("select id, Mode_Name, Part_Field_Name from Mode");

                if (tt != null && tt.Rows.Count > 0)
                {
                    string modename = string.Empty;
                    string modepart = string.Empty;
                    foreach (DataRow dr in tt.Rows)
                    {
                        modename = dr["Mode_Name"].ToString();
                        modepart = dr["Part_Field_Name"].ToString();

                        if (null == partdb.GetDbNameFromInternalName(modepart))
                        {
                            if (modePartMapping.ContainsKey(modename))
                            {
                                ExecuteSQL(string.Format("update mode set Part_Field_Name = '{0}' where Mode_Name = '{1}'", modePartMapping[modename], modename.Replace("'", "''")));
                                continue;
                            }

                            ExecuteSQL(string.Format("update mode set Part_Field_Name = 'Schematic_Symbol' where Mode_Name = '{0}'", modename.Replace("'", "''")));
                        }
                    }
                }
            }
            finally
            {
                if (IsResume) MDBProxy.Proxy.HangUpConnection(this.m_nConnectionID);
            }
        }

        public DataTable GetSymbolTextList(bool isForSymbolCreate)
        {
            return GetSymbolTextList(isForSymbolCreate, true);
        }
        public DataTable GetSymbolTextList(bool isForSymbolCreate, bool isNeedModeXRef)
        {
            StringBuilder strBuilder = new StringBuilder();
            if (isForSymbolCreate)
            {
                strBuilder.Append("select ID as [name],  ID as [origname], att_Name");
                strBuilder.Append(" as prompt, default_attr as [DefaultNumberText], 'string' as [defaultStatus], '' as [default], ask, unit");
                strBuilder.Append(" as [unit], IIF(ask='default', 'visible fixed', 'visible') as [display], tag, unique_attr as [unique]");
                strBuilder.Append(" from Attributes");
                strBuilder.Append(" where ask='user' or ask='default' or ID='PartNumber' or ID='CoreTag' order by ID");
            }
            else
            {
                strBuilder.Append("select ID as [name], att_Name as prompt, default_attr as [default], ask, unit as [unit], tag, unique_attr as [unique], example from Attributes ");
                strBuilder.Append("where ask='user' and ID not like 'DeviceID%' and ID not like 'CableText' and ID not like 'CrossReference'");
                strBuilder.Append(" and ID not like 'TerminalNumber' or ID = 'CoreTag'");
            }

            DataTable dtAttrModeXRef = this.GetTableBySQL2(strBuilder.ToString());

            if (isNeedModeXRef)
            {
                string[] modeNames = this.GetAllInnerDrawingMode();
                foreach (string modename in modeNames)
                {
                    //for schematic mode etc, need modify to Schematic_XRef
                    string modenamePattern = modename;
                    if (modenamePattern.IndexOf(" Mode") > 0)
                    {
                        modenamePattern = modenamePattern.Replace(" Mode", "_XRef").Replace(" ", "_");

                    }
                    else
                    {
                        modenamePattern = modenamePattern.Replace(" ", "_") + "_XRef";
                    }

                    DataRow modeXRefRow = dtAttrModeXRef.NewRow();
                    modeXRefRow["name"] = modeXRefRow["tag"] = modenamePattern;
                    modeXRefRow["prompt"] = "XRef to " + modenamePattern.Substring(0,modenamePattern.Length - 5);
                    modeXRefRow["ask"] = "system";
                    modeXRefRow["unique"] = "-1";

                    if (isForSymbolCreate)
                    {
                        modeXRefRow["origname"] = modenamePattern;
                        modeXRefRow["display"] = "visible";
                    }

                    dtAttrModeXRef.Rows.Add(modeXRefRow);
                }
            }
            return dtAttrModeXRef;
        }

        public DataTable GetSymbolTextList()
        {
            string sql = "select ID as [name], att_Name as prompt, default_attr as [default], ask, unit as [unit], tag, unique_attr as [unique] from Attributes where ID not like 'DeviceID%' and ID not like 'CableText' and ID not like 'CrossReference' and ID not like 'TerminalNumber'";
            return this.GetTableBySQL2(sql);
        }

        public static bool IsSubstationProduct()
        {
            string appproduct = BaseUtility.ApplicationConfiguration.ShortProductName;
            appproduct = appproduct.ToUpper();
            if ("SUBSTATION" == appproduct)
            {
                return true;
            }
            return false;
        }
    }
}
