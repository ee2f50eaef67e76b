/*
 * Parses each NCSA common log line into seven fields and inserts them as one row of an SQL table.
 * The first line handled also creates the table with matching column names, and a flag keeps later
 * lines to inserts only. Fields are cut from the front of the line in turn.
 */
using System;

namespace Log2SQL
{
    public class NCSALogImport : LogImport
    {
        public NCSALogImport()
        {

        }

        protected override void ProcessLine(string line)
        {
            base.ProcessLine(line);

            if (_isTableCreated == false)
            {
                string[] columnNames = { "host", "rfc931", "username", "request-date", "request", "statuscode", "bytes" };

                SQLCreateTable(_tableNameToWriteTo, columnNames);

                _isTableCreated = true;
            }

            string host = line.Substring(0, line.IndexOf(" "));
            line = line.Substring(host.Length + 1);
            string rfc931 = line.Substring(0, line.IndexOf(" "));
            line = line.Substring(rfc931.Length + 1);
            string username = line.Substring(0, line.IndexOf(" "));
            // the extra +2 to account for the []
            line = line.Substring(username.Length + 2);
            string date = line.Substring(0, line.IndexOf("]"));
            // the extra +3 to accound for the [] and the " after it
            line = line.Substring(date.Length + 3);

            // For a remainder of "GET / HTTP/1.0" 200 512, request is GET / HTTP/1.0, status is
            // 200 and bytes is 512.
            string request = line.Substring(0, line.IndexOf("\""));

            // the extra +2 to account for the "" and the space between them
            line = line.Substring(request.Length + 2);
            string statusCode = line.Substring(0, line.IndexOf(" "));
            // Everything after the status code's space becomes the byte count.
            string numBytes = line.Substring(line.IndexOf(" ") + 1);

            string[] values = { host, rfc931, username, date, request, statusCode, numBytes };
            
            SQLInsertValues(_tableNameToWriteTo, values);
        }

    }
}
