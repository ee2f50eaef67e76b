/*
 * Imports text log files line by line into a SQL Server database, an Access .mdb file or a
 * generated SQL script, depending on the import mode. Import calls Init to open the output, then
 * reads each file and hands every line to the virtual ProcessLine. It reports per-file and overall
 * progress through the two delegate fields. An override of ProcessLine can use SQLCreateTable and
 * SQLInsertValues, which either run the statement on the shared command or write it to the script.
 * The _isAborted flag, set by Abort or after an error the user chooses to stop on, makes Import
 * close the output and return early.
 */
using System;
using System.Windows.Forms;
using System.Data.Common;
using System.IO;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace Log2SQL
{
    public class LogImport
    {
        // fileds and properties

        public delegate void UpdateCurrFileProgressDelegate(byte currValue);
        /// <summary>
        /// Both progress values are percentages from 0 to 100, passed as a byte.
        /// </summary>
        public delegate void UpdateOverallProgressDelegate(byte currValue);

        private bool _putAllInOneTable = true;

        private string _sqlServerName = "";

        private string _databaseName = "";

        protected string _tableNameToWriteTo = "";

        private string _desiredTableName = "";

        private string _sqlPassword = "";

        protected ImportMode _logImportMode = ImportMode.SQLImport;

        private string _sqlUserName = "";

        private SQLServerAuthMode _sqlAuthMode = SQLServerAuthMode.WindowsAuthentication;

        /// <summary>
        /// Read before every line in Import; once true, Import closes the output and returns the
        /// count so far.
        /// </summary>
        protected bool _isAborted;

        /// <summary>
        /// Reset for each file by InitNewFile; while false, a failing line is treated as a failed
        /// table setup and stops the import.
        /// </summary>
        protected bool _isTableCreated;

        /// <summary>
        /// _cn and _cmd exist only after Init has run in the SQLImport or MDBImport modes, and _cmd
        /// is bound to _cn.
        /// </summary>
        protected DbConnection _cn;

        protected DbCommand _cmd;

        private string _sqlScriptPath;

        /// <summary>
        /// Open only in GenerateScript mode, from Init until Import closes it.
        /// </summary>
        private StreamWriter _scriptStreamWriter;

        private string _mdbFilePath;

        public UpdateOverallProgressDelegate UpdateOverallProgress;

        public UpdateCurrFileProgressDelegate UpdateCurrFileProgress;

        public bool PutAllInOneTable
        {
            get { return _putAllInOneTable; }
            set { _putAllInOneTable = value; }
        }


        public string SQLServerName
        {
            get { return _sqlServerName; }
            set { _sqlServerName = value; }
        }

        public string DatabaseName
        {
            get { return _databaseName; }
            set { _databaseName = value; }
        }

        public string DesiredTableName
        {
            get { return _desiredTableName; }
            set { _desiredTableName = value; }
        }

        public string SQLPassword
        {
            get { return _sqlPassword; }
            set { _sqlPassword = value; }
        }

        public ImportMode LogImportMode
        {
            get { return _logImportMode; }
            set { _logImportMode = value; }
        }

        public string SQLScriptPath
        {
            get { return _sqlScriptPath; }
            set { _sqlScriptPath = value; }
        }

        public string MDBFilePath
        {
            get { return _mdbFilePath; }
            set { _mdbFilePath = value; }
        }

        public string SQLUserName
        {
            get { return _sqlUserName; }
            set { _sqlUserName = value; }
        }

        public SQLServerAuthMode SQLAuthMode
        {
            get { return _sqlAuthMode; }
            set { _sqlAuthMode = value; }
        }



        //constructor

        public LogImport()
        {
        }

        //methods

        public void Abort()
        {
            _isAborted = true;
        }

        private void Init()
        {
            _isAborted = false;
            // Init must run before any statement helper, since it creates the script writer or the
            // connection and command they use. An existing script file is deleted first, so each
            // run starts a new script.
            if (_logImportMode == ImportMode.GenerateScript)
            {
                if (File.Exists(_sqlScriptPath))
                {
                    File.Delete(_sqlScriptPath);
                }
                _scriptStreamWriter = File.CreateText(_sqlScriptPath);
            }
            else if (_logImportMode == ImportMode.SQLImport)
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                // Null server, database, user or password values become empty strings; Windows
                // authentication ignores the user name and password.
                builder.DataSource = _sqlServerName ?? "";
                builder.InitialCatalog = _databaseName ?? "";
                if (_sqlAuthMode == SQLServerAuthMode.SQLAuthentication)
                {
                    builder.UserID = _sqlUserName ?? "";
                    builder.Password = _sqlPassword ?? "";
                }
                else
                {
                    builder.IntegratedSecurity = true;
                }
                _cn = new SqlConnection(builder.ConnectionString);
                _cmd = new SqlCommand();
                _cmd.Connection = _cn;
            }
            else if (_logImportMode == ImportMode.MDBImport)
            {
                OleDbConnectionStringBuilder builder = new OleDbConnectionStringBuilder();
                // The Jet OLE DB provider opens the .mdb file named by MDBFilePath.
                builder.Provider = "Microsoft.Jet.OLEDB.4.0";
                builder.DataSource = _mdbFilePath ?? "";

                _cn = new OleDbConnection(builder.ConnectionString);
                _cmd = new OleDbCommand();
                _cmd.Connection = _cn;
            }
        }

        protected void SQLCreateTable(string tableName, string[] fields)
        {
            // Every column is varchar(255). The table and field names are bracket-quoted with "]"
            // doubled, so a field a]b becomes [a]]b].
            string cmdTxt = "CREATE TABLE [" + tableName.Replace("]", "]]") + "] ( ";
            foreach (string f in fields)
            {
                cmdTxt += "[" + f.Replace("]", "]]") + "] varchar(255), ";
            }
            // Drops the ", " left after the last column before closing the list.
            cmdTxt = cmdTxt.Substring(0, cmdTxt.Length - 2);
            cmdTxt += ")";

            if (_logImportMode == ImportMode.SQLImport || _logImportMode == ImportMode.MDBImport) 
            {
                _cmd.CommandText = cmdTxt;
                _cmd.ExecuteNonQuery();
            }
            else
            {
                // In script mode the statement is only written, set off by blank lines.
                _scriptStreamWriter.WriteLine();
                _scriptStreamWriter.WriteLine(cmdTxt);
                _scriptStreamWriter.WriteLine();
            }
        }

        protected void SQLInsertValues(string tableName, string[] values)
        {
            string strTemp;
            // No column list is given, so the values must come in the same order and number as the
            // table's columns.
            string cmdTxt = "INSERT INTO [" + tableName.Replace("]", "]]") + "] VALUES (";
            foreach (string value in values)
            {
                // The value is trimmed and cut to 255 characters to fit the varchar(255) columns,
                // then its quotes are doubled. A 300-character value keeps only its first 255.
                strTemp = value.Trim();
                if (strTemp.Length >255)
                {
                    strTemp = strTemp.Substring(0, 255);
                }
                cmdTxt += "'" + strTemp.Replace("'", "''") + "', ";
            }
            cmdTxt = cmdTxt.Substring(0, cmdTxt.Length - 2);
            cmdTxt += ")";
            // Script mode writes one INSERT per line of the script.
            if (_logImportMode == ImportMode.SQLImport || _logImportMode == ImportMode.MDBImport) 
            {
                _cmd.CommandText = cmdTxt;
                _cmd.ExecuteNonQuery();
            }
            else
            {
                _scriptStreamWriter.WriteLine(cmdTxt);
            }
        }

        public int Import(string[] filenames)
        {
            Init();

            int totalCount = 0;
            int importedCount = 0;
            int currFile=0;
            
            if (_logImportMode == ImportMode.SQLImport || _logImportMode == ImportMode.MDBImport) 
            {
                try
                {
                    // A trial open and close reports a bad connection once and returns 0 before
                    // any file is read; the connection is then reopened and kept open for the
                    // whole run.
                    _cn.Open();
                    _cn.Close();
                }
                catch (Exception e)
                {
                    MessageBox.Show("Could not open a database connection.\r\n" + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return 0;
                }

                _cn.Open();
            }

            foreach (string fname in filenames)
            {
                StreamReader sr = File.OpenText(fname);
                Int64 fileLen = sr.BaseStream.Length;
                // Passes true only for the first file; see InitNewFile.
                InitNewFile(currFile==0);

                // With one table, every file writes to DesiredTableName; otherwise the file index
                // is appended, so "Logs" gives "Logs0", "Logs1" and so on.
                if (_putAllInOneTable)
                {
                    _tableNameToWriteTo = _desiredTableName;
                }
                else
                {
                    _tableNameToWriteTo = _desiredTableName + currFile;
                }

                // An empty file never enters this loop, so fileLen is never zero in the division
                // below.
                while (sr.Peek() >=0)
                {
                    if (_isAborted)
                    {
                        sr.Close();
                        if (_logImportMode == ImportMode.SQLImport || _logImportMode == ImportMode.MDBImport)
                        {
                            _cn.Close();
                        }
                        else
                        {
                            _scriptStreamWriter.Close();
                        }
                        return importedCount;
                    }
                    string line = sr.ReadLine();
                    Int64 currFilePos = sr.BaseStream.Position;

                    if (UpdateCurrFileProgress != null)
                    {
                        // The stream position after the read, as a percentage of the file length:
                        // 250 of 1000 bytes gives 25.
                        byte val = (byte)((100 * currFilePos) / fileLen);
                        UpdateCurrFileProgress(val);
                    }

                    // totalCount runs across all files, so the line number in the error message
                    // counts from the first file; importedCount counts only lines that ProcessLine
                    // handled without throwing.
                    totalCount++;
                    try
                    {
                        ProcessLine(line);
                        importedCount++;
                    }
                    catch (Exception e)
                    {
                        if (!_isTableCreated) //if we failed to create a table we better break
                        {
                            MessageBox.Show("Error initializinf log file", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            Abort();
                        }
                        else
                        {
                            if (MessageBox.Show("Error processing line " + totalCount + ". Corrupt log file or wrong format.\r\n\r\nError message:" + e.Message + "\r\n\r\nClick Cancel to go the next line or OK to abort", "Error", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
                            {
                                Abort();
                            }
                        }
                    }

                    // Lets the UI handle pending events, such as a call to Abort, between lines.
                    System.Windows.Forms.Application.DoEvents();
                }

                currFile++;

                sr.Close();

                if (UpdateOverallProgress != null)
                {
                    // 100 * currFile / filenames.Length is integer division, so 1 of 3 files
                    // reports 33.
                    byte val = (byte)(100 * currFile / filenames.Length);
                    UpdateOverallProgress(val);
                }
            }
            if (_logImportMode == ImportMode.SQLImport || _logImportMode == ImportMode.MDBImport)
            {
                _cn.Close();
            }
            else
            {
                _scriptStreamWriter.Close();
            }
            
            return importedCount;
        }

        /// <summary>
        /// The base version does nothing, so a plain LogImport counts every line as imported
        /// without writing anything.
        /// </summary>
        protected virtual void ProcessLine(string line)
        {
        }

        private void InitNewFile(bool isFirstFile)
        {
            // The first file always starts without a table; later files reuse the shared table
            // when all go into one, and need a new one otherwise.
            if (isFirstFile)
            {
                _isTableCreated = false;
            }
            else
            {
                _isTableCreated = _putAllInOneTable;
            }
        }
    }
}
