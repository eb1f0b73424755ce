using System;
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using BRISATIX.ECAD.DAL;

namespace BRISATIX.ECAD.CreateOrUpdateDB
{
    /// <summary>
    /// Asks whether to bring the open project database up to this application's version (mode 1)
    /// and, on OK, runs SQL_UpdateDB.sql from the SQL scripts folder on it, batch by batch.
    /// </summary>
    public class DselectCreateDBOrUpdateDB : Form
    {
        private readonly int m_mode;
        private readonly string m_question = "Update the project database to version " + DBDevice.DatabaseVersion + "?";

        public DselectCreateDBOrUpdateDB(int mode)
        {
            m_mode = mode;
            Text = "Update Database";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new System.Drawing.Size(360, 90);

            Button ok = new Button { Text = "Update", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(180, 50) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(270, 50) };
            Controls.Add(new Label { Text = m_question, AutoSize = true, Location = new System.Drawing.Point(12, 15) });
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Shows the dialog; where the caller answers the library's message boxes (MsgBox.ShowMessage),
        /// the question goes to it instead.
        /// </summary>
        public new DialogResult ShowDialog()
        {
            if (MsgBox.ShowMessage == null)
            {
                return base.ShowDialog();
            }
            DialogResult = MsgBox.Show(m_question, Text, MsgBoxButtons.YesNo) == MsgDialogResult.Yes ? DialogResult.OK : DialogResult.Cancel;
            OnFormClosing(new FormClosingEventArgs(CloseReason.None, false));
            return DialogResult;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK && m_mode == 1)
            {
                try
                {
                    UpdateDatabase(((SqlServerProject)Utility.s_db).Connection);
                }
                catch (Exception ex)
                {
                    ErrorLog.ShowError(ex, 0);
                    DialogResult = DialogResult.Cancel;
                }
            }
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Runs SQL_UpdateDB.sql on the connection, one batch between GO lines at a time.
        /// </summary>
        public static void UpdateDatabase(SqlConnection connection)
        {
            string script = File.ReadAllText(Path.Combine(BaseUtility.Utility.ElectricalSqlScriptsPath, "SQL_UpdateDB.sql"));
            foreach (string batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                if (batch.Trim().Length > 0)
                {
                    using (SqlCommand command = new SqlCommand(batch, connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }
        }
    }
}
