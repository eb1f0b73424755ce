/*
 * Builds a Jet/Access report database for one project. ConvertReportData copies a template .mdb
 * into the project folder and links the project's SQL Server or Oracle tables into it through
 * ODBC, wrapping each linked table in a view filtered by project id. It then links the parts,
 * phrase and catalog tables from local .mdb files and fills five report tables. The file path
 * lives in the static m_Path, which ConvertReportData sets first; every link and fill method opens
 * its own Proxy connection on that path, so they must run after it. Each filler clears its table,
 * reads through the views and the template's saved queries, and inserts string values escaped by
 * EscapeSql. RefreshAllObj separately drives Access over COM to import named tables, queries,
 * reports and a module from one .mdb into another.
 */
using MDBProxy;
using System;
using System.IO;
using System.Xml;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Access;

namespace BRISATIX.ECAD.DAL
{
    /// <summary>
    /// Has no instance fields; all methods share the static m_Path, so the working file belongs to
    /// the process rather than to one instance.
    /// </summary>
    public class ConvertReport
    {
        /// <summary>
        /// 刷新access报表模板里面的数据对象。
        /// </summary>
        /// <param name="sourceDB">源数据库</param>
        /// <param name="TargetDB">目标数据库</param>
        private void RefreshAllObj(string sourceDB, string TargetDB)
        {
            Access.Application m_refApp = null;
            if (m_refApp != null)
            {
                m_refApp.Quit(AcQuitOption.acQuitPrompt);
                m_refApp = null;
            }
            // Try to open a past session of Access  
            Type appType = Type.GetTypeFromProgID("Access.Application");
            if (appType != null)
            {
                object accessobj = null;
                // Activator.CreateInstance on the COM type creates a new Access Application
                // object; nothing here attaches to an Access session that is already running.
                accessobj = Activator.CreateInstance(appType);
                // An instance of Access has been started  
                appType.InvokeMember("Visible", System.Reflection.BindingFlags.SetProperty, null, accessobj, new object[] { true });
                // Prefers OpenCurrentDatabaseOld when the reflected type exposes it and otherwise
                // calls OpenCurrentDatabase. Both receive TargetDB and false for the exclusive
                // flag, so the file is opened in shared mode.
                if (appType.GetMethod("OpenCurrentDatabaseOld") != null)
                {
                    appType.InvokeMember("OpenCurrentDatabaseOld", System.Reflection.BindingFlags.InvokeMethod, null, accessobj, new object[] { TargetDB, false });
                }
                else
                {
                    appType.InvokeMember("OpenCurrentDatabase", System.Reflection.BindingFlags.InvokeMethod, null, accessobj, new object[] { TargetDB, false });
                }

                // From here on, calls go through the early-bound interop interface instead of
                // InvokeMember.
                m_refApp = (Access.Application)accessobj;
            }

            // Hides the window before the many imports below run.
            m_refApp.Visible = false;
            // In import mode with the "Microsoft Access" type, each call copies one object named
            // in sourceDB into the currently open TargetDB. The source name and the destination
            // name are identical.
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acTable, "Rep_cablelist", "Rep_cablelist");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acTable, "Rep_FieldWire", "Rep_FieldWire");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acTable, "Rep_PLCList", "Rep_PLCList");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acTable, "Rep_Terminals", "Rep_Terminals");
            // FileInfo is copied together with the four Rep_ tables that the fillers in this class
            // clear and refill.
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acTable, "FileInfo", "FileInfo");
            #region 连接表
            // These imports are query objects (acQuery), not tables. They include temp_plc and
            // temp_FromToByCPID, which PLC_List, Cable_List, FieldWire_List and Terminals_List
            // query by those names.
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListDbAddress", "EcsListDbAddress");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListDbArticle", "EcsListDbArticle");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListDbArticleBrief", "EcsListDbArticleBrief");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListDbDevice", "EcsListDbDevice");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListDbLanguageText", "EcsListDbLanguageText");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListDbMacro", "EcsListDbMacro");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListDbPageFormat", "EcsListDbPageFormat");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListDbProject", "EcsListDbProject");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListDbSymbol", "EcsListDbSymbol");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListDisplayErrorLog", "EcsListDisplayErrorLog");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListPrjAVCable", "EcsListPrjAVCable");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListPrjBalloonBOM", "EcsListPrjBalloonBOM");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListPrjCable", "EcsListPrjCable");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListPrjDidLabel", "EcsListPrjDidLabel");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListPrjDim", "EcsListPrjDim");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListPrjError", "EcsListPrjError");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListPrjFieldWire", "EcsListPrjFieldWire");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListPrjInstallation", "EcsListPrjInstallation");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListPrjJob", "EcsListPrjJob");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListPrjMaster", "EcsListPrjMaster");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListPrjPage", "EcsListPrjPage");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListPrjParts", "EcsListPrjParts");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListPrjPlc", "EcsListPrjPlc");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListPrjPo", "EcsListPrjPo");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListPrjPODid", "EcsListPrjPODid");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListPrjPotXref", "EcsListPrjPotXref");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListPrjPotXrefUnref", "EcsListPrjPotXrefUnref");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListPrjTerminal", "EcsListPrjTerminal");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListPrjTerminalStrip", "EcsListPrjTerminalStrip");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "EcsListPrjWire", "EcsListPrjWire");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "SEL_SUB_TDB", "SEL_SUB_TDB");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "SEL_TDB", "SEL_TDB");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "TDB", "TDB");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "TDB_NOTTRANS", "TDB_NOTTRANS");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "TDB_TRANSLATED", "TDB_TRANSLATED");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "temp_cable_device", "temp_cable_device");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "temp_FromToByCPID", "temp_FromToByCPID");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "temp_job", "temp_job");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "temp_partnumber", "temp_partnumber");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "temp_plc", "temp_plc");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "temp_plc_address", "temp_plc_address");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "temp_plc_attr", "temp_plc_attr");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "temp_plc_CP", "temp_plc_CP");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "temp_plc_fuctiontext", "temp_plc_fuctiontext");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "temp_plc_symbol", "temp_plc_symbol");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "temp_symbol_functiontext", "temp_symbol_functiontext");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "temp_TerminalStrip", "temp_TerminalStrip");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "temp_wire_branch", "temp_wire_branch");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "temp_wire_prop", "temp_wire_prop");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "temp_wire_wireno", "temp_wire_wireno");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acQuery, "SEL_Project_Desc", "SEL_Project_Desc");
            #endregion

            #region 导入报表

            // Reports are imported in pairs per list, one with the _A4 suffix and one with the
            // _LETTER suffix.
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListDbAddress_A4", "EcsListDbAddress_A4");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListDbAddress_LETTER", "EcsListDbAddress_LETTER");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListDbArticle_A4", "EcsListDbArticle_A4");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListDbArticle_LETTER", "EcsListDbArticle_LETTER");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListDbDevice_A4", "EcsListDbDevice_A4");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListDbDevice_LETTER", "EcsListDbDevice_LETTER");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListDbLanguageText_A4", "EcsListDbLanguageText_A4");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListDbLanguageText_LETTER", "EcsListDbLanguageText_LETTER");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListDbMacro_A4", "EcsListDbMacro_A4");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListDbMacro_LETTER", "EcsListDbMacro_LETTER");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListDbPageFormat_A4", "EcsListDbPageFormat_A4");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListDbPageFormat_LETTER", "EcsListDbPageFormat_LETTER");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListDbProject_A4", "EcsListDbProject_A4");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListDbProject_LETTER", "EcsListDbProject_LETTER");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListDbSymbol_A4", "EcsListDbSymbol_A4");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListDbSymbol_LETTER", "EcsListDbSymbol_LETTER");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjAVCable_A4", "EcsListPrjAVCable_A4");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjAVCable_LETTER", "EcsListPrjAVCable_LETTER");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjBalloonBOM_A4", "EcsListPrjBalloonBOM_A4");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjBalloonBOM_LETTER", "EcsListPrjBalloonBOM_LETTER");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjCable_A4", "EcsListPrjCable_A4");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjCable_LETTER", "EcsListPrjCable_LETTER");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjDidLabel_A4", "EcsListPrjDidLabel_A4");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjDidLabel_LETTER", "EcsListPrjDidLabel_LETTER");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjDim_A4", "EcsListPrjDim_A4");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjDim_LETTER", "EcsListPrjDim_LETTER");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjError_A4", "EcsListPrjError_A4");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjError_LETTER", "EcsListPrjError_LETTER");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjFieldWire_A4", "EcsListPrjFieldWire_A4");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjFieldWire_LETTER", "EcsListPrjFieldWire_LETTER");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjInstallation_A4", "EcsListPrjInstallation_A4");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjInstallation_LETTER", "EcsListPrjInstallation_LETTER");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjJob_A4", "EcsListPrjJob_A4");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjJob_LETTER", "EcsListPrjJob_LETTER");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjMaster_A4", "EcsListPrjMaster_A4");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjMaster_LETTER", "EcsListPrjMaster_LETTER");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjPage_A4", "EcsListPrjPage_A4");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjPage_LETTER", "EcsListPrjPage_LETTER");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjParts_A4", "EcsListPrjParts_A4");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjParts_LETTER", "EcsListPrjParts_LETTER");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjPlc_A4", "EcsListPrjPlc_A4");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjPlc_LETTER", "EcsListPrjPlc_LETTER");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjPO_A4", "EcsListPrjPO_A4");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjPO_LETTER", "EcsListPrjPO_LETTER");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjPotXref_A4", "EcsListPrjPotXref_A4");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjPotXref_LETTER", "EcsListPrjPotXref_LETTER");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjPotXref_A4", "EcsListPrjPotXref_A4");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjPotXref_LETTER", "EcsListPrjPotXref_LETTER");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjTerminal_A4", "EcsListPrjTerminal_A4");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjTerminal_LETTER", "EcsListPrjTerminal_LETTER");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjTerminalStrip_A4", "EcsListPrjTerminalStrip_A4");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjTerminalStrip_LETTER", "EcsListPrjTerminalStrip_LETTER");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjWire_A4", "EcsListPrjWire_A4");
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acReport, "EcsListPrjWire_LETTER", "EcsListPrjWire_LETTER");
            // The last import is a VBA module named EcsList (acModule) rather than a report.
            m_refApp.DoCmd.TransferDatabase(AcDataTransferType.acImport, "Microsoft Access", sourceDB, AcObjectType.acModule, "EcsList", "EcsList");
            #endregion

            // CloseCurrentDatabase followed by Quit with acQuitSaveAll saves all open objects
            // without prompting and ends the Access instance created above.
            m_refApp.CloseCurrentDatabase();
            m_refApp.Quit(AcQuitOption.acQuitSaveAll);
        }
        /// <summary>
        /// Full path of Reports.mdb in the project folder. ConvertReportData sets it before any
        /// other step, and every link and fill method opens its connection on it. It is null until
        /// the first call.
        /// </summary>
        private static string m_Path;
        /// <summary>
        /// Does nothing; m_Path stays unset until ConvertReportData runs.
        /// </summary>
        public ConvertReport()
        {

        }
        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        /// <param name="value">原始文本</param>
        private static string EscapeSql(string value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            return value.Replace("'", "''");
        }
        /// <summary>
        /// 与项目中的数据连接
        /// </summary>
        /// <param name="projectid">项目ID</param>
        /// <param name="UserName">用户名（账户）</param>
        /// <param name="password">用户密码</param>
        /// <param name="servername">服务器名称</param>
        /// <param name="dbname">数据库名称</param>
        /// <param name="dbtype">数据库类型</param>
        private void CreateProjectLinkTab(int projectid, string UserName, string password, string servername, string dbname, string dbtype, bool auth)
        {
            // Remains empty when dbtype is neither "2" nor "3", and the links below are then
            // created with an empty provider string.
            string connectionstring = string.Empty;
            if (dbtype == "2" && !auth)
            {
                // Doubled braces make String.Format emit a literal {SQL Server}. The leading
                // "ODBC;" marks the string as an ODBC connection for the Jet link.
                connectionstring = string.Format("ODBC;Driver={{SQL Server}};Server={0};Database={1};Uid={2};Pwd={3};", servername, dbname, UserName, password);
            }
            if (dbtype == "2" && auth)
            {
                // With auth set, Trusted_Connection=yes replaces Uid and Pwd, so UserName and
                // password are not used.
                connectionstring = string.Format("ODBC;Driver={{SQL Server}};Server={0};Database={1};Trusted_Connection=yes;", servername, dbname);
            }
            if (dbtype == "3")
            {
                // The Oracle string has no Database key, and auth is not consulted; it always
                // carries Uid and Pwd.
                connectionstring = string.Format("ODBC;Driver={{Microsoft ODBC For Oracle}};Server={0};Uid={1};Pwd={2};", servername, UserName, password);
            }
            // The two lists are paired by index: localTablenames[i] is the name created in
            // Reports.mdb for remoteTablenames[i] on the server. For example, Branch1 links to
            // Branch. Most local names append 1, but BlkInfo and DevInfo append 0. Keep both lists
            // in the same order when editing.
            List<string> remoteTablenames = new List<string>();
            List<string> localTablenames = new List<string>();
            localTablenames.Add("Branch1"); localTablenames.Add("BMDocument1"); localTablenames.Add("BMData1"); localTablenames.Add("SAP_BM_Submit1");
            localTablenames.Add("BlkInfo0"); localTablenames.Add("CrossRefSymbol1"); localTablenames.Add("Description1");
            localTablenames.Add("Device1"); localTablenames.Add("Device_Partnumber1"); localTablenames.Add("DevInfo0");
            localTablenames.Add("DrawingSet1"); localTablenames.Add("Field1"); localTablenames.Add("Installation1");
            localTablenames.Add("Location1"); localTablenames.Add("LogicalLine1"); localTablenames.Add("Page1");
            localTablenames.Add("PageFormat1"); localTablenames.Add("PageLink1"); localTablenames.Add("Parent_Child1");
            localTablenames.Add("ParentDevice1"); localTablenames.Add("PartNumber1"); localTablenames.Add("Project1");
            localTablenames.Add("Symbol1"); localTablenames.Add("SymbolAttribute1"); localTablenames.Add("SymbolCP1");
            localTablenames.Add("SymbolPartNo1"); localTablenames.Add("TerminalJumper1"); localTablenames.Add("WireNoText1");

            remoteTablenames.Add("Branch"); remoteTablenames.Add("BMDocument"); remoteTablenames.Add("BMData"); remoteTablenames.Add("SAP_BM_Submit");
            remoteTablenames.Add("BlkInfo"); remoteTablenames.Add("CrossRefSymbol"); remoteTablenames.Add("Description"); remoteTablenames.Add("Device");
            remoteTablenames.Add("Device_Partnumber"); remoteTablenames.Add("DevInfo"); remoteTablenames.Add("DrawingSet"); remoteTablenames.Add("Field");
            remoteTablenames.Add("Installation"); remoteTablenames.Add("Location"); remoteTablenames.Add("LogicalLine"); remoteTablenames.Add("Page");
            remoteTablenames.Add("PageFormat"); remoteTablenames.Add("PageLink"); remoteTablenames.Add("Parent_Child"); remoteTablenames.Add("ParentDevice");
            remoteTablenames.Add("PartNumber"); remoteTablenames.Add("Project"); remoteTablenames.Add("Symbol"); remoteTablenames.Add("SymbolAttribute");
            remoteTablenames.Add("SymbolCP"); remoteTablenames.Add("SymbolPartNo"); remoteTablenames.Add("TerminalJumper"); remoteTablenames.Add("WireNoText");
            // Builds one property set per remote table, in the same order as the names, for
            // Proxy.CreateLinkedExternalTable. These are Jet OLEDB table properties: "Create Link"
            // makes a linked table, and "Remote Table Name" names the server table. "Cache Link
            // Name/Password" stores the credentials with the link so the linked table opens
            // without a login prompt.
            List<Dictionary<string, object>> entryList = new List<Dictionary<string, object>>();
            for (int i = 0; i < remoteTablenames.Count; i++)
            {
                Dictionary<string, object> link = new Dictionary<string, object>();
                link.Add("Jet OLEDB:Create Link", true);
                link.Add("Jet OLEDB:Link Provider String", connectionstring);
                link.Add("Jet OLEDB:Cache Link Name/Password", true);
                link.Add("Jet OLEDB:Remote Table Name", remoteTablenames[i]);
                entryList.Add(link);
            }
            // Creates the links inside m_Path, so the template copy must already exist at that
            // path.
            Proxy.CreateLinkedExternalTable(m_Path, localTablenames, entryList);
            // Each view takes the plain server name and keeps only this project's rows, so report
            // SQL written against Device or Branch sees one project. projectid is an int, so the
            // concatenation adds digits only. For example, projectid 42 gives "Create View Device
            // AS select * from Device1 where project_id=42".
            int conn = Proxy.NewConnection_MDB(m_Path);
            Proxy.ExecuteSQL(conn, "Create View Branch AS select * from branch1 where project_id=" + projectid);
            Proxy.ExecuteSQL(conn, "Create View BlkInfo AS select * from BlkInfo0 where project_id=" + projectid);
            Proxy.ExecuteSQL(conn, "Create View CrossRefSymbol AS select * from CrossRefSymbol1 where project_id=" + projectid);
            Proxy.ExecuteSQL(conn, "Create View Description AS select * from Description1 where project_id=" + projectid);
            Proxy.ExecuteSQL(conn, "Create View Device AS select * from Device1 where project_id=" + projectid);
            Proxy.ExecuteSQL(conn, "Create View Device_Partnumber AS select * from Device_Partnumber1 where project_id=" + projectid);
            Proxy.ExecuteSQL(conn, "Create View DevInfo AS select * from DevInfo0 where project_id=" + projectid);
            Proxy.ExecuteSQL(conn, "Create View DrawingSet AS select * from DrawingSet1 where project_id=" + projectid);
            Proxy.ExecuteSQL(conn, "Create View Field AS select * from Field1 where project_id=" + projectid);
            Proxy.ExecuteSQL(conn, "Create View Installation AS select * from Installation1 where project_id=" + projectid);
            Proxy.ExecuteSQL(conn, "Create View Location AS select * from Location1 where project_id=" + projectid);
            Proxy.ExecuteSQL(conn, "Create View LogicalLine AS select * from LogicalLine1 where project_id=" + projectid);
            Proxy.ExecuteSQL(conn, "Create View Page AS select * from Page1 where project_id=" + projectid);
            Proxy.ExecuteSQL(conn, "Create View PageFormat AS select * from PageFormat1 where project_id=" + projectid);
            Proxy.ExecuteSQL(conn, "Create View PageLink AS select * from PageLink1 where project_id=" + projectid);
            Proxy.ExecuteSQL(conn, "Create View ParentDevice AS select * from ParentDevice1 where project_id=" + projectid);
            Proxy.ExecuteSQL(conn, "Create View PartNumber AS select * from PartNumber1 where project_id=" + projectid);
            Proxy.ExecuteSQL(conn, "Create View Potential AS select * from Potential1 where project_id=" + projectid);
            // The project view is named Project0 and filters Project1 on its id column rather than
            // on project_id.
            Proxy.ExecuteSQL(conn, "Create View Project0 AS select * from Project1 where id=" + projectid);
            Proxy.ExecuteSQL(conn, "Create View Symbol AS select * from Symbol1 where project_id=" + projectid);
            Proxy.ExecuteSQL(conn, "Create View SymbolAttribute AS select * from SymbolAttribute1 where project_id=" + projectid);
            Proxy.ExecuteSQL(conn, "Create View SymbolCP AS select * from SymbolCP1 where project_id=" + projectid);
            Proxy.ExecuteSQL(conn, "Create View SymbolPartNo AS select * from SymbolPartNo1 where project_id=" + projectid);
            Proxy.ExecuteSQL(conn, "Create View TerminalJumper AS select * from TerminalJumper1 where project_id=" + projectid);
            Proxy.ExecuteSQL(conn, "Create View WireNoText AS select * from WireNoText1 where project_id=" + projectid);

            // All views for this project are in place once this connection closes. The next link
            // step and the fillers each open a new connection.
            Proxy.CloseConnection(ref conn);

        }

        /// <summary>
        /// 与部件库及多语言库中的数据连接
        /// </summary>
        /// <param name="filename1">部件库文件</param>
        /// <param name="filename2">多语言库文件</param>
        private void CreatePartDatabaseLinkTab(string filename1, string filename2)
        {
            try
            {
                List<string> localTablenames = new List<string>();
                localTablenames.Add("parts_database");
                localTablenames.Add("Phrases");

                List<Dictionary<string, object>> entryList = new List<Dictionary<string, object>>();
                Dictionary<string, object> link = new Dictionary<string, object>();
                link.Add("Jet OLEDB:Create Link", true);
                link.Add("Jet OLEDB:Link Datasource", filename1);
                link.Add("Jet OLEDB:Link Provider String", string.Empty);
                link.Add("Jet OLEDB:Remote Table Name", "parts_database");
                entryList.Add(link);

                Dictionary<string, object> link1 = new Dictionary<string, object>();
                link1.Add("Jet OLEDB:Create Link", true);
                link1.Add("Jet OLEDB:Link Datasource", filename2);
                link1.Add("Jet OLEDB:Link Provider String", string.Empty);
                link1.Add("Jet OLEDB:Remote Table Name", "Phrases");
                entryList.Add(link1);

                // Both links are created in a single call, with names and property sets paired by
                // index as in CreateProjectLinkTab.
                Proxy.CreateLinkedExternalTable(m_Path, localTablenames, entryList);
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 4);
            }
        }
        /// <summary>
        /// 导出Access报表
        /// </summary>
        /// <param name="projectpath"></param>
        public void ConvertReportData(int projectid, string UserName, string password, string servername, string dbname, string dbtype, bool auth, string projectpath, bool ISJIC)
        {
            try
            {
                 
                // Delete runs before the copy so that no links, views or rows from an earlier run
                // remain. If the old file is locked, Delete throws and nothing is rebuilt.
                m_Path = projectpath + @"\" + "Reports.mdb";
                if(File.Exists(m_Path))
                {
                    File.Delete(m_Path);

                }

                // Copies from the Config folder under DBDevice.AllUserPath to the same path as
                // m_Path. The template has to provide PAGE_FORMAT, the Rep_ tables and the temp_
                // queries that the fillers read and write.
                File.Copy(DBDevice.AllUserPath + @"\" + @"Config\" + "ReportTemplate.mdb", projectpath + @"\" + @"Reports.mdb", true);

                CreateProjectLinkTab(projectid, UserName, password, servername, dbname, dbtype, auth);
                string partFileName = string.Empty;
                string CatalogDBPath = string.Empty;
                // ISJIC true selects ANSI-IEEE_parts_database.mdb and false selects
                // iec_parts_database.mdb, both under Databases in the common data path.
                // Multi_Language_UI.mdb is linked either way.
                if (ISJIC)
                {
                    partFileName = BaseUtility.ApplicationConfiguration.DMACombine(BaseUtility.ApplicationConfiguration.GetCommonDataPath(), @"Databases\ANSI-IEEE_parts_database.mdb");
                }
                else
                {
                    partFileName = BaseUtility.ApplicationConfiguration.DMACombine(BaseUtility.ApplicationConfiguration.GetCommonDataPath(), @"Databases\iec_parts_database.mdb");
                }
                CreatePartDatabaseLinkTab(partFileName, BaseUtility.ApplicationConfiguration.DMACombine(BaseUtility.ApplicationConfiguration.GetCommonDataPath(), @"Databases\Multi_Language_UI.mdb"));
                // Reads DefaultCatalog.xml to locate the catalog folder. The XPath takes the
                // Directory attribute of the Catalog element whose Mode is 'ANSI-IEEE' or 'IEC',
                // so Directory="D" yields Catalogs\D\Catalog.mdb. If no such element exists,
                // SelectSingleNode returns null, .Value throws, and the catalog links and all
                // fillers are skipped.
                XmlDocument catalogXmlDoc = new XmlDocument();
                catalogXmlDoc.Load(BaseUtility.ApplicationConfiguration.DMACombine(BaseUtility.ApplicationConfiguration.GetCommonDataPath(), @"Catalogs\DefaultCatalog.xml"));
                if (ISJIC)
                {
                    CatalogDBPath = BaseUtility.ApplicationConfiguration.DMACombine(BaseUtility.ApplicationConfiguration.GetCommonDataPath(), @"Catalogs\" + catalogXmlDoc.SelectSingleNode("//Catalog[@Mode='ANSI-IEEE']/@Directory").Value + @"\Catalog.mdb");
                }
                else
                {
                    CatalogDBPath = BaseUtility.ApplicationConfiguration.DMACombine(BaseUtility.ApplicationConfiguration.GetCommonDataPath(), @"Catalogs\" + catalogXmlDoc.SelectSingleNode("//Catalog[@Mode='IEC']/@Directory").Value + @"\Catalog.mdb");
                }
                // The list holds one path, so the loop runs once with i = 0. That run links
                // BlkInfo, MacroInfo, TitleBlockInfo and DevInfo from that catalog as sym0, mac0,
                // tit0 and dev0. Each extra path would add another set such as sym1 and mac1, with
                // names and property sets again paired by index.
                ArrayList dbcataloglist = new ArrayList();
                dbcataloglist.Add(CatalogDBPath);
                for (int i = 0; i < dbcataloglist.Count; i++)
                {
                    List<string> localTablenames1 = new List<string>();
                    localTablenames1.Add("sym" + i);
                    localTablenames1.Add("mac" + i);
                    localTablenames1.Add("tit" + i);
                    localTablenames1.Add("dev" + i);
                    List<Dictionary<string, object>> entryList1 = new List<Dictionary<string, object>>();
                    Dictionary<string, object> link1 = new Dictionary<string, object>();
                    link1.Add("Jet OLEDB:Create Link", true);
                    link1.Add("Jet OLEDB:Link Datasource", dbcataloglist[i].ToString());
                    link1.Add("Jet OLEDB:Link Provider String", string.Empty);
                    link1.Add("Jet OLEDB:Remote Table Name", "BlkInfo");
                    entryList1.Add(link1);
                    Dictionary<string, object> link2 = new Dictionary<string, object>();
                    link2.Add("Jet OLEDB:Create Link", true);
                    link2.Add("Jet OLEDB:Link Datasource", dbcataloglist[i].ToString());
                    link2.Add("Jet OLEDB:Link Provider String", string.Empty);
                    link2.Add("Jet OLEDB:Remote Table Name", "MacroInfo");
                    entryList1.Add(link2);
                    Dictionary<string, object> link3 = new Dictionary<string, object>();
                    link3.Add("Jet OLEDB:Create Link", true);
                    link3.Add("Jet OLEDB:Link Datasource", dbcataloglist[i].ToString());
                    link3.Add("Jet OLEDB:Link Provider String", string.Empty);
                    link3.Add("Jet OLEDB:Remote Table Name", "TitleBlockInfo");
                    entryList1.Add(link3);
                    Dictionary<string, object> link4 = new Dictionary<string, object>();
                    link4.Add("Jet OLEDB:Create Link", true);
                    link4.Add("Jet OLEDB:Link Datasource", dbcataloglist[i].ToString());
                    link4.Add("Jet OLEDB:Link Provider String", string.Empty);
                    link4.Add("Jet OLEDB:Remote Table Name", "DevInfo");
                    entryList1.Add(link4);
                    Proxy.CreateLinkedExternalTable(m_Path, localTablenames1, entryList1);
                }
                // Each filler opens its own connection, clears its own table and catches its own
                // exceptions, so one failing filler does not stop the ones after it.
                PageFormat_List();
                PLC_List();
                Cable_List();
                FieldWire_List();
                Terminals_List();
            }
            catch (Exception ex)
            {
                // Receives failures from the file copy, linking and catalog lookup. ShowError is
                // given the exception and 4, as in the link and PageFormat and PLC handlers; the
                // cable, field wire and terminal fillers pass 3.
                ErrorLog.ShowError(ex, 4);
            }
        }
        /// <summary>
        /// Page format报表
        /// </summary>
        private void PageFormat_List()
        {
            string name = string.Empty;
            string descr = string.Empty;
            string lineno_macro = string.Empty;
            // Declared outside the loop and reset at the start of each row. A format without
            // PageSize therefore writes four zeros, and one without LineNumber writes an empty
            // string instead of the previous row's values.
            double x_min = 0;
            double y_min = 0;
            double x_max = 0;
            double y_max = 0;
            try
            {

                #region Access的PageFormat_List的处理
                int conn = Proxy.NewConnection_MDB(m_Path);
                Proxy.ExecuteSQL(conn, "delete from PAGE_FORMAT");
                DataTable fileList = Proxy.GetTable(conn, "select * from PageFormat");
                foreach (DataRow row in fileList.Rows)
                {
                    x_min = y_min = x_max = y_max = 0;
                    lineno_macro = string.Empty;
                    XmlDocument xmlDoc = new XmlDocument();
                    // Empty or malformed settings make LoadXml throw. A missing Description
                    // element makes InnerText throw on null. Either ends the loop at that row,
                    // while rows already inserted stay in the table.
                    xmlDoc.LoadXml(row["settings"].ToString());
                    XmlNode root = xmlDoc.SelectSingleNode("//PageFormat");
                    name = row["name"].ToString();
                    descr = xmlDoc.SelectSingleNode("//PageFormat/Description").InnerText;

                    XmlNode pagesizeNode = xmlDoc.SelectSingleNode("//PageFormat/PageSize");
                    if (pagesizeNode != null)
                    {
                        // PageSize needs all four attributes; if one is missing, GetNamedItem
                        // returns null and .Value throws for that row.
                        x_min = Convert.ToDouble(pagesizeNode.Attributes.GetNamedItem("x1").Value);
                        y_min = Convert.ToDouble(pagesizeNode.Attributes.GetNamedItem("y1").Value);
                        x_max = Convert.ToDouble(pagesizeNode.Attributes.GetNamedItem("x2").Value);
                        y_max = Convert.ToDouble(pagesizeNode.Attributes.GetNamedItem("y2").Value);
                    }
                    // The XPath is relative to the document element, and SelectSingleNode takes
                    // only the first matching LineNumber attribute.
                    if (xmlDoc.DocumentElement.SelectSingleNode("Columns/Column/LineNumber/@symbolPath") != null)
                    {
                        lineno_macro = xmlDoc.DocumentElement.SelectSingleNode("Columns/Column/LineNumber/@symbolPath").Value.ToString();
                    }
                    // Text values are quoted and escaped, while the four numbers are written
                    // unquoted with the invariant culture. That keeps a decimal point: 297.5 stays
                    // "297.5" instead of becoming "297,5", which would split into two values in
                    // the VALUES list.
                    Proxy.ExecuteSQL(conn, "insert into PAGE_FORMAT(NAME,DESCR,X_MIN,Y_MIN,X_MAX,Y_MAX,LINENO_MACRO) values('" + EscapeSql(name) + "','" + EscapeSql(descr) + "'," + x_min.ToString(CultureInfo.InvariantCulture) + "," + y_min.ToString(CultureInfo.InvariantCulture) + "," + x_max.ToString(CultureInfo.InvariantCulture) + "," + y_max.ToString(CultureInfo.InvariantCulture) + ",'" + EscapeSql(lineno_macro) + "')");
                }
                Proxy.CloseConnection(ref conn);
                #endregion
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 4);
            }
        }
        /// <summary>
        /// PLC报表
        /// </summary>
        private void PLC_List()
        {
            try
            {
                #region Access的PLC_List的处理
                int conn = Proxy.NewConnection_MDB(m_Path);
                Proxy.ExecuteSQL(conn, "delete from Rep_PLCList");
                DataTable plcTable = Proxy.GetTable(conn, "select * from temp_plc");
                DataRow cprow, fromtorow;
                string instalation = string.Empty;
                string location = string.Empty;
                string deviceid = string.Empty;
                string cp = string.Empty;
                foreach (DataRow temprow in plcTable.Rows)
                {
                    // The query matches the cpid at either end of a branch. Only the single row
                    // returned is used, even if the point lies on several branches; with no
                    // branch, the far-end fields stay empty.
                    cprow = Proxy.GetRow(conn, "select cp1_id,cp2_id from branch where cp1_id=" + temprow["cpid"].ToString() + " or cp2_id=" + temprow["cpid"].ToString());
                    if (cprow != null)
                    {
                        // Chooses whichever end is not the PLC point. For example, cpid 15 on a
                        // branch with cp1_id 15 and cp2_id 22 looks up 22, and a branch with
                        // cp1_id 22 and cp2_id 15 also looks up 22.
                        if (cprow["cp1_id"].ToString() == temprow["cpid"].ToString())
                        {
                            fromtorow = Proxy.GetRow(conn, "select * from temp_FromToByCPID where cpid=" + Convert.ToInt32(cprow["cp2_id"]) + "");
                        }
                        else
                        {
                            fromtorow = Proxy.GetRow(conn, "select * from temp_FromToByCPID where cpid=" + Convert.ToInt32(cprow["cp1_id"]) + "");
                        }
                        if (fromtorow != null)
                        {
                            instalation = fromtorow["Installation"].ToString();
                            location = fromtorow["Location"].ToString();
                            deviceid = fromtorow["DeviceID"].ToString();
                            cp = fromtorow["CP"].ToString();
                        }
                    }
                    Proxy.ExecuteSQL(conn, "insert into Rep_PLCList values('" + EscapeSql(temprow["Installation"].ToString()) + "','" + EscapeSql(temprow["Location"].ToString()) + "','" + EscapeSql(temprow["DeviceID"].ToString()) + "','" + EscapeSql(temprow["DrawingSet"].ToString()) + "','" + EscapeSql(temprow["Page"].ToString()) + "','"
                        + EscapeSql(temprow["Line_no"].ToString()) + "','" + EscapeSql(temprow["address"].ToString()) + "','" + EscapeSql(temprow["functiontext"].ToString()) + "','" + EscapeSql(temprow["CP"].ToString()) + "','"
                       + EscapeSql(instalation) + "','" + EscapeSql(location) + "','" + EscapeSql(deviceid) + "','" + EscapeSql(cp) + "')");
                    // Reset after each insert so a PLC point with no branch or no far-end row does
                    // not inherit the previous point's values.
                    instalation = string.Empty;
                    location = string.Empty;
                    deviceid = string.Empty;
                    cp = string.Empty;
                }



                Proxy.CloseConnection(ref conn);
                #endregion
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 4);
            }
        }
        /// <summary>
        /// 电缆清单
        /// </summary>
        private void Cable_List()
        {
            try
            {
                #region Access的List1_CableList的处理
                int conn = Proxy.NewConnection_MDB(m_Path);
                Proxy.ExecuteSQL(conn, "delete from Rep_cablelist");
                // Runs through the project-filtered views. DevInfo is left-joined, so a cable
                // whose family has no DevInfo entry is still listed with an empty devFamilyXML and
                // blank type and gauge.
                string sqlExp = "SELECT Installation.name AS Installation, Location.name AS Location, ParentDevice.name AS DeviceID, DevInfo.devFamilyXML, " +
                "Device.id FROM (Device INNER JOIN ((Location INNER JOIN ParentDevice ON Location.id = ParentDevice.location_id) INNER JOIN Installation ON ParentDevice.installation_id = Installation.id) " +
                "ON Device.parent_device_id = ParentDevice.id) " +
                "LEFT JOIN DevInfo ON Device.devicefamily = DevInfo.devFamily " +
                "WHERE ((Device.type)='cable')";
                DataTable cablelist = Proxy.GetTable(conn, sqlExp);
                string length = string.Empty;
                string quantity = string.Empty;
                string pn = string.Empty;
                string CableType = string.Empty;
                string Gauge = string.Empty;
                string used = string.Empty;
                string fromInst = string.Empty;
                string fromLoc = string.Empty;
                string fromDevId = string.Empty;
                string toInst = string.Empty;
                string toLoc = string.Empty;
                string toDevId = string.Empty;
                foreach (DataRow row in cablelist.Rows)
                {
                    // used is not reset here because it is reassigned for every row before the
                    // insert.
                    length = quantity = pn = CableType = Gauge = fromInst = fromLoc = fromDevId = toInst = toLoc = toDevId = string.Empty;
                    if (row["devFamilyXML"].ToString() != string.Empty)
                    {
                        XmlDocument catalogXml = new XmlDocument();
                        catalogXml.LoadXml(row["devFamilyXML"].ToString());
                        // The path is relative to the document, so it matches only when the root
                        // element is deviceFamily. InnerText already leaves out the markers of a
                        // real CDATA section; the Replace calls strip them when they arrive as
                        // literal text. For example, "<![CDATA[4x1.5]]>" becomes "4x1.5".
                        if (catalogXml.SelectSingleNode("deviceFamily/descs/desc[@name='Cable Type']") != null)
                        {
                            CableType = catalogXml.SelectSingleNode("deviceFamily/descs/desc[@name='Cable Type']").InnerText;
                        }
                        if (CableType.IndexOf("<![CDATA[") > -1)
                        {
                            CableType = CableType.Replace("<![CDATA[", string.Empty);
                        }
                        if (CableType.IndexOf("]]>") > -1)
                        {
                            CableType = CableType.Replace("]]>", string.Empty);
                        }
                        if (catalogXml.SelectSingleNode("deviceFamily/descs/desc[@name='Gauge']") != null)
                        {
                            Gauge = catalogXml.SelectSingleNode("deviceFamily/descs/desc[@name='Gauge']").InnerText;
                        }
                        if (Gauge.IndexOf("<![CDATA[") > -1)
                        {
                            Gauge = Gauge.Replace("<![CDATA[", string.Empty);
                        }
                        if (Gauge.IndexOf("]]>") > -1)
                        {
                            Gauge = Gauge.Replace("]]>", string.Empty);
                        }
                    }
                    // mainpartnoflag=1 picks the main part number. If there is none, quantity and
                    // pn stay empty.
                    DataRow temprow = Proxy.GetRow(conn, "select quantity,partnumber from device_partnumber where device_id=" + row["id"].ToString() + " and mainpartnoflag=1");
                    if (temprow != null)
                    {
                        quantity = temprow["quantity"].ToString();
                        pn = temprow["partnumber"].ToString();
                    }
                    // Length is stored in the Description table with ownerId set to the device id,
                    // name 'Length' and type 'Device'. A cable without it leaves length empty.
                    DataRow deslength = Proxy.GetRow(conn, "select description from description where ownerId=" + row["id"] + " and name='Length' and type='Device'");
                    if (deslength != null)
                    {
                        length = deslength["description"].ToString();
                    }

                    // count(id) returns a row even when the device has no symbols, so indexing [0]
                    // gives "0" in that case.
                    used = Proxy.GetRow(conn, "select count(id) AS used from symbol where device_id=" + row["id"].ToString())[0].ToString();
                    // Only the symbol with subtype 'Conductor 1.alt.1' places the cable. Its x, y
                    // and page select the LogicalLine whose x1..x2 and y1..y2 ranges contain the
                    // point, and Between is inclusive at both ends. For example, a symbol at (120,
                    // 40) on page 7 matches a line on page 7 with x1 100, x2 200, y1 40 and y2 40.
                    DataRow cprow = Proxy.GetRow(conn, "select x,y,page_id from symbol where subtype='Conductor 1.alt.1' and device_id=" + row["id"].ToString());
                    if (cprow != null)
                    {
                        DataTable dt = Proxy.GetTable(conn, "SELECT id FROM LogicalLine WHERE ((" + Convert.ToDouble(cprow["x"]) + " Between x1 And x2) And (" + Convert.ToDouble(cprow["y"]) + " Between y1 And y2)) And (page_id=" + Convert.ToInt32(cprow["page_id"]) + ")");
                        // The first matching line is used. Its branch end cp1 fills the from
                        // fields and cp2 fills the to fields through temp_FromToByCPID; any lookup
                        // that finds nothing leaves those fields empty.
                        if (dt.Rows.Count > 0 && dt != null)
                        {
                            DataRow brdrow = Proxy.GetRow(conn, "SELECT Branch.cp1_id AS cp1id,Branch.cp2_id AS cp2id FROM LogicalLine INNER JOIN Branch ON LogicalLine.branch_id = Branch.id WHERE LogicalLine.id=" + Convert.ToInt32(dt.Rows[0]["id"]));
                            if (brdrow != null)
                            {
                                DataRow fromrow = Proxy.GetRow(conn, "select * from temp_FromToByCPID where cpid=" + Convert.ToInt32(brdrow["cp1id"]) + "");
                                if (fromrow != null)
                                {
                                    fromInst = fromrow["Installation"].ToString();
                                    fromLoc = fromrow["Location"].ToString();
                                    fromDevId = fromrow["DeviceID"].ToString();
                                }
                                DataRow torow = Proxy.GetRow(conn, "select * from temp_FromToByCPID where cpid=" + Convert.ToInt32(brdrow["cp2id"]) + "");
                                if (torow != null)
                                {
                                    toInst = torow["Installation"].ToString();
                                    toLoc = torow["Location"].ToString();
                                    toDevId = torow["DeviceID"].ToString();
                                }
                            }
                        }
                    }
                    // The empty literal fills the fifth column, and every other value passes
                    // through EscapeSql.
                    Proxy.ExecuteSQL(conn, "insert into Rep_cablelist values('" + EscapeSql(row["Installation"].ToString()) + "','" + EscapeSql(row["Location"].ToString()) + "','" + EscapeSql(row["DeviceID"].ToString()) + "','"
                                        + EscapeSql(CableType) + "','" + "" + "','" + EscapeSql(length) + "','" + EscapeSql(Gauge) + "','" + EscapeSql(quantity) + "','" + EscapeSql(pn) + "','" + EscapeSql(used) + "','" + EscapeSql(fromInst) + "','" + EscapeSql(fromLoc) + "','" + EscapeSql(fromDevId) + "','" + EscapeSql(toInst) + "','" + EscapeSql(toLoc) + "','" + EscapeSql(toDevId) + "')");
                }

                Proxy.CloseConnection(ref conn);

                #endregion
            }
            catch (Exception ex)
            {
                // A failure ends this filler without undoing rows already inserted; the later
                // fillers still run.
                ErrorLog.ShowError(ex, 3);
            }
        }
        /// <summary>
        /// 现场电缆
        /// </summary>
        private void FieldWire_List()
        {
            try
            {
                #region Access的FieldWire_List的处理
                int conn = Proxy.NewConnection_MDB(m_Path);
                Proxy.ExecuteSQL(conn, "delete from Rep_FieldWire");
                string sqlExp = "SELECT Installation.name AS Installation, Location.name AS Location, ParentDevice.name AS DeviceID, Device.id, Device.devicefamily AS Family, Symbol.x, Symbol.y, Symbol.page_id, SymbolCP.name AS Wire, " +
                "DevInfo.devFamilyXML FROM (SymbolCP INNER JOIN (Symbol INNER JOIN (Device INNER JOIN ((ParentDevice INNER JOIN Installation ON ParentDevice.installation_id = Installation.id) " +
                "INNER JOIN Location ON ParentDevice.location_id = Location.id) ON Device.parent_device_id = ParentDevice.id) ON Symbol.device_id = Device.id) ON SymbolCP.symbol_id = Symbol.id) " +
                "LEFT JOIN DevInfo ON Device.devicefamily = DevInfo.devFamily " +
                "WHERE ((Device.type)='cable')";
                DataTable fieldwires = Proxy.GetTable(conn, sqlExp);
                string PN = string.Empty;
                string CableType = string.Empty;
                string Gauge = string.Empty;
                string fromInst = string.Empty;
                string fromLoc = string.Empty;
                string fromDevId = string.Empty;
                string toInst = string.Empty;
                string toLoc = string.Empty;
                string toDevId = string.Empty;
                foreach (DataRow row in fieldwires.Rows)
                {
                    // PN is left out of this reset because it is cleared just before the
                    // part-number loop.
                    CableType = Gauge = fromInst = fromLoc = fromDevId = toInst = toLoc = toDevId = string.Empty;
                    if (row["devFamilyXML"].ToString() != string.Empty)
                    {
                        XmlDocument catalogXml = new XmlDocument();
                        catalogXml.LoadXml(row["devFamilyXML"].ToString());
                        if (catalogXml.SelectSingleNode("deviceFamily/descs/desc[@name='Cable Type']") != null)
                        {
                            CableType = catalogXml.SelectSingleNode("deviceFamily/descs/desc[@name='Cable Type']").InnerText;
                        }
                        if (CableType.IndexOf("<![CDATA[") > -1)
                        {
                            CableType = CableType.Replace("<![CDATA[", string.Empty);
                        }
                        if (CableType.IndexOf("]]>") > -1)
                        {
                            CableType = CableType.Replace("]]>", string.Empty);
                        }
                        if (catalogXml.SelectSingleNode("deviceFamily/descs/desc[@name='Gauge']") != null)
                        {
                            Gauge = catalogXml.SelectSingleNode("deviceFamily/descs/desc[@name='Gauge']").InnerText;
                        }
                        if (Gauge.IndexOf("<![CDATA[") > -1)
                        {
                            Gauge = Gauge.Replace("<![CDATA[", string.Empty);
                        }
                        if (Gauge.IndexOf("]]>") > -1)
                        {
                            Gauge = Gauge.Replace("]]>", string.Empty);
                        }
                    }
                    DataTable temptable = Proxy.GetTable(conn, "select partnumber from device_partnumber where device_id=" + row["id"].ToString() + "");
                    PN = string.Empty;
                    // Joins all part numbers with ';' and removes the trailing one. For example, A
                    // and B give "A;B;" and then "A;B". With no part numbers the length check
                    // skips Substring, which would throw on a length of -1.
                    foreach (DataRow temprow in temptable.Rows)
                    {
                        PN += temprow["partnumber"].ToString() + ';';
                    }
                    if (PN.Length > 0)
                    {
                        PN = PN.Substring(0, PN.Length - 1);
                    }
                    // x and y come from the symbol, so every connection point of the same symbol
                    // resolves to the same logical line and gets the same from and to values.
                    DataTable dt = Proxy.GetTable(conn, "SELECT id FROM LogicalLine WHERE ((" + Convert.ToDouble(row["x"]) + " Between x1 And x2) And (" + Convert.ToDouble(row["y"]) + " Between y1 And y2)) And (page_id=" + Convert.ToInt32(row["page_id"]) + ")");
                    if (dt.Rows.Count > 0 && dt != null)
                    {
                        DataRow brdrow = Proxy.GetRow(conn, "SELECT Branch.cp1_id AS cp1id,Branch.cp2_id AS cp2id FROM LogicalLine INNER JOIN Branch ON LogicalLine.branch_id = Branch.id WHERE LogicalLine.id=" + Convert.ToInt32(dt.Rows[0]["id"]));
                        if (brdrow != null)
                        {
                            DataRow fromrow = Proxy.GetRow(conn, "select * from temp_FromToByCPID where cpid=" + Convert.ToInt32(brdrow["cp1id"]) + "");
                            if (fromrow != null)
                            {
                                fromInst = fromrow["Installation"].ToString();
                                fromLoc = fromrow["Location"].ToString();
                                fromDevId = fromrow["DeviceID"].ToString();
                            }
                            DataRow torow = Proxy.GetRow(conn, "select * from temp_FromToByCPID where cpid=" + Convert.ToInt32(brdrow["cp2id"]) + "");
                            if (torow != null)
                            {
                                toInst = torow["Installation"].ToString();
                                toLoc = torow["Location"].ToString();
                                toDevId = torow["DeviceID"].ToString();
                            }
                        }
                    }
                    // row["wire"] finds the column aliased Wire because DataRow column lookup
                    // falls back to a case-insensitive match.
                    Proxy.ExecuteSQL(conn, "insert into Rep_FieldWire values('" + EscapeSql(row["Installation"].ToString()) + "','" + EscapeSql(row["Location"].ToString()) + "','" + EscapeSql(row["DeviceID"].ToString()) + "','"
                      + EscapeSql(CableType) + "','" + "" + "','" + "" + "','" + EscapeSql(Gauge) + "','" + EscapeSql(row["Family"].ToString()) + "','" + EscapeSql(PN) + "','" + EscapeSql(row["wire"].ToString()) + "','" + EscapeSql(fromInst) + "','" + EscapeSql(fromLoc) + "','" + EscapeSql(fromDevId) + "','" + EscapeSql(toInst) + "','" + EscapeSql(toLoc) + "','" + EscapeSql(toDevId) + "')");
                }

                Proxy.CloseConnection(ref conn);

                #endregion
            }
            catch (Exception ex)
            {
                // A failure ends this filler without undoing rows already inserted; Terminals_List
                // still runs.
                ErrorLog.ShowError(ex, 3);
            }
        }
        /// <summary>
        /// 端子清单
        /// </summary>
        private void Terminals_List()
        {
            try
            {
                #region Access的Terminals_List的处理
                int conn = Proxy.NewConnection_MDB(m_Path);
                Proxy.ExecuteSQL(conn, "delete from Rep_Terminals");
                string sqlExp = "SELECT DISTINCT DrawingSet.name AS DrawingSet, Installation.name AS Installation, Location.name AS Location, ParentDevice.name AS TerminalStrip, Symbol.terminalno, " +
                                "Symbol.line_no, Page.name AS Page, SymbolCP.id, SymbolCP.name FROM ((((((SymbolCP INNER JOIN Symbol ON SymbolCP.symbol_id = Symbol.id) " +
                                "INNER JOIN Page ON Symbol.page_id = Page.id) INNER JOIN Device ON Symbol.device_id = Device.id) INNER JOIN ParentDevice ON Device.parent_device_id = ParentDevice.id) " +
                                "INNER JOIN Installation ON ParentDevice.installation_id = Installation.id) INNER JOIN Location ON ParentDevice.location_id = Location.id) " +
                                "INNER JOIN DrawingSet ON Page.document_id = DrawingSet.id where (Symbol.type = 'terminal') or (Symbol.type = 'plug')";
                DataTable terminalslist = Proxy.GetTable(conn, sqlExp);
                string jumper = string.Empty;
                string fromInst = string.Empty;
                string fromLoc = string.Empty;
                string fromDevId = string.Empty;
                DataRow temprow, tempfromrow;
                foreach (DataRow row in terminalslist.Rows)
                {
                    jumper = fromInst = fromLoc = fromDevId = string.Empty;
                    // A jumper may hold the point at either end. Only the first column of the
                    // single returned row, the jumper name, is used; with no jumper the field
                    // stays empty.
                    DataRow rtemp = Proxy.GetRow(conn, "select name from TerminalJumper where cp1_id=" + row["id"].ToString() + " or cp2_id=" + row["id"].ToString());
                    if (rtemp != null)
                    {
                        jumper = rtemp[0].ToString();
                    }
                    temprow = Proxy.GetRow(conn, "select cp1_id,cp2_id from branch where cp1_id=" + row["id"].ToString() + " or cp2_id=" + row["id"].ToString());
                    if (temprow != null)
                    {
                        // Uses the same far-end rule as PLC_List. Only one set of fields is
                        // written, labelled from, and it describes whichever branch end is not
                        // this terminal.
                        if (temprow["cp1_id"].ToString() == row["id"].ToString())
                        {
                            tempfromrow = Proxy.GetRow(conn, "select * from temp_FromToByCPID where cpid=" + Convert.ToInt32(temprow["cp2_id"]) + "");
                        }
                        else
                        {
                            tempfromrow = Proxy.GetRow(conn, "select * from temp_FromToByCPID where cpid=" + Convert.ToInt32(temprow["cp1_id"]) + "");
                        }
                        if (tempfromrow != null)
                        {
                            fromInst = tempfromrow["Installation"].ToString();
                            fromLoc = tempfromrow["Location"].ToString();
                            fromDevId = tempfromrow["DeviceID"].ToString();
                        }
                    }
                    // The keys drawingset, page and name differ in case from the query aliases but
                    // still resolve because DataRow column lookup falls back to a case-insensitive
                    // match.
                    Proxy.ExecuteSQL(conn, "insert into Rep_Terminals values('" + EscapeSql(row["Installation"].ToString()) + "','" + EscapeSql(row["Location"].ToString()) + "','" + EscapeSql(row["TerminalStrip"].ToString()) + "','"
                                        + EscapeSql(row["terminalno"].ToString()) + "','" + EscapeSql(jumper) + "'" + ",'" + EscapeSql(row["drawingset"].ToString()) + "','" + EscapeSql(row["page"].ToString()) + "','" + EscapeSql(row["line_no"].ToString()) + "','" + EscapeSql(row["name"].ToString()) + "','"
                                        + EscapeSql(fromInst) + "','" + EscapeSql(fromLoc) + "','" + EscapeSql(fromDevId) + "')");
                }

                Proxy.CloseConnection(ref conn);

                #endregion
            }
            catch (Exception ex)
            {
                // A failure ends this last filler; rows already inserted stay, and
                // ConvertReportData returns normally.
                ErrorLog.ShowError(ex, 3);
            }
        }
    }
}
