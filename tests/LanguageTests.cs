/*
 * Tests DBModeLanguage against the shipped language database and against small Access files built
 * for a test. The constructor makes a fresh temp folder and calls Dialogs.Answer, and Dispose
 * deletes the folder with everything in it. Most tests end by asserting that Dialogs.Shown is
 * empty, meaning no message was raised on the way. A test that writes first takes its own copy of
 * Multi_Language_UI.mdb through CopyOfShipped and calls Init on it, so the shipped file is only
 * read. Results written to other files are read back over Proxy connections, each opened and
 * closed around one query.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using MDBProxy;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class LanguageTests : IDisposable
    {
        /// <summary>
        /// The Guid suffix keeps folders apart. xUnit builds a new instance for each test, so each
        /// test gets its own empty folder.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "language" + Guid.NewGuid().ToString("N"));

        public LanguageTests()
        {
            Directory.CreateDirectory(m_folder);
            Dialogs.Answer();
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// A copy of the shipped language database, for a test that changes it.
        /// </summary>
        private string CopyOfShipped()
        {
            string file = Path.Combine(m_folder, "Multi_Language_UI.mdb");
            // File.Copy without overwrite throws if the target exists, so CopyOfShipped can be
            // called only once per test instance.
            File.Copy(Path.Combine(BaseUtility.ApplicationConfiguration.GetCommonDataPath(), "Databases", "Multi_Language_UI.mdb"), file);
            return file;
        }

        [Fact]
        public void LanguageDatabaseOfTheSetupGivesModesDialogTextsAndPhrases()
        {
            // No Init here, yet the test expects a valid connection, so the parameterless instance
            // must reach the shipped database by itself.
            DBModeLanguage language = new DBModeLanguage();

            Assert.True(language.IsConnectionValid());
            string[] modes = language.GetAllInnerDrawingMode();
            // Only the first two inner names are pinned. The next assertion shows the inner and
            // display lists have the same length.
            Assert.Equal(new[] { "Schematic Mode", "Panel Layout Mode" }, modes.Take(2));
            Assert.Equal(modes.Length, language.GetAllDrawingMode().Length);
            Assert.DoesNotContain("Hydraulic_Symbol", language.GetAllPartFieldName());
            // The lower-case "panel layout mode" still resolves, so the match ignores case.
            Assert.Equal("Panel Layout Mode", language.ParseModeToInnerName("panel layout mode"));
            Assert.Equal("Schematic Mode", language.ParseModeInnerNameToName("Schematic Mode"));
            // GetModeByLanguage returns one column of the mode's row. Here it is the Mode's
            // Part_Field_Name.
            Assert.Equal("Layout_Symbol", language.GetModeByLanguage("Panel Layout Mode", "Part_Field_Name"));

            // The table starts as null and is filled through ref. Its keys are the dialog's type
            // name and the control name joined by ";;".
            Hashtable texts = null;
            language.ResetModeLanguage("Schematic Mode", ref texts);
            Assert.Equal("Schematic symbol", texts["Bentley.Electrical.UI.SchematicElement.DInsertSymbol;;lblSymbol"]);
            Assert.Equal("Cable", texts["Bentley.Electrical.UI.Terminal.DCableManager;;lblCable"]);
            // The same Hashtable passed again ends up with one entry, so the Cable text from the
            // schematic call is gone. The table is replaced for each mode, not merged.
            language.ResetModeLanguage("Panel Layout Mode", ref texts);
            Assert.Equal("Panel symbol", texts["Bentley.Electrical.UI.SchematicElement.DInsertSymbol;;lblSymbol"]);
            Assert.Single(texts);
            Assert.Equal(3, language.DialogTextDataTable.Rows.Count);

            Assert.Equal(new[] { "English", "German", "French", "Portuguese" }, language.GetAllDisplayLanguage());
            // "~" separates phrase numbers and "^" joins the results, grouped by phrase and then
            // by language. Phrase 1 gives Motor, Motor, Moteur, then phrase 2 gives Pump, Pumpe,
            // Pompe.
            Assert.Equal("Motor^Motor^Moteur^Pump^Pumpe^Pompe", language.GetLanguageText("1~2", new[] { "English", "German", "French" }));
            // Phrase 99 does not exist, so it comes back as "~99" in its place after the
            // separator.
            Assert.Equal("Valve^~99", language.GetLanguageText("3~99", new[] { "English" }));
            // The order 1, 2, 3, 10 is numeric. Text order would put "10" before "2".
            Assert.Equal(new[] { "1", "2", "3", "10" }, language.GetLanguage().Rows.Cast<DataRow>().Select(r => r["Phrase"].ToString()));

            DataTable attributes = language.GetSymbolTextList(true);
            Assert.Contains(attributes.Rows.Cast<DataRow>(), r => r["name"].ToString() == "Voltage" && r["display"].ToString() == "visible fixed");
            Assert.Contains(attributes.Rows.Cast<DataRow>(), r => r["name"].ToString() == "Panel_Layout_XRef" && r["prompt"].ToString() == "XRef to Panel_Layout");
            // Without the argument the list leaves out TerminalNumber. With true it includes the
            // Voltage and Panel_Layout_XRef rows checked above.
            Assert.DoesNotContain(language.GetSymbolTextList().Rows.Cast<DataRow>(), r => r["name"].ToString() == "TerminalNumber");
            Assert.False(DBModeLanguage.IsSubstationProduct());
            Assert.Empty(Dialogs.Shown);
        }

        [Fact]
        public void PhrasesInThreeLanguagesAreInsertedUpdatedAndDeleted()
        {
            DBModeLanguage language = new DBModeLanguage();
            language.Init(CopyOfShipped());
            DataTable phrases = new DataTable();
            foreach (string column in new[] { "Phrase", "ANUM", "English", "German", "French" })
            {
                phrases.Columns.Add(column);
            }
            // Phrases 20 to 22 are new to the copy. The apostrophe in "Operator's switch" checks
            // that quotes in values survive the written SQL.
            phrases.Rows.Add("20", "0220", "Fuse", "Sicherung", "Fusible");
            phrases.Rows.Add("21", "0221", "Lamp", "Leuchte", "Lampe");
            phrases.Rows.Add("22", "0222", "Operator's switch", "Schalter", "Interrupteur");

            language.SavePhrases(phrases, (int)DBOperatingAction.Insert);
            // "20~22" is a list of two numbers, not a range. Only phrases 20 and 22 come back.
            Assert.Equal("Fuse^Sicherung^Fusible^Operator's switch^Schalter^Interrupteur", language.GetLanguageText("20~22", new[] { "English", "German", "French" }));
            phrases.Rows[1]["German"] = "Lampe";
            // Update writes every row of the table. Only the German text of phrase 21 differs from
            // what was inserted.
            language.SavePhrases(phrases, (int)DBOperatingAction.Update);
            Assert.Equal("Lampe", language.GetLanguageText("21", new[] { "German" }));
            phrases.Rows.RemoveAt(1);
            // After RemoveAt the table holds phrases 20 and 22, so Delete removes those two and
            // leaves 21 in the database.
            language.SavePhrases(phrases, (int)DBOperatingAction.Delete);
            Assert.Equal("21", language.GetRowBySQL("select Phrase from Phrases where Phrase >= '20'")["Phrase"]);
            // The shipped phrases 1, 2, 3 and 10 plus the surviving 21 make five rows.
            Assert.Equal(5, language.GetPhrases().Rows.Count);
            Assert.Empty(Dialogs.Shown);
        }

        [Fact]
        public void GenericAccessReadsAndChangesTheLanguageDatabase()
        {
            DBModeLanguage language = new DBModeLanguage();
            language.Init(CopyOfShipped());

            // AddColumn takes table, column and an Access column type. DeleteColumn later removes
            // the same column.
            language.AddColumn("Mode", "Remark", "text(50)");
            language.AddData("Mode", "Mode_Inner_Name", "Cabinet's Mode");
            // The doubled quote is SQL's escape for the apostrophe in Cabinet's Mode.
            language.ExecuteSQL1("update Mode set Mode_Name = 'Cabinet Mode', Part_Field_Name = 'Layout_Symbol' where Mode_Inner_Name = 'Cabinet''s Mode'");
            // The first call passes the value bare, apostrophe included, with an empty second
            // condition. The second call passes both values already in quotes. Both find the row.
            Assert.Equal("Cabinet Mode", language.GetExistColumnDataByCondition("Mode_Name", "Mode", "Mode_Inner_Name", "Cabinet's Mode", string.Empty, string.Empty).Rows[0][0]);
            Assert.Single(language.GetExistColumnDataByCondition("id", "Mode", "Part_Field_Name", "'Layout_Symbol'", "Mode_Name", "'Cabinet Mode'").Rows);
            language.DeleteColumn("Mode", "Remark");
            Assert.False(language.GetTableByTableName("Mode").Columns.Contains("Remark"));
            // A query with no rows gives null, not an empty table.
            Assert.Null(language.GetTableBySQL("select * from Mode where id < 0"));

            // ResetModeTable rereads the Mode table, so the row added above is now found by its
            // display name.
            language.ResetModeTable();
            Assert.Equal("Cabinet's Mode", language.ParseModeToInnerName("Cabinet Mode"));
            language.ResetConn();
            Assert.True(language.IsConnectionValid());
            Assert.Empty(Dialogs.Shown);
        }

        [Fact]
        public void ModesWhosePartsFieldIsMissingAreMappedToAKnownField()
        {
            DBModeLanguage language = new DBModeLanguage();
            language.Init(CopyOfShipped());
            // Two modes get a part field that the DBParts list below does not have. The added
            // Cabinet Mode row has no part field at all.
            language.ExecuteSQL("update Mode set Part_Field_Name = 'Old_Field' where Mode_Inner_Name in ('Single Line Mode', 'Documentation Mode')");
            language.AddData("Mode", "Mode_Name", "Cabinet Mode");

            language.CheckModeMappingFields(new DBParts(new[] { "Schematic Symbol", "Layout Symbol", "Wire Diagram Symbol", "Single Line Symbol" }));

            // The expected values show Single Line Mode taking the matching Single_Line_Symbol.
            // Documentation Mode and Cabinet Mode get Schematic_Symbol. Panel Layout Mode keeps
            // its valid Layout_Symbol.
            Assert.Equal("Single_Line_Symbol", language.GetModeByLanguage("Single Line Mode", "Part_Field_Name"));
            Assert.Equal("Schematic_Symbol", language.GetModeByLanguage("Documentation Mode", "Part_Field_Name"));
            Assert.Equal("Schematic_Symbol", language.GetModeByLanguage("Cabinet Mode", "Part_Field_Name"));
            Assert.Equal("Layout_Symbol", language.GetModeByLanguage("Panel Layout Mode", "Part_Field_Name"));
        }

        [Fact]
        public void OldLanguageDatabaseIsUpgradedWhenOpened()
        {
            // The file uses an older layout: one column per language for attributes and modes, a
            // Phrases table with only English, and a Menu table.
            string file = AccessFile.Create(Path.Combine(m_folder, "old.mdb"),
                "create table Attributes (ID text(255), att_English text(255), att_Chinese text(255), att_German text(255), att_Russian text(255), abbr_English text(255), abbr_Chinese text(255), abbr_German text(255), unit_English text(255), unit_Chinese text(255), unit_German text(255), ask text(50), unique_attr text(50), default_attr text(255), tag text(255))",
                "insert into Attributes (ID, att_English, abbr_English, unit_English, ask, unique_attr, default_attr, tag) values ('Voltage', 'Voltage', 'U', 'V', 'default', '0', '24', 'Voltage')",
                "create table Mode (id counter primary key, English text(255), Chinese text(255), German text(255))",
                "insert into Mode (English) values ('Schematic Mode')",
                "insert into Mode (English) values ('Wiring Diagram Mode')",
                "insert into Mode (English) values ('Single Line Mode')",
                "create table Phrases (Phrase text(255), ANUM text(255), English text(255))",
                "insert into Phrases values ('1', '011', 'Motor')",
                "create table Menu (MenuFile text(50))");
            DBModeLanguage language = new DBModeLanguage();

            language.Init(file);

            DataTable attributes = language.GetTableByTableName("Attributes");
            // After Init, the per-language att_, abbr_ and unit_ columns are gone, replaced by
            // att_Name, abbr and unit. The new example and SharedValueOverTerminalStripID columns
            // have been added.
            Assert.Equal(new[] { "ID", "ask", "unique_attr", "default_attr", "tag", "example", "att_Name", "abbr", "unit", "SharedValueOverTerminalStripID" },
                attributes.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // The English abbreviation "U" is carried into the single abbr column.
            Assert.Equal("U", attributes.Select("ID = 'Voltage'")[0]["abbr"]);
            // The one attribute row written above has grown to three, so the upgrade adds rows
            // too.
            Assert.Equal(3, attributes.Rows.Count);
            // The three old modes keep their order, and 3D Layout Mode and Documentation Mode are
            // appended.
            Assert.Equal(new[] { "Schematic Mode", "Wiring Diagram Mode", "Single Line Mode", "3D Layout Mode", "Documentation Mode" }, language.GetAllDrawingMode());
            Assert.Equal(new[] { "Schematic_Symbol", "Wire_Diagram_Symbol", "Single_Line_Symbol", "Layout_Symbol", "Layout_Symbol" }, language.GetAllPartFieldName());
            // Portuguese was not a column of the old Phrases table, yet asking for it returns the
            // English text.
            Assert.Equal("Motor", language.GetLanguageText("1", new[] { "Portuguese" }));
            // The upgrade also creates Dialog_Localization with 235 rows, while GetDialogText
            // reads none.
            Assert.Equal(235, language.GetTableByTableName("Dialog_Localization").Rows.Count);
            Assert.Empty(language.GetDialogText().Rows);
        }

        [Fact]
        public void MissingLanguageDatabaseLeavesNoConnection()
        {
            DBModeLanguage language = new DBModeLanguage();

            // Init on a path that does not exist is expected to return without an exception.
            language.Init(Path.Combine(m_folder, "missing.mdb"));

            Assert.False(language.IsConnectionValid());
        }

        [Fact]
        public void PhrasesComeFromATextDatabaseAndGoToAnotherFileInChosenLanguages()
        {
            // TEXT is bracketed because it is an SQL keyword. Both source rows have an empty ANUM.
            string texts = AccessFile.Create(Path.Combine(m_folder, "texts.mdb"),
                "create table [TEXT] (TEXTNO text(255), ANUM text(255), English text(255), German text(255), Spanish text(255))",
                "insert into [TEXT] values ('1', '', 'Motor unit', 'Motoreinheit', 'Unidad de motor')",
                "insert into [TEXT] values ('30', '', 'Relay', 'Relais', 'Relé')");
            string language = CopyOfShipped();
            // ConvertPhrases reads the text database and writes into the Phrases table of the
            // copy. It adds the Spanish column that the copy lacked.
            new DBModeLanguage().ConvertPhrases(texts, language);

            int id = Proxy.NewConnection_MDB(language);
            DataTable converted = Proxy.GetTable(id, "select Phrase, ANUM, English, German, Spanish, French from Phrases where Phrase in ('1', '30') order by ANUM");
            Proxy.CloseConnection(ref id);
            // Phrase 1 keeps ANUM 011 but loses the French text "Moteur" that the first test
            // reads, so the row is rewritten with only the source's languages.
            Assert.Equal(new object[] { "1", "011", "Motor unit", "Motoreinheit", "Unidad de motor", DBNull.Value }, converted.Rows[0].ItemArray);
            // The new phrase 30 gets ANUM 0230, not the source's empty value.
            Assert.Equal(new object[] { "30", "0230", "Relay", "Relais", "Relé", DBNull.Value }, converted.Rows[1].ItemArray);

            string target = AccessFile.Create(Path.Combine(m_folder, "target.mdb"), "create table Phrases (Phrase text(255), ANUM text(255))");
            // The target starts with only Phrase and ANUM. English and Spanish columns are added,
            // and "Klingon", which the source lacks, is skipped without making the call fail.
            Assert.True(DBDevice.ConvertPhrasesData(language, target, "English", "Spanish", "Klingon"));
            id = Proxy.NewConnection_MDB(target);
            DataTable copied = Proxy.GetTable(id, "select * from Phrases order by Phrase");
            Proxy.CloseConnection(ref id);
            Assert.Equal(new[] { "Phrase", "ANUM", "English", "Spanish" }, copied.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // ANUM is not copied to the target.
            Assert.Equal(new object[] { "30", DBNull.Value, "Relay", "Relé" }, copied.Select("Phrase = '30'")[0].ItemArray);
            // The copy's phrases 1, 2, 3 and 10 plus the converted 30 make five rows.
            Assert.Equal(5, copied.Rows.Count);
            Assert.Empty(Dialogs.Shown);
        }
    }
}
