/*
 * Builds a three-page import wizard in code and turns its inputs into one run of NCSALogImport.
 * InitializeComponent places the controls through Add and wires the handlers. When Next reaches
 * the import page, its ShowFromNext handler copies the file list and destination settings into a
 * new LogImport, runs Import on this thread and shows the returned count. Cancel aborts while
 * _logImport is set and otherwise closes the form; Finish closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Gui.Wizard;

namespace Log2SQL
{
    /// <summary>
    /// The import wizard: the log files, then the destination, then the import itself with its
    /// progress bars.
    /// </summary>
    public class MainForm : Form
    {
        private Wizard _wizard;
        private WizardPage _pageFiles;
        private WizardPage _pageDestination;
        private WizardPage _pageImport;
        private ListBox _listBoxFiles;
        private RadioButton _radioSQLServer;
        private RadioButton _radioMDB;
        private RadioButton _radioScript;
        private TextBox _textBoxServer;
        private TextBox _textBoxDatabase;
        private ComboBox _comboBoxAuth;
        private TextBox _textBoxUserName;
        private TextBox _textBoxPassword;
        private TextBox _textBoxMDBFile;
        private TextBox _textBoxScriptFile;
        private TextBox _textBoxTableName;
        private CheckBox _checkBoxOneTable;
        private Label _labelStatus;
        private ProgressBar _progressBarFile;
        private ProgressBar _progressBarOverall;

        /// <summary>
        /// The import that runs now, or null.
        /// </summary>
        private LogImport _logImport;

        public MainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The tests look up controls by Name with Controls.Find (listBoxFiles, radioScript,
        /// textBoxScriptFile, labelStatus and the wizard's buttonNext), so renaming one of them
        /// breaks the tests.
        /// </summary>
        private void InitializeComponent()
        {
            _wizard = new Wizard();
            _pageFiles = new WizardPage();
            _pageDestination = new WizardPage();
            _pageImport = new WizardPage();

            Add(_pageFiles, new Label(), "", "Log files in NCSA common log format:", 10, 10, 400);
            _listBoxFiles = Add(_pageFiles, new ListBox(), "listBoxFiles", "", 10, 35, 330);
            _listBoxFiles.Height = 200;
            Add(_pageFiles, new Button(), "buttonAdd", "Add...", 350, 35, 80).Click += new EventHandler(buttonAdd_Click);
            Add(_pageFiles, new Button(), "buttonRemove", "Remove", 350, 65, 80).Click += new EventHandler(buttonRemove_Click);

            _radioSQLServer = Add(_pageDestination, new RadioButton(), "radioSQLServer", "SQL Server", 10, 8, 130);
            _radioSQLServer.Checked = true;
            Add(_pageDestination, new Label(), "", "Server:", 30, 35, 100);
            _textBoxServer = Add(_pageDestination, new TextBox(), "textBoxServer", "", 140, 32, 200);
            Add(_pageDestination, new Label(), "", "Database:", 30, 60, 100);
            _textBoxDatabase = Add(_pageDestination, new TextBox(), "textBoxDatabase", "", 140, 57, 200);
            Add(_pageDestination, new Label(), "", "Authentication:", 30, 85, 100);
            _comboBoxAuth = Add(_pageDestination, new ComboBox(), "comboBoxAuth", "", 140, 82, 200);
            _comboBoxAuth.DropDownStyle = ComboBoxStyle.DropDownList;
            // the items follow the order of SQLServerAuthMode
            _comboBoxAuth.Items.AddRange(new object[] { "Windows authentication", "SQL Server authentication" });
            _comboBoxAuth.SelectedIndex = 0;
            Add(_pageDestination, new Label(), "", "User name:", 30, 110, 100);
            _textBoxUserName = Add(_pageDestination, new TextBox(), "textBoxUserName", "", 140, 107, 200);
            Add(_pageDestination, new Label(), "", "Password:", 30, 135, 100);
            _textBoxPassword = Add(_pageDestination, new TextBox(), "textBoxPassword", "", 140, 132, 200);
            _textBoxPassword.PasswordChar = '*';
            _radioMDB = Add(_pageDestination, new RadioButton(), "radioMDB", "Access file:", 10, 158, 130);
            _textBoxMDBFile = Add(_pageDestination, new TextBox(), "textBoxMDBFile", "", 140, 160, 200);
            Add(_pageDestination, new Button(), "buttonBrowseMDB", "Browse...", 350, 158, 80).Click += new EventHandler(buttonBrowseMDB_Click);
            _radioScript = Add(_pageDestination, new RadioButton(), "radioScript", "SQL script:", 10, 185, 130);
            _textBoxScriptFile = Add(_pageDestination, new TextBox(), "textBoxScriptFile", "", 140, 187, 200);
            Add(_pageDestination, new Button(), "buttonBrowseScript", "Browse...", 350, 185, 80).Click += new EventHandler(buttonBrowseScript_Click);
            Add(_pageDestination, new Label(), "", "Table name:", 10, 217, 120);
            _textBoxTableName = Add(_pageDestination, new TextBox(), "textBoxTableName", "Log", 140, 214, 200);
            _checkBoxOneTable = Add(_pageDestination, new CheckBox(), "checkBoxOneTable", "Put all files in one table", 140, 240, 250);
            _checkBoxOneTable.Checked = true;

            InfoContainer infoContainer = Add(_pageImport, new InfoContainer(), "infoContainer", "", 10, 10, 420);
            infoContainer.Height = 40;
            _labelStatus = Add(infoContainer, new Label(), "labelStatus", "", 5, 10, 400);
            Add(_pageImport, new Label(), "", "Current file:", 10, 70, 100);
            _progressBarFile = Add(_pageImport, new ProgressBar(), "progressBarFile", "", 120, 67, 310);
            Add(_pageImport, new Label(), "", "All files:", 10, 100, 100);
            _progressBarOverall = Add(_pageImport, new ProgressBar(), "progressBarOverall", "", 120, 97, 310);
            _pageImport.ShowFromNext += new EventHandler(pageImport_ShowFromNext);

            _wizard.Pages.AddRange(new WizardPage[] { _pageFiles, _pageDestination, _pageImport });
            _wizard.Controls.AddRange(new Control[] { _pageFiles, _pageDestination, _pageImport });
            _wizard.Dock = DockStyle.Fill;
            _wizard.Cancel += new EventHandler(wizard_Cancel);
            _wizard.Finish += new EventHandler(wizard_Finish);
            ClientSize = new Size(440, 310);
            Controls.Add(_wizard);
            Text = "Log2SQL";
        }

        /// <summary>
        /// Places a control on a page and returns it.
        /// </summary>
        private T Add<T>(Control parent, T control, string name, string text, int x, int y, int width) where T : Control
        {
            control.Name = name;
            control.Text = text;
            // SetBounds keeps the control's default height, so callers that need another height
            // set it after Add returns, as for the list box and the info container.
            control.SetBounds(x, y, width, control.Height);
            parent.Controls.Add(control);
            return control;
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = true;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // AddRange appends, so a file that is chosen again is listed a second time.
                _listBoxFiles.Items.AddRange(dialog.FileNames);
            }
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, so Remove with no selection does
            // nothing.
            if (_listBoxFiles.SelectedIndex >= 0)
            {
                _listBoxFiles.Items.RemoveAt(_listBoxFiles.SelectedIndex);
            }
        }

        private void buttonBrowseMDB_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Access files (*.mdb)|*.mdb";
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                _textBoxMDBFile.Text = dialog.FileName;
            }
        }

        private void buttonBrowseScript_Click(object sender, EventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "SQL scripts (*.sql)|*.sql";
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                _textBoxScriptFile.Text = dialog.FileName;
            }
        }

        private void pageImport_ShowFromNext(object sender, EventArgs e)
        {
            string[] filenames = new string[_listBoxFiles.Items.Count];
            _listBoxFiles.Items.CopyTo(filenames, 0);

            _logImport = new NCSALogImport();
            // The radio buttons share one page, so at most one is checked. For example,
            // radioScript checked gives GenerateScript, and when neither radioMDB nor radioScript
            // is checked the mode is SQLImport.
            _logImport.LogImportMode = _radioMDB.Checked ? ImportMode.MDBImport : _radioScript.Checked ? ImportMode.GenerateScript : ImportMode.SQLImport;
            _logImport.SQLServerName = _textBoxServer.Text;
            _logImport.DatabaseName = _textBoxDatabase.Text;
            // SelectedIndex 1, the SQL Server authentication item, casts to SQLAuthentication.
            _logImport.SQLAuthMode = (SQLServerAuthMode)_comboBoxAuth.SelectedIndex;
            _logImport.SQLUserName = _textBoxUserName.Text;
            _logImport.SQLPassword = _textBoxPassword.Text;
            _logImport.MDBFilePath = _textBoxMDBFile.Text;
            _logImport.SQLScriptPath = _textBoxScriptFile.Text;
            _logImport.DesiredTableName = _textBoxTableName.Text;
            _logImport.PutAllInOneTable = _checkBoxOneTable.Checked;
            _logImport.UpdateCurrFileProgress = new LogImport.UpdateCurrFileProgressDelegate(UpdateCurrFileProgress);
            _logImport.UpdateOverallProgress = new LogImport.UpdateOverallProgressDelegate(UpdateOverallProgress);

            _progressBarFile.Value = 0;
            _progressBarOverall.Value = 0;
            _labelStatus.Text = "Importing...";
            // Back and Next stay off while the import runs, so that no second import starts
            _wizard.BackEnabled = false;
            _wizard.NextEnabled = false;
            // Import blocks this thread, so Refresh paints the reset bars and the status text now
            // rather than after the import.
            Refresh();
            int count = _logImport.Import(filenames);
            // _logImport is cleared once Import returns, so a later Cancel closes the form instead
            // of calling Abort.
            _logImport = null;
            _wizard.BackEnabled = true;
            _wizard.NextEnabled = true;
            _labelStatus.Text = count + " lines imported.";
        }

        private void UpdateCurrFileProgress(byte currValue)
        {
            _progressBarFile.Value = currValue;
        }

        private void UpdateOverallProgress(byte currValue)
        {
            _progressBarOverall.Value = currValue;
        }

        private void wizard_Cancel(object sender, EventArgs e)
        {
            if (_logImport != null)
            {
                _logImport.Abort();
            }
            else
            {
                Close();
            }
        }

        private void wizard_Finish(object sender, EventArgs e)
        {
            Close();
        }
    }
}
