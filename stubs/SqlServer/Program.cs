// Stands in for Microsoft SQL Server, which can't be had here. It speaks just the TDS messages
// that Mono's SqlClient sends for Open and ExecuteNonQuery (prelogin, SQL Server login, SQL
// batch) on 127.0.0.1, and runs each batch in SQLite, one file NAME.db per database name.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServer
{
    public class Program
    {
        /// <summary>
        /// Listens on the port that the argument names, 1433 by default, until the process ends.
        /// </summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
            Start(port);
            Console.WriteLine("Listening on 127.0.0.1," + port);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Starts listening, and serves each connection on a thread of its own.
        /// </summary>
        public static void Start(int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Thread thread = new Thread(delegate ()
            {
                while (true)
                {
                    Thread client = new Thread(new ParameterizedThreadStart(Serve));
                    client.IsBackground = true;
                    client.Start(listener.AcceptTcpClient());
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        private static void Serve(object state)
        {
            TcpClient client = (TcpClient)state;
            Stream stream = client.GetStream();
            SqliteConnection db = null;
            try
            {
                byte type;
                byte[] message;
                while ((message = ReadMessage(stream, out type)) != null)
                {
                    MemoryStream reply = new MemoryStream();
                    BinaryWriter writer = new BinaryWriter(reply, Encoding.Unicode);
                    if (type == 0x12)
                    {
                        // PRELOGIN: VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS
                        writer.Write(new byte[] { 0, 0, 26, 0, 6, 1, 0, 32, 0, 1, 2, 0, 33, 0, 1, 3, 0, 34, 0, 0, 4, 0, 34, 0, 1, 0xFF, 10, 0, 0, 0, 0, 0, 2, 0, 0 });
                    }
                    else if (type == 0x10)
                    {
                        // Only the database name is read from the login message, and the user name
                        // and password are never checked. SQL Server, by contrast, refuses a login
                        // with wrong credentials.
                        string database = Encoding.Unicode.GetString(message, BitConverter.ToUInt16(message, 68), 2 * BitConverter.ToUInt16(message, 70));
                        // SQLite creates NAME.db if it does not exist yet, so every database name
                        // is accepted. SQL Server would refuse a login to a database that is not
                        // there.
                        db = new SqliteConnection("Data Source=" + database + ".db");
                        db.Open();
                        string name = "SqlServer stand-in";
                        writer.Write((byte)0xAD);
                        writer.Write((ushort)(10 + 2 * name.Length));
                        writer.Write(new byte[] { 1, 0x74, 0, 0, 4, (byte)name.Length });
                        writer.Write(name.ToCharArray());
                        writer.Write(new byte[] { 10, 0, 0, 0 });
                        WriteDone(writer, 0, 0);
                    }
                    else if (type == 0x01)
                    {
                        // the ALL_HEADERS block comes first, its length in its first four bytes
                        int headersLength = BitConverter.ToInt32(message, 0);
                        SqliteCommand command = db.CreateCommand();
                        command.CommandText = Encoding.Unicode.GetString(message, headersLength, message.Length - headersLength);
                        try
                        {
                            WriteDone(writer, 0x10, command.ExecuteNonQuery());
                        }
                        catch (SqliteException e)
                        {
                            WriteError(writer, e.Message);
                        }
                    }
                    writer.Flush();
                    WritePacket(stream, reply.ToArray());
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                if (db != null)
                {
                    db.Close();
                }
                client.Close();
            }
        }

        /// <summary>
        /// Reads the packets of one message and returns their data, or null when the client has
        /// closed the connection.
        /// </summary>
        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!ReadFully(stream, header))
                {
                    return null;
                }
                type = header[0];
                byte[] data = new byte[(header[2] << 8 | header[3]) - 8];
                if (!ReadFully(stream, data))
                {
                    return null;
                }
                message.Write(data, 0, data.Length);
            }
            while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        private static bool ReadFully(Stream stream, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n == 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }

        private static void WritePacket(Stream stream, byte[] data)
        {
            int length = data.Length + 8;
            stream.Write(new byte[] { 0x04, 0x01, (byte)(length >> 8), (byte)length, 0, 0, 1, 0 }, 0, 8);
            stream.Write(data, 0, data.Length);
        }

        private static void WriteDone(BinaryWriter writer, ushort status, long rowCount)
        {
            writer.Write((byte)0xFD);
            writer.Write(status);
            writer.Write((ushort)0);
            writer.Write(rowCount);
        }

        private static void WriteError(BinaryWriter writer, string message)
        {
            string server = "SqlServer";
            writer.Write((byte)0xAA);
            writer.Write((ushort)(14 + 2 * message.Length + 2 * server.Length));
            // Every SQLite failure is reported with the same fixed number and fields, whatever
            // went wrong. SQL Server, by contrast, sends a number that identifies each error.
            writer.Write(50000);
            writer.Write((byte)1);
            writer.Write((byte)16);
            writer.Write((ushort)message.Length);
            writer.Write(message.ToCharArray());
            writer.Write((byte)server.Length);
            writer.Write(server.ToCharArray());
            writer.Write((byte)0);
            writer.Write(1);
            WriteDone(writer, 0x02, 0);
        }
    }
}
