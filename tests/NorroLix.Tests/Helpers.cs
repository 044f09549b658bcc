/*
 * Gives the tests a shared SQL Server database and a way to write spreadsheet files for the code
 * under test to read. Db runs each SQL text on a fresh connection. Rows and Row return query
 * results as dictionaries keyed by column name. Sheet builds a minimal .xlsx package by hand: one
 * sheet of inline strings, numbers and dates, plus the content-type, relationship and style parts
 * that point to it. Because Db sets the invariant culture in its static constructor, a test must
 * touch Db, usually through Clear, before it parses any sheet dates.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Text;
using Xunit;

// The tests share one database, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorroLix.Tests
{
    /// <summary>The database behind the SQL Server stand-in that stubs/start runs.</summary>
    static class Db
    {
        /// <summary>
        /// NORROLIX_CONN wins when it is set; otherwise the tests use the norrolix database on a
        /// local server at port 1433.
        /// </summary>
        public static readonly string Conn = Environment.GetEnvironmentVariable("NORROLIX_CONN")
            ?? "Data Source=127.0.0.1,1433;Initial Catalog=norrolix;User ID=sa;Password=stand-in";

        /// <summary>
        /// The static constructor runs before the first use of any Db member, so the culture is set
        /// before any test that starts by calling Clear.
        /// </summary>
        static Db()
        {
            // The sheets' text dates below are written month first, as the invariant culture reads them.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            // The default only covers threads started later, so the thread already running needs
            // its own setting.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        public static void Clear()
        {
            // All eleven tables are emptied in one batch, including the DmDt, DmVt and DmTk
            // look-ups, so each test seeds its own reference rows after this call.
            Exec("DELETE FROM DmDt; DELETE FROM DmVt; DELETE FROM DmTk; DELETE FROM Cdk; DELETE FROM CdNTXT; "
                + "DELETE FROM Ctk; DELETE FROM Ctk0; DELETE FROM Ctv; DELETE FROM Ctv0; DELETE FROM CtVAT; DELETE FROM SoCai");
        }

        public static void Exec(string sql)
        {
            // Each call opens its own connection and closes it at the end of the using block, so
            // no session state carries from one call to the next.
            using (var conn = new SqlConnection(Conn))
            {
                conn.Open();
                // The text can hold several statements, which run as one batch; the affected-row
                // count is ignored.
                new SqlCommand(sql, conn).ExecuteNonQuery();
            }
        }

        /// <summary>Each row as column name to value, NULL as null.</summary>
        public static List<Dictionary<string, object>> Rows(string sql)
        {
            var rows = new List<Dictionary<string, object>>();
            using (var conn = new SqlConnection(Conn))
            {
                conn.Open();
                using (var reader = new SqlCommand(sql, conn).ExecuteReader())
                {
                    // ToDictionary keys each row by column name, so a query that returns two
                    // columns with the same name throws; DBNull becomes null so tests can compare
                    // against null directly.
                    while (reader.Read())
                        rows.Add(Enumerable.Range(0, reader.FieldCount)
                            .ToDictionary(reader.GetName, i => reader.IsDBNull(i) ? null : reader.GetValue(i)));
                }
            }
            return rows;
        }

        public static Dictionary<string, object> Row(string sql)
        {
            // Assert.Single fails the test when the query returns no rows or more than one.
            return Assert.Single(Rows(sql));
        }
    }

    /// <summary>Writes a one-sheet .xlsx workbook (sheet "telvimex"): a header row, then the rows.</summary>
    static class Sheet
    {
        public static string Xlsx(string[] headers, params object[][] rows)
        {
            // A new GUID name gives each call its own file in the temp folder.
            return Write(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx"), headers, rows);
        }

        public static string Write(string path, string[] headers, params object[][] rows)
        {
            const string main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
            const string rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            const string pkg = "http://schemas.openxmlformats.org/package/2006/relationships";
            var data = new StringBuilder();
            // The headers are put in front of the data, so they become row 1 and the data starts
            // at row 2.
            var all = new[] { headers.Cast<object>().ToArray() }.Concat(rows).ToArray();
            for (int r = 0; r < all.Length; r++)
            {
                data.Append("<row r=\"" + (r + 1) + "\">");
                for (int c = 0; c < all[r].Length; c++)
                {
                    // The cell reference is the column letters plus the 1-based row number: c = 0
                    // on the header row gives "A1", and c = 27 on the first data row gives "AB2".
                    // The single "A" prefix is correct only for the first 52 columns.
                    string at = " r=\"" + (c < 26 ? "" : "A") + (char)('A' + c % 26) + (r + 1) + "\"";
                    object v = all[r][c];
                    // Strings are written inline with XML escaping. A DateTime is written as its
                    // OLE Automation serial (3 July 2020 gives 44015) with style 1, so a reader
                    // sees a date. Other values are written as invariant-culture text, and a null
                    // writes no cell at all, which leaves that cell blank.
                    if (v is string)
                        data.Append("<c" + at + " t=\"inlineStr\"><is><t>" + SecurityElement.Escape((string)v) + "</t></is></c>");
                    else if (v is DateTime)
                        data.Append("<c" + at + " s=\"1\"><v>" + ((DateTime)v).ToOADate().ToString(CultureInfo.InvariantCulture) + "</v></c>");
                    else if (v != null)
                        data.Append("<c" + at + "><v>" + Convert.ToString(v, CultureInfo.InvariantCulture) + "</v></c>");
                }
                data.Append("</row>");
            }
            // Create mode makes a new archive, so writing to a path that already exists fails.
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                // The content-type part declares the workbook, sheet and style parts by name;
                // readers locate the parts through it.
                Entry(zip, "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">"
                    + "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>"
                    + "<Default Extension=\"xml\" ContentType=\"application/xml\"/>"
                    + "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/>"
                    + "<Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/>"
                    + "<Override PartName=\"/xl/styles.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml\"/></Types>");
                Entry(zip, "_rels/.rels", "<Relationships xmlns=\"" + pkg + "\"><Relationship Id=\"rId1\" Type=\"" + rel
                    + "/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
                // The one sheet is named telvimex, and rId1 resolves through
                // xl/_rels/workbook.xml.rels to worksheets/sheet1.xml.
                Entry(zip, "xl/workbook.xml", "<workbook xmlns=\"" + main + "\" xmlns:r=\"" + rel + "\"><sheets>"
                    + "<sheet name=\"telvimex\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
                Entry(zip, "xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"" + pkg + "\">"
                    + "<Relationship Id=\"rId1\" Type=\"" + rel + "/worksheet\" Target=\"worksheets/sheet1.xml\"/>"
                    + "<Relationship Id=\"rId2\" Type=\"" + rel + "/styles\" Target=\"styles.xml\"/></Relationships>");
                // Format index 0 is General and index 1 uses built-in number format 14, a short
                // date; the s="1" on DateTime cells refers to index 1.
                Entry(zip, "xl/styles.xml", "<styleSheet xmlns=\"" + main + "\"><cellXfs count=\"2\"><xf numFmtId=\"0\"/>"
                    + "<xf numFmtId=\"14\" applyNumberFormat=\"1\"/></cellXfs></styleSheet>");
                Entry(zip, "xl/worksheets/sheet1.xml", "<worksheet xmlns=\"" + main + "\"><sheetData>" + data + "</sheetData></worksheet>");
            }
            return path;
        }

        static void Entry(ZipArchive zip, string name, string xml)
        {
            // The encoding writes no byte-order mark, matching the UTF-8 declaration. Disposing
            // the writer also closes the entry stream, which finishes the entry before the next
            // one is created.
            using (var writer = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false)))
                writer.Write("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" + xml);
        }
    }
}
