// Stand-in for the outside library "DiversityWorkbench" (connection settings, the scalar query helper,
// the web page dialog and the database update dialog). It is a stand-in with only what the program calls.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DiversityWorkbench
{
    public static class Settings
    {
        /// <summary>
        /// Server, optionally as "host,port".
        /// </summary>
        public static string DatabaseServer { get; set; } = string.Empty;
        public static string DatabaseName { get; set; } = string.Empty;
        /// <summary>
        /// Windows login instead of user and password.
        /// </summary>
        public static bool IsTrustedConnection { get; set; }
        public static string DatabaseUser { get; set; } = string.Empty;
        public static string Password { get; set; } = string.Empty;

        /// <summary>
        /// The connection string built from the settings; empty while server or database is empty.
        /// </summary>
        public static string ConnectionString
        {
            get
            {
                if (string.IsNullOrEmpty(DatabaseServer) || string.IsNullOrEmpty(DatabaseName)) return string.Empty;
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                builder.DataSource = DatabaseServer;
                builder.InitialCatalog = DatabaseName;
                builder.IntegratedSecurity = IsTrustedConnection;
                if (!IsTrustedConnection)
                {
                    builder.UserID = DatabaseUser ?? string.Empty;
                    builder.Password = Password ?? string.Empty;
                }
                return builder.ConnectionString;
            }
        }
    }

    public static class FormFunctions
    {
        /// <summary>
        /// Runs sql on Settings.ConnectionString and returns the scalar as text; "" when it is NULL or on an error.
        /// </summary>
        public static string SqlExecuteScalar(string sql, bool showError)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(Settings.ConnectionString))
                using (SqlCommand command = new SqlCommand(sql, conn))
                {
                    conn.Open();
                    object result = command.ExecuteScalar();
                    return result == null || result == DBNull.Value ? string.Empty : result.ToString();
                }
            }
            catch (Exception ex)
            {
                if (showError) MessageBox.Show(ex.Message, "SQL");
            }
            return string.Empty;
        }
    }

    public class FormWebBrowser : Form
    {
        public FormWebBrowser(string url)
        {
            Text = url;
            Size = new Size(1000, 700);
            StartPosition = FormStartPosition.CenterParent;
            WebBrowser browser = new WebBrowser { Dock = DockStyle.Fill };
            Controls.Add(browser);
            browser.Navigate(url);
        }
    }

    /// <summary>
    /// Shows the database version and the update scripts that lead from it to the program's version, and runs
    /// them in order. Script keys end with "_FROM_to_TO" (6 digits each, 010005 = 01.00.05).
    /// </summary>
    public class FormUpdateDatabase : Form
    {
        #region fields
        private const string StrVersionWithoutFunction = "00.01.00";
        private readonly string m_ConnectionString;
        private readonly List<KeyValuePair<string, string>> m_Scripts = new List<KeyValuePair<string, string>>();
        private readonly Button m_ButtonRun = new Button { Text = "Run the update scripts", Dock = DockStyle.Bottom, Height = 30 };
        private readonly Label m_LabelStatus = new Label { Dock = DockStyle.Bottom, Height = 60 };
        #endregion

        public FormUpdateDatabase(string database, string version, string connectionString, Dictionary<string, string> updates, string helpFile)
        {
            m_ConnectionString = connectionString;
            Text = "Update database";
            Size = new Size(560, 420);
            StartPosition = FormStartPosition.CenterParent;
            new HelpProvider { HelpNamespace = helpFile }.SetShowHelp(this, true);
            ListBox listScripts = new ListBox { Dock = DockStyle.Fill };
            Label labelInfo = new Label { Dock = DockStyle.Top, AutoSize = true };
            Controls.Add(listScripts);
            Controls.Add(labelInfo);
            Controls.Add(m_ButtonRun);
            Controls.Add(m_LabelStatus);
            m_ButtonRun.Click += buttonRun_Click;

            string target = Digits(version);
            string current;
            try
            {
                current = Digits(ReadDatabaseVersion());
            }
            catch (Exception ex)
            {
                labelInfo.Text = "Database: " + database;
                m_LabelStatus.Text = "The version of the database could not be read: " + ex.Message;
                m_ButtonRun.Enabled = false;
                return;
            }
            // Follow the chain of scripts from the database's version towards the program's version.
            string step = current;
            while (step != target && m_Scripts.Count < updates.Count)
            {
                string next = null;
                foreach (KeyValuePair<string, string> update in updates)
                {
                    string[] parts = update.Key.Split('_');
                    if (parts.Length >= 4 && parts[parts.Length - 3] == step)
                    {
                        m_Scripts.Add(update);
                        listScripts.Items.Add(update.Key);
                        next = parts[parts.Length - 1];
                        break;
                    }
                }
                if (next == null) break;
                step = next;
            }
            labelInfo.Text = string.Format("Database: {0}\r\nVersion of the database: {1}\r\nVersion the program needs: {2}\r\nUpdate scripts, run in this order:",
                database, Dotted(current), Dotted(target));
            if (step != target)
                m_LabelStatus.Text = string.Format("No update script leads from version {0} to {1}.", Dotted(step), Dotted(target));
            else if (m_Scripts.Count == 0)
                m_LabelStatus.Text = "The database is up to date.";
            m_ButtonRun.Enabled = m_Scripts.Count > 0;
        }

        /// <summary>
        /// dbo.Version() of the database; a database without that function has version 00.01.00.
        /// </summary>
        private string ReadDatabaseVersion()
        {
            using (SqlConnection conn = new SqlConnection(m_ConnectionString))
            using (SqlCommand command = new SqlCommand("SELECT dbo.Version()", conn))
            {
                conn.Open();
                try
                {
                    return command.ExecuteScalar().ToString();
                }
                catch (SqlException ex) when (ex.Number == 4121)
                {
                    return StrVersionWithoutFunction;
                }
            }
        }

        private static string Digits(string version)
        {
            return version.Replace(".", "").Replace("/", "");
        }

        private static string Dotted(string digits)
        {
            return digits.Length == 6 ? digits.Substring(0, 2) + "." + digits.Substring(2, 2) + "." + digits.Substring(4, 2) : digits;
        }

        /// <summary>
        /// Runs the scripts in order, each batch by batch (batches are separated by lines that hold only GO),
        /// and stops at the first failure.
        /// </summary>
        private void buttonRun_Click(object sender, EventArgs e)
        {
            m_ButtonRun.Enabled = false;
            Cursor = Cursors.WaitCursor;
            string script = null;
            try
            {
                using (SqlConnection conn = new SqlConnection(m_ConnectionString))
                {
                    conn.Open();
                    foreach (KeyValuePair<string, string> update in m_Scripts)
                    {
                        script = update.Key;
                        foreach (string batch in Regex.Split(update.Value, @"^[ \t]*GO[ \t]*\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                        {
                            if (batch.Trim().Length == 0) continue;
                            using (SqlCommand command = new SqlCommand(batch, conn) { CommandTimeout = 0 })
                            {
                                command.ExecuteNonQuery();
                            }
                        }
                    }
                }
                m_LabelStatus.Text = "The database has been updated: all " + m_Scripts.Count + " scripts ran.";
            }
            catch (Exception ex)
            {
                m_LabelStatus.Text = script == null ? ex.Message : string.Format("The script {0} failed: {1}", script, ex.Message);
            }
            Cursor = Cursors.Default;
        }
    }
}
