using System.IO;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Log2SQL.Tests
{
    public class LogImportTests
    {
        private const string Line1 = "127.0.0.1 - frank [10/Oct/2000:13:55:36 -0700] \"GET /apache_pb.gif HTTP/1.0\" 200 2326";
        private const string Line2 = "10.0.0.2 - - [11/Oct/2000:08:01:02 -0700] \"GET /a.html HTTP/1.0\" 404 0";

        private static string[] WriteLogs(params string[] contents)
        {
            string[] filenames = new string[contents.Length];
            for (int i = 0; i < contents.Length; i++)
            {
                // Each content string goes to a new temporary file, so file i holds contents[i]
                // and the returned paths keep that order.
                filenames[i] = Path.GetTempFileName();
                File.WriteAllText(filenames[i], contents[i]);
            }
            return filenames;
        }

        private static NCSALogImport ScriptImport(string scriptPath)
        {
            NCSALogImport import = new NCSALogImport();
            import.LogImportMode = ImportMode.GenerateScript;
            import.SQLScriptPath = scriptPath;
            import.DesiredTableName = "Log";
            return import;
        }

        [Fact]
        public void MainFormImportsIntoScript()
        {
            string script = Path.GetTempFileName();
            MainForm form = new MainForm();
            form.Show();
            ((ListBox)form.Controls.Find("listBoxFiles", true)[0]).Items.AddRange(WriteLogs(Line1 + "\n" + Line2 + "\n", Line2 + "\n" + Line1 + "\n"));
            Button next = (Button)form.Controls.Find("buttonNext", true)[0];
            // The first Next moves to the destination page. The second Next reaches the import
            // page, whose ShowFromNext handler runs the whole import before PerformClick returns,
            // so the label can be read right after it.
            next.PerformClick();
            ((RadioButton)form.Controls.Find("radioScript", true)[0]).Checked = true;
            form.Controls.Find("textBoxScriptFile", true)[0].Text = script;
            next.PerformClick();

            Assert.Equal("4 lines imported.", form.Controls.Find("labelStatus", true)[0].Text);
            string text = File.ReadAllText(script);
            // PutAllInOneTable stays checked as MainForm sets it, so both files go into one [Log]
            // table: one CREATE TABLE and 2 + 2 = 4 INSERTs.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(text, "CREATE TABLE \\[Log] "));
            Assert.Equal(4, System.Text.RegularExpressions.Regex.Matches(text, "INSERT INTO \\[Log] VALUES").Count);
            form.Close();
        }

        [Fact]
        public void ScriptHoldsFieldsInColumnOrderAndOneTablePerFile()
        {
            string script = Path.GetTempFileName();
            NCSALogImport import = ScriptImport(script);
            import.PutAllInOneTable = false;
            // The request is 300 characters: 254 x, a quote, then 45 x. The expected INSERT keeps
            // the 254 x and the quote, doubled to '', so the value is cut to 255 characters before
            // quotes are doubled.
            string longRequest = new string('x', 254) + "'" + new string('x', 45);

            Assert.Equal(2, import.Import(WriteLogs(Line1, "h o'brien u [d] \"" + longRequest + "\" 200 1")));

            string[] lines = File.ReadAllLines(script);
            Assert.Equal("CREATE TABLE [Log0] ( [host] varchar(255), [rfc931] varchar(255), [username] varchar(255), [request-date] varchar(255), [request] varchar(255), [statuscode] varchar(255), [bytes] varchar(255))", lines[1]);
            Assert.Equal("INSERT INTO [Log0] VALUES ('127.0.0.1', '-', 'frank', '10/Oct/2000:13:55:36 -0700', 'GET /apache_pb.gif HTTP/1.0', '200', '2326')", lines[3]);
            Assert.StartsWith("CREATE TABLE [Log1] (", lines[5]);
            Assert.Equal("INSERT INTO [Log1] VALUES ('h', 'o''brien', 'u', 'd', '" + new string('x', 254) + "''', '200', '1')", lines[7]);
        }

        [Fact]
        public void AbortFromProgressCallbackReturnsCountSoFar()
        {
            NCSALogImport import = ScriptImport(Path.GetTempFileName());
            import.UpdateCurrFileProgress = delegate (byte currValue) { import.Abort(); };

            // The test expects the Abort made in the first per-file progress callback to stop the
            // import after one of the three lines.
            Assert.Equal(1, import.Import(WriteLogs(Line1 + "\n" + Line2 + "\n" + Line1 + "\n")));
        }

        [Fact]
        public void SQLImportWritesEveryRowThroughTheStandIn()
        {
            SqlServer.Program.Start(14339);
            string database = Path.Combine(Path.GetTempPath(), "Log2SQLTest" + System.DateTime.Now.Ticks);
            NCSALogImport import = new NCSALogImport();
            import.SQLServerName = "127.0.0.1,14339";
            import.DatabaseName = database;
            import.SQLAuthMode = SQLServerAuthMode.SQLAuthentication;
            import.SQLUserName = "sa";
            import.SQLPassword = "any";
            import.DesiredTableName = "Log";

            // The first file holds two lines and the second holds one, making 3. The expected text
            // below lists the rows as Line1, Line2, Line2.
            Assert.Equal(3, import.Import(WriteLogs(Line1 + "\n" + Line2 + "\n", Line2 + "\n")));

            SqliteConnection db = new SqliteConnection("Data Source=" + database + ".db");
            db.Open();
            SqliteCommand command = db.CreateCommand();
            command.CommandText = "SELECT * FROM Log";
            SqliteDataReader reader = command.ExecuteReader();
            string rows = "";
            while (reader.Read())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    rows += reader.GetString(i) + "|";
                }
                rows += "\n";
            }
            db.Close();
            Assert.Equal("127.0.0.1|-|frank|10/Oct/2000:13:55:36 -0700|GET /apache_pb.gif HTTP/1.0|200|2326|\n10.0.0.2|-|-|11/Oct/2000:08:01:02 -0700|GET /a.html HTTP/1.0|404|0|\n10.0.0.2|-|-|11/Oct/2000:08:01:02 -0700|GET /a.html HTTP/1.0|404|0|\n", rows);
        }
    }
}
