// Stand-in for the outside library "DiversityWorkbench", namespace DiversityWorkbench.Forms: the dialogs the
// program opens. Connecting and renaming the database do real work; the other dialogs are plain stand-ins
// that only show what they were given.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;

namespace DiversityWorkbench.Forms
{
    /// <summary>
    /// Server, database, and Windows or SQL login; OK sets Settings and closes only when the connection opens.
    /// </summary>
    public class FormConnectToDatabase : Form
    {
        #region fields
        private readonly TextBox m_TextServer = new TextBox { Text = Settings.DatabaseServer };
        private readonly TextBox m_TextDatabase = new TextBox { Text = Settings.DatabaseName };
        private readonly CheckBox m_CheckWindowsLogin = new CheckBox { Text = "Windows login", Checked = Settings.IsTrustedConnection };
        private readonly TextBox m_TextUser = new TextBox { Text = Settings.DatabaseUser };
        private readonly TextBox m_TextPassword = new TextBox { Text = Settings.Password, UseSystemPasswordChar = true };
        #endregion

        public FormConnectToDatabase()
        {
            Text = "Connect to database";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(340, 200);
            Button buttonOK = new Button { Text = "OK" };
            Button buttonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            buttonOK.Click += buttonOK_Click;
            m_CheckWindowsLogin.CheckedChanged += checkWindowsLogin_CheckedChanged;
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            TableLayoutPanel panel = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8) };
            panel.Controls.Add(new Label { Text = "Server (host or host,port)", AutoSize = true });
            panel.Controls.Add(m_TextServer);
            panel.Controls.Add(new Label { Text = "Database", AutoSize = true });
            panel.Controls.Add(m_TextDatabase);
            panel.Controls.Add(new Label());
            panel.Controls.Add(m_CheckWindowsLogin);
            panel.Controls.Add(new Label { Text = "User", AutoSize = true });
            panel.Controls.Add(m_TextUser);
            panel.Controls.Add(new Label { Text = "Password", AutoSize = true });
            panel.Controls.Add(m_TextPassword);
            panel.Controls.Add(buttonOK);
            panel.Controls.Add(buttonCancel);
            foreach (Control control in panel.Controls)
                if (control is TextBox) control.Width = 170;
            Controls.Add(panel);
            checkWindowsLogin_CheckedChanged(null, EventArgs.Empty);
        }

        private void checkWindowsLogin_CheckedChanged(object sender, EventArgs e)
        {
            m_TextUser.Enabled = !m_CheckWindowsLogin.Checked;
            m_TextPassword.Enabled = !m_CheckWindowsLogin.Checked;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            Settings.DatabaseServer = m_TextServer.Text.Trim();
            Settings.DatabaseName = m_TextDatabase.Text.Trim();
            Settings.IsTrustedConnection = m_CheckWindowsLogin.Checked;
            Settings.DatabaseUser = m_TextUser.Text.Trim();
            Settings.Password = m_TextPassword.Text;
            try
            {
                using (SqlConnection conn = new SqlConnection(Settings.ConnectionString))
                {
                    conn.Open();
                }
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text);
            }
        }
    }

    /// <summary>
    /// Asks the new name and renames the database on the master database of the same server; on success
    /// Settings.DatabaseName is the new name and ShowDialog() returns OK.
    /// </summary>
    public class FormRenameDatabase : Form
    {
        #region fields
        private const string StrRenameDatabase = "DECLARE @sql nvarchar(max) = N'ALTER DATABASE ' + QUOTENAME(@old) + N' MODIFY NAME = ' + QUOTENAME(@new); EXEC (@sql)";
        private readonly string m_ConnectionString;
        private readonly string m_Database;
        private readonly TextBox m_TextNewName = new TextBox { Dock = DockStyle.Top };
        #endregion

        public FormRenameDatabase(string connectionString, string database, string helpFile)
        {
            m_ConnectionString = connectionString;
            m_Database = database;
            m_TextNewName.Text = database;
            Text = "Rename database";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(340, 110);
            Padding = new Padding(8);
            new HelpProvider { HelpNamespace = helpFile }.SetShowHelp(this, true);
            Button buttonOK = new Button { Text = "Rename", Dock = DockStyle.Bottom };
            buttonOK.Click += buttonOK_Click;
            AcceptButton = buttonOK;
            Controls.Add(buttonOK);
            Controls.Add(m_TextNewName);
            Controls.Add(new Label { Text = "New name of the database " + database + ":", Dock = DockStyle.Top });
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            string newName = m_TextNewName.Text.Trim();
            try
            {
                // Pooled connections of the program would keep the database in use and block the rename.
                SqlConnection.ClearAllPools();
                SqlConnectionStringBuilder master = new SqlConnectionStringBuilder(m_ConnectionString) { InitialCatalog = "master" };
                using (SqlConnection conn = new SqlConnection(master.ConnectionString))
                using (SqlCommand command = new SqlCommand(StrRenameDatabase, conn))
                {
                    command.Parameters.AddWithValue("@old", m_Database);
                    command.Parameters.AddWithValue("@new", newName);
                    conn.Open();
                    command.ExecuteNonQuery();
                }
                Settings.DatabaseName = newName;
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text);
            }
        }
    }

    /// <summary>
    /// The common plain stand-in: a title, the lines the dialog was given and an OK button.
    /// </summary>
    public class FormStandIn : Form
    {
        public FormStandIn(string title, params string[] lines)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(460, 220);
            Padding = new Padding(8);
            Button buttonOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            AcceptButton = buttonOK;
            Controls.Add(new Label
            {
                Dock = DockStyle.Fill,
                Text = string.Join("\r\n", lines) + "\r\n\r\nThis is a stand-in for the workbench's own dialog."
            });
            Controls.Add(buttonOK);
        }

        protected static string DatabaseOf(string connectionString)
        {
            return "Database: " + new SqlConnectionStringBuilder(connectionString).InitialCatalog;
        }
    }

    public class FormImportWizard : FormStandIn
    {
        public FormImportWizard(string title, List<string> tables, string connectionString, string helpFile)
            : base(title, "Tables: " + string.Join(", ", tables), DatabaseOf(connectionString), "Help: " + helpFile) { }
    }

    public class FormUserAdministration : FormStandIn
    {
        public FormUserAdministration(string connectionString, string helpFile)
            : base("Users and projects", DatabaseOf(connectionString), "Help: " + helpFile) { }
    }

    public class FormSetBaseURL : FormStandIn
    {
        public FormSetBaseURL(string connectionString, string helpFile)
            : base("Set base URL", DatabaseOf(connectionString), "Help: " + helpFile) { }
    }

    public class FormDocumentation : FormStandIn
    {
        public FormDocumentation(string connectionString, string helpFile)
            : base("Documentation", DatabaseOf(connectionString), "Help: " + helpFile) { }
    }

    public class FormModuleConnections : FormStandIn
    {
        public FormModuleConnections(string helpFile)
            : base("Module connections", "Help: " + helpFile) { }
    }

    public class FormTransferPreviousSettings : FormStandIn
    {
        public FormTransferPreviousSettings(string helpFile)
            : base("Transfer previous settings", "Help: " + helpFile) { }
    }

    public class FormFeedback : FormStandIn
    {
        public FormFeedback(string database, string version, string helpFile)
            : base("Feedback", "Database: " + database, "Version: " + version, "Help: " + helpFile) { }
    }

    public class FormFeedbackHistory : FormStandIn
    {
        public FormFeedbackHistory(string database, string helpFile)
            : base("Feedback history", "Database: " + database, "Help: " + helpFile) { }
    }

    public class FormInfo : FormStandIn
    {
        public FormInfo(string program, string version, string databaseVersion)
            : base("Info", "Program: " + program, "Version: " + version, "Database version: " + databaseVersion) { }
    }
}
