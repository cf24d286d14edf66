/*
 * xUnit tests for the Melmevan core library, exercising its helpers through their public calls:
 * CSV, a DbAdapter on a MariaDB server, undo buffers and mememtoes, HTTP helpers against a local
 * HttpListener, a service controller, XML, zip and file utilities, encryption, rounding, versions,
 * logging, background tasks, progress steps, form state, sorters and font caches. xUnit builds a
 * fresh instance for each test, so each test gets its own temporary folder, made in the
 * constructor and deleted in Dispose, and P builds paths inside it. The database tests need a
 * server reachable through the MELMEVAN_DB_* environment variables, and they drop and recreate
 * their tables on each run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Melmevan;
using Melmevan.Db;
using Melmevan.Net;
using Melmevan.Service;
using Melmevan.Undo;
using MySqlConnector;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Dispose is called by xUnit after each test, which removes that test's folder.
    /// </summary>
    public class CoreTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives the Guid as 32 hex digits without hyphens, so parallel or repeated
        /// runs never share a folder.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "coretests_" + Guid.NewGuid().ToString("N"));

        public CoreTests() { Directory.CreateDirectory(_dir); }

        /// <summary>
        /// Errors are swallowed so that a file still held open by a test cannot turn cleanup into a
        /// failure.
        /// </summary>
        public void Dispose() { try { Directory.Delete(_dir, true); } catch { } }

        /// <summary>
        /// Joins _dir with the given parts, so P("out", "t.csv") gives _dir/out/t.csv; subfolders
        /// are not created here, so the writers called with such paths are expected to create them.
        /// </summary>
        private string P(params string[] parts) => Path.Combine(new[] { _dir }.Concat(parts).ToArray());

        #region CSV

        /// <summary>
        /// Name is matched by the header "NAME" and Quantity by its DbField name "qty", so the
        /// parser maps headers case-insensitively and prefers the field name over the property
        /// name.
        /// </summary>
        public class CsvItem
        {
            public string Name { get; set; }
            /// <summary>
            /// The column name "qty" is what the CSV header must say, while parse errors still
            /// report the property name Quantity.
            /// </summary>
            [DbField(DbValueType.Int, "qty")]
            public int Quantity { get; set; }
            public DateTime Day { get; set; }
        }

        [Fact]
        public void Csv_WrittenRowsReadBackWithQuotedSeparatorsQuotesAndLineBreaks()
        {
            // The cells hold a separator, doubled quotes, a line break and an empty cell, each
            // forcing a different quoting case in the writer.
            var rows = new List<List<string>> {
                new List<string> { "plain", "a,b", "say \"hi\"" },
                new List<string> { "two\nlines", "", "x" },
            };
            var file = new CsvFile(P("out", "t.csv"));
            // Disposing the writer flushes and closes the file before the reader opens it.
            using (var w = new CsvFileWriter(file))
                rows.ForEach(w.WriteRow);

            var reader = new CsvFileReader(file);
            var cols = new List<string>();
            var read = new List<List<string>>();
            while (reader.ReadRow(cols)) read.Add(new List<string>(cols));
            // Assert.Equal compares the nested lists element by element.
            Assert.Equal(rows, read);
        }

        [Fact]
        public void CsvParser_MapsByHeaderAndDbFieldNameAndCollectsErrors()
        {
            var parser = new CsvParser<CsvItem>();
            // The second row has "x" for qty and an empty Day: it is still returned, with Day left
            // at its default, and one error is collected for Quantity.
            var items = parser.Parse("NAME,qty,Day\r\n\"b,c\",3,2024-01-02\r\nbad,x,\r\n");
            Assert.Equal(2, items.Count);
            Assert.Equal("b,c", items[0].Name);
            Assert.Equal(3, items[0].Quantity);
            Assert.Equal(new DateTime(2024, 1, 2), items[0].Day);
            Assert.Equal(default(DateTime), items[1].Day);
            Assert.Single(parser.ParseErrors);
            Assert.Contains("Quantity", parser.ParseErrors[0]);
            // The same parser maps a second file by that file's own headers.
            var again = parser.Parse("qty,NAME\r\n4,z\r\n");
            // Column order is reversed here, so a parser that reused the first file's header
            // layout would put "4" into Name.
            Assert.Equal(("z", 4), (again[0].Name, again[0].Quantity));

            var pager = new CsvPageableParser<CsvItem>();
            // The first line holds the paging numbers (total 25, page index 2, 10 per page); the
            // header and data rows follow it.
            var page = pager.Parse("25,2,10\r\nName,qty\r\nk,1\r\nl,2\r\n");
            Assert.Equal(new[] { "k", "l" }, page.Select(i => i.Name));
            Assert.Equal((25, 2, 10), (pager.TotalCount, pager.PageIndex, pager.CountPerPage));
        }

        #endregion

        #region Database

        /// <summary>
        /// Maps DbItem to the table core_item; each DbField gives the column type and name.
        /// </summary>
        [DbTable("core_item")]
        public class DbItem
        {
            /// <summary>
            /// Insert fills this key back from the database, as the check that ids come out as 1,
            /// 2, 3 shows.
            /// </summary>
            [DbField(DbValueType.Int, "id", true)]
            public int Id { get; set; }
            [DbField(DbValueType.String, "name")]
            public string Name { get; set; }
            [DbField(DbValueType.Double, "price")]
            public double Price { get; set; }
        }

        /// <summary>
        /// Opens MariaDB connections from environment variables, falling back to local defaults
        /// when a variable is unset.
        /// </summary>
        private class MariaDbAdapter : DbAdapter
        {
            /// <summary>
            /// Returns def only when the variable is missing; an empty value is used as it stands.
            /// </summary>
            private static string Env(string name, string def) => Environment.GetEnvironmentVariable(name) ?? def;

            protected override DbConnection OpenDbcnn()
            {
                var cnn = new MySqlConnection(new MySqlConnectionStringBuilder {
                    Server = Env("MELMEVAN_DB_HOST", "127.0.0.1"),
                    Port = uint.Parse(Env("MELMEVAN_DB_PORT", "3306")),
                    UserID = Env("MELMEVAN_DB_USER", "melmevan"),
                    Password = Env("MELMEVAN_DB_PASSWORD", "melmevan"),
                    Database = Env("MELMEVAN_DB_NAME", "melmevan_test"),
                    // DbAdapter creates its commands without DbCommand.Transaction, as ADO.NET allows.
                    IgnoreCommandTransaction = true,
                }.ConnectionString);
                // OpenDbcnn hands back an open connection, so the adapter runs commands on it
                // directly.
                cnn.Open();
                return cnn;
            }
        }

        // Another connection adds a row to core_item between this adapter's insert and the
        // point where the key used to be read back as the column's maximum.
        private class RacedDbAdapter : MariaDbAdapter
        {
            /// <summary>
            /// Inserts a row named "other" through a second adapter before the base maximum is
            /// read, so that maximum belongs to that row; if Insert took its key from here, the
            /// later ReadOne by the inserted item's id would return "other" instead of "late".
            /// </summary>
            protected override int GetFieldMaxValue<T>(DbFieldAttribute fieldAttrib)
            {
                // The second adapter is disposed before returning, so its insert is made on its
                // own connection, apart from this adapter's.
                using (var other = new MariaDbAdapter()) other.ExecuteNonQuery("insert into core_item (name) values ('other')");
                return base.GetFieldMaxValue<T>(fieldAttrib);
            }
        }

        private class NameLike : ISelectCondition
        {
            private readonly string _pattern;
            public NameLike(string pattern) { _pattern = pattern; }
            public string GetConditionString() => "name like @pattern";
            /// <summary>
            /// The pattern is passed as a command parameter, not spliced into the SQL text, so
            /// wildcards such as % keep working and quotes in the value do not break the statement.
            /// </summary>
            public void AddDbParameters(DbCommand cmd)
            {
                var p = cmd.CreateParameter();
                p.ParameterName = "@pattern";
                p.Value = _pattern;
                cmd.Parameters.Add(p);
            }
        }

        [Fact]
        public void DbAdapter_CrudPagingTransactionsTablesAndVersionOnMariaDb()
        {
            using (var db = new MariaDbAdapter())
            {
                // Both tables are dropped first so that leftovers from an earlier run do not fail
                // the create; on a first run DropTable is expected not to throw for a missing
                // table.
                db.DropTable("core_item");
                db.DropTable("core_item_copy");
                // A fresh auto_increment table makes the first three inserts get ids 1, 2 and 3.
                db.ExecuteNonQuery("create table core_item (id int auto_increment primary key, name varchar(50), price double)");

                // Prices come from the index: apple 0.5, avocado 1.5, banana 2.5.
                var items = new[] { "apple", "avocado", "banana" }.Select((n, i) => new DbItem { Name = n, Price = i + 0.5 }).ToList();
                // Insert returns the affected row count, 1 for each item.
                items.ForEach(i => Assert.Equal(1, db.Insert(i)));
                Assert.Equal(new[] { 1, 2, 3 }, items.Select(i => i.Id));
                using (var raced = new RacedDbAdapter())
                {
                    var late = new DbItem { Name = "late" };
                    raced.Insert(late);
                    Assert.Equal("late", db.ReadOne<DbItem>(new FixSqlSelectCondition("id = " + late.Id)).Name);
                    // Removes "late" and "other" (ids above 3), so the later counts see only the
                    // three original rows.
                    db.ExecuteNonQuery("delete from core_item where id > 3");
                }

                Assert.Equal("avocado", db.ReadOne<DbItem>(new NameLike("av%")).Name);
                // "a%" matches apple and avocado; ordered id desc that is avocado, apple, and the
                // expected ["apple"] shows the first CountLimitation argument skips one row and
                // the second allows up to five.
                var page = db.ReadAll(new SearchOption<DbItem> { Cond = new NameLike("a%"), Order = "id desc", CountLimitation = new CountLimitation(1, 5) });
                Assert.Equal(new[] { "apple" }, page.Select(i => i.Name));
                Assert.Equal(2, db.Count<DbItem>(new NameLike("a%")));

                items[2].Price = 9.25;
                // Writes Price for the row matched by Id; the return value is the affected row
                // count.
                Assert.Equal(1, db.Update(items[2], "Price", "Id"));
                Assert.Equal(9.25, db.ReadOne<DbItem>(new FixSqlSelectCondition("id = 3")).Price);

                // The lambda deletes and then returns false, so DoTransaction rolls back and
                // reports false.
                Assert.False(db.DoTransaction(() => db.Delete(items[0], "Id") == 1 && false));
                // An exception thrown inside is caught: DoTransaction rolls back and returns false
                // instead of rethrowing.
                Assert.False(db.DoTransaction(() => { db.Delete(items[0], "Id"); throw new InvalidOperationException(); }));
                // Still three rows, proving that both deletes above were undone.
                Assert.Equal(3, db.Count<DbItem>());
                Assert.True(db.DoTransaction(() => db.Delete(items[0], "Id") == 1));
                Assert.Equal(2, db.Count<DbItem>());

                db.CreateLikeTable("core_item", "core_item_copy");
                // After apple is deleted, avocado (1.5) and banana (9.25) remain, so "price > 5"
                // copies only banana.
                db.CopyTableData("core_item", "core_item_copy", new FixSqlSelectCondition("price > 5"));
                Assert.Single(db.ReadCols("select name from core_item_copy"));
                Assert.Equal(2, db.DeleteAll<DbItem>());
                Assert.Equal(0, db.Count<DbItem>());
                db.DropTable("core_item_copy");

                db.DropTable("db_version");
                db.ExecuteNonQuery("create table db_version (major int, minor int, update_time timestamp)");
                // Rows are inserted out of order; (2, 1) must win over (2, 0) and (1, 9), so the
                // latest version is chosen by major, then minor.
                db.ExecuteNonQuery("insert into db_version values (1, 9, now()), (2, 1, now()), (2, 0, now())");
                var ver = db.GetLastDbVersion();
                Assert.Equal((2, 1), (ver.Major, ver.Minor));
                // Compare returns 0 when the stored version equals the given major and minor.
                Assert.Equal(0, ver.Compare(2, 1));
            }
        }

        #endregion

        #region Undo

        /// <summary>
        /// A target for snapshot tests: NotMememto keeps Cache out of a shot, the indexer adds an
        /// indexed property, and Child and Parent form a cycle.
        /// </summary>
        public class Part
        {
            public string Title { get; set; }
            public int Size { get; set; }
            /// <summary>
            /// Excluded from snapshots: after undoing a shot, Cache keeps the value set after the
            /// shot was taken.
            /// </summary>
            [NotMememto]
            public string Cache { get; set; }
            public string this[int i] { get => Title; set => Title = value; }
            public Part Child { get; set; }
            /// <summary>
            /// The child's Parent points back to its owner, so TakeShot must handle the cycle and
            /// still restore Child.Title.
            /// </summary>
            public Part Parent { get; set; }
        }

        [Fact]
        public void UndoBuffer_UndoesAndRedoesListDictPropertyShotAndBatchMememtoes()
        {
            var list = new List<string> { "a", "b" };
            var dict = new Dictionary<string, int> { ["x"] = 1 };
            var part = new Part { Title = "t1", Size = 1, Cache = "c1", Child = new Part { Title = "child1" } };
            part.Child.Parent = part;
            var buf = new UndoBuffer(10);
            var restored = new List<string>();

            // The list change is made first, then a mememto is pushed that records the finished
            // add; undoing it removes "c".
            list.Add("c");
            buf.Push(new ListAddedMememto<string>("add", "c", list));
            list.RemoveAt(0);
            // Records "a" as removed from index 0, so undoing puts it back at the front.
            buf.Push(new ListRemovedMememto<string>("del", "a", list, 0));
            // Created before the change; Add then records the key y, which undo removes again.
            var dictAdd = new DictAddDelMememto<string, int>(dict, false, "dict");
            dict["y"] = 2;
            dictAdd.Add("y", 2);
            buf.Push(dictAdd);
            // Captures Size (1) when constructed, before Size is set to 5; the handler logs each
            // Restored event by name.
            var propMem = new PropertyMememto(part, "Size", "size");
            propMem.Restored += (s, e) => restored.Add(e.Tag.Name);
            part.Size = 5;
            buf.Push(propMem);

            // The shot records Title, Size and Child as they stand now, before the batch's changes
            // are made below.
            var shot = MememtoUtil.TakeShot(part, "shot");
            var batch = new MememtoBatch("batch");
            batch.Add(shot);
            // An insert mememto recorded before the insert it describes; the batch undoes the shot
            // and this insert together.
            batch.Add(new ListInsertedMememto<string>("ins", "z", list, 0));
            part.Title = "t2";
            part.Cache = "c2";
            part.Child.Title = "child2";
            list.Insert(0, "z");
            buf.Push(batch);
            // UndoNames lists the newest first.
            Assert.Equal(new[] { "batch", "size", "dict", "del", "add" }, buf.UndoNames);

            buf.Undo();
            // Title and the child's title come back from the shot, but Cache stays "c2" because it
            // is excluded.
            Assert.Equal(("t1", "child1", "c2"), (part.Title, part.Child.Title, part.Cache));
            Assert.Equal(new[] { "b", "c" }, list);
            // Undo(4) steps back four times in one call: size, dict, del, add.
            buf.Undo(4);
            Assert.Equal(1, part.Size);
            Assert.Equal(new[] { "x" }, dict.Keys);
            Assert.Equal(new[] { "a", "b" }, list);
            Assert.False(buf.Undoable);
            // Restored fired once, for the size mememto only.
            Assert.Equal(new[] { "size" }, restored);

            // Redo(4) reapplies the same four steps, oldest first, and the size step raises
            // Restored again.
            buf.Redo(4);
            Assert.Equal(5, part.Size);
            Assert.Equal(2, dict["y"]);
            Assert.Equal(new[] { "b", "c" }, list);
            Assert.Equal(new[] { "size", "size" }, restored);
            buf.Redo();
            Assert.Equal(("t2", "child2"), (part.Title, part.Child.Title));
            Assert.Equal(new[] { "z", "b", "c" }, list);
            Assert.False(buf.Redoable);

            // Pushing after an undo discards the redo history, so nothing is redoable afterwards.
            buf.Push(new ListAddedMememto<string>("again", "z", list));
            buf.Undo();
            buf.Push(new ListAddedMememto<string>("new", "q", list));
            Assert.False(buf.Redoable);
        }

        #endregion

        #region HTTP

        [Fact]
        public void Xhr_GetPostUploadAndDownloadAgainstLocalListener()
        {
            var listener = new HttpListener();
            int port = 0;
            // Tries random ports; after a failed start the listener is replaced, because the
            // prefix already added would stay on it. The catch filter stops after five failures,
            // so a sixth error propagates.
            for (int tries = 0; ; tries++)
            {
                port = new Random().Next(20000, 60000);
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                try { listener.Start(); break; }
                catch (HttpListenerException) when (tries < 5) { listener = new HttpListener(); }
            }
            // An echo server: each reply body is "method path?query body", and the path /missing
            // gets status 404.
            var server = new Thread(() => {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    // GetContext throws once the listener is closed in finally, which ends the
                    // loop; IsBackground keeps the thread from holding the process open.
                    try { ctx = listener.GetContext(); } catch { return; }
                    string body;
                    using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
                    ctx.Response.StatusCode = ctx.Request.Url.AbsolutePath == "/missing" ? 404 : 200;
                    var bytes = Encoding.UTF8.GetBytes(ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery + " " + body);
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
            }) { IsBackground = true };
            server.Start();
            var url = "http://127.0.0.1:" + port + "/";
            // DefaultNetworkValiableHost is static shared state, so it is saved here and put back
            // in finally.
            var bak = Xhr.DefaultNetworkValiableHost;
            try
            {
                var xhr = new Xhr(Encoding.UTF8);
                // A GET has no body, so the echo ends with a trailing space.
                Assert.Equal("GET /get?q=1 ", xhr.DoGet(url + "get?q=1"));
                // The form encoding writes a space as %20, repeats the key for each list item and
                // follows every pair with '&'.
                Assert.Equal("POST /post a=x%20y&b=1&b=2&", xhr.DoPost(url + "post", new Dictionary<string, object> { ["a"] = "x y", ["b"] = new List<int> { 1, 2 } }));

                File.WriteAllText(P("up.txt"), "FILEBODY");
                // A multipart upload: the file part carries filename="up.txt" and its content, and
                // the form field k is its own part.
                var up = xhr.DoUpload(url + "up", new Dictionary<string, string> { ["f"] = P("up.txt") }, new Dictionary<string, object> { ["k"] = "v" });
                Assert.StartsWith("POST /up ", up);
                Assert.Contains("name=\"k\"\r\n\r\nv", up);
                Assert.Contains("filename=\"up.txt\"", up);
                Assert.Contains("FILEBODY", up);

                // The response body is written to a file in a folder that does not exist yet;
                // silent is passed as true for these calls.
                Assert.True(xhr.DownloadByGet(url + "dl", P("dl", "get.txt"), silent: true));
                Assert.Equal("GET /dl ", File.ReadAllText(P("dl", "get.txt")));
                Assert.True(xhr.DownloadByPost(url + "dl", new Dictionary<string, object> { ["n"] = 1 }, P("dl", "post.txt"), silent: true));
                Assert.Equal("POST /dl n=1&", File.ReadAllText(P("dl", "post.txt")));

                // Status 200 counts as available and 404 does not.
                Assert.True(Xhr.IsUrlAvailable(url + "ok"));
                Assert.False(Xhr.IsUrlAvailable(url + "missing"));
                Xhr.DefaultNetworkValiableHost = url;
                Assert.True(Xhr.IsNetworkAvailable());
                Assert.False(Xhr.IsNetworkAvailable(url + "missing"));
            }
            finally
            {
                Xhr.DefaultNetworkValiableHost = bak;
                listener.Close();
            }
        }

        #endregion

        #region Service

        [Fact]
        public void ServiceController_DrivesScExeAndReportsItsFailures()
        {
            // The stub file lives in the test folder; after uninstall it is expected to be empty.
            Environment.SetEnvironmentVariable("SC_STUB_FILE", P("services.txt"));
            // The service name has a space and BinPath has a space and quotes, so the controller
            // must quote both when it builds its command.
            var ctrl = new ServiceController { InstallOption = new ServiceInstallOption { Name = "Core Svc", BinPath = "/opt/svc \"x\"", Start = "auto" } };
            // Each operation succeeds once and throws ServiceException when repeated, as the
            // repeated calls that follow expect.
            ctrl.Install();
            Assert.Throws<ServiceException>(() => ctrl.Install());
            ctrl.Start();
            Assert.Throws<ServiceException>(() => ctrl.Start());
            ctrl.Stop();
            Assert.Throws<ServiceException>(() => ctrl.Stop());
            ctrl.Uninstall();
            var ex = Assert.Throws<ServiceException>(() => ctrl.Uninstall());
            // The failure message is the library's localized resource text, not a fixed string.
            Assert.Equal(Melmevan.Resource.ErrorFailedToDeleteService, ex.Message);
            Assert.Equal("", File.ReadAllText(P("services.txt")));
        }

        #endregion

        #region Files and data

        [Fact]
        public void XmlUtils_SavesAndLoadsLicenseDocThroughFileStringZipAndPasswordZip()
        {
            var doc = new LicenseDoc { Updated = 42 };
            // A trial licence with a deadline given in ticks.
            doc.Licenses.Add(new Melmevan.License("id1", "pc", "user") { No = "N-1", IsTrial = true, Deadline = new DateTime(2030, 1, 2).Ticks });
            Action<LicenseDoc> check = d => {
                Assert.Equal(42, d.Updated);
                var l = d.Licenses.Single();
                // NoWithTrialFlag appends "(試用)" for a trial licence, and DeadlineDate gives the
                // deadline as year-month-day text.
                Assert.Equal(("id1", "pc", "user", "N-1(試用)", "2030-01-02"), (l.Id, l.Pc, l.User, l.NoWithTrialFlag, l.DeadlineDate));
                Assert.False(l.Expired);
            };

            XmlUtils.SaveToXml(doc, P("x", "lic.xml"));
            check(XmlUtils.LoadFromPlainText<LicenseDoc>(P("x", "lic.xml")));
            check(XmlUtils.FromXml<LicenseDoc>(XmlUtils.SaveToString(doc)));
            XmlUtils.SaveToXmlZip(doc, "lic.xml", P("z", "lic.zip"));
            // Saved as "lic.xml" but read as "LIC.xml", so the entry lookup is expected to ignore
            // case.
            check(XmlUtils.LoadFromZip<LicenseDoc>(P("z", "lic.zip"), "LIC.xml"));
            XmlUtils.SaveToXmlPwdZip(doc, "lic.xml", P("p", "lic.zip"), "secret");
            check(XmlUtils.LoadFromXmlPwdZip<LicenseDoc>(P("p", "lic.zip"), "lic.xml", "secret"));
            // A wrong password must raise an error rather than return a document.
            Assert.ThrowsAny<Exception>(() => XmlUtils.LoadFromXmlPwdZip<LicenseDoc>(P("p", "lic.zip"), "lic.xml", "wrong"));

            File.WriteAllText(P("bad.xml"), "<LicenseDoc><");
            var ex = Assert.ThrowsAny<Exception>(() => XmlUtils.LoadFromPlainText<LicenseDoc>(P("bad.xml")));
            // The load error names the file that failed.
            Assert.Contains("bad.xml", ex.Message);
        }

        [Fact]
        public void IOUtils_ZipCopySyncNamesEncodingsAndBinaryFiles()
        {
            Directory.CreateDirectory(P("src", "sub"));
            File.WriteAllText(P("src", "a.txt"), "A");
            File.WriteAllText(P("src", "sub", "b.txt"), "B");

            IOUtils.ZipFolder(P("src"), P("zip", "s.zip"), true, "pw");
            // Unzipping with the same password brings back the nested folder sub with b.txt.
            IOUtils.UnzipToFolder(P("zip", "s.zip"), P("unzipped"), "pw");
            Assert.Equal("B", File.ReadAllText(P("unzipped", "sub", "b.txt")));

            IOUtils.CopyDir(P("src"), P("copy"), true, true);
            Assert.True(IOUtils.IsSameFile(P("src", "sub", "b.txt"), P("copy", "sub", "b.txt")));
            Directory.CreateDirectory(P("copy", "extra"));
            File.WriteAllText(P("copy", "old.txt"), "x");
            File.WriteAllText(P("src", "a.txt"), "A2");
            // After the sync, the extra folder and old.txt are gone from the copy and the changed
            // a.txt is copied again.
            IOUtils.SyncDir(P("src"), P("copy"), false);
            Assert.Equal(new[] { "a.txt" }, Directory.GetFiles(P("copy")).Select(Path.GetFileName));
            Assert.Equal(new[] { "sub" }, Directory.GetDirectories(P("copy")).Select(Path.GetFileName));
            Assert.Equal("A2", File.ReadAllText(P("copy", "a.txt")));

            Assert.Equal("a_b", IOUtils.GetSafeFilename("a/b"));
            // A free name is returned unchanged.
            Assert.Equal("fresh", IOUtils.GenerateNewFilename(P("src"), "fresh"));
            File.WriteAllText(P("src", "new1"), "");
            File.WriteAllText(P("src", "new"), "");
            // With "new" and "new1" both taken, the next free number is used, giving "new2".
            Assert.Equal("new2", IOUtils.GenerateNewFilename(P("src"), "new"));

            var sjis = Encoding.GetEncoding("shift_jis");
            File.WriteAllBytes(P("sjis.txt"), sjis.GetBytes("日本語\r\n二行目"));
            // A file without a BOM in Shift_JIS is read correctly, with its CRLF breaks split into
            // lines.
            Assert.Equal(new[] { "日本語", "二行目" }, IOUtils.ReadAllLines(P("sjis.txt")));
            File.WriteAllText(P("utf8.txt"), "ü\nβ", new UTF8Encoding(false));
            // BOM-less UTF-8 with LF breaks is also recognised.
            Assert.Equal(new[] { "ü", "β" }, IOUtils.ReadAllLines(P("utf8.txt")));

            IOUtils.WriteToBinaryFile(P("bin.dat"), new List<int> { 1, 2 });
            // A round trip through the binary writer and reader gives an equal list.
            Assert.Equal(new List<int> { 1, 2 }, IOUtils.ReadFromBinaryFile<List<int>>(P("bin.dat")));
        }

        [Fact]
        public void Encryption_DictionaryEx_RoundTrip()
        {
            var crypt = Encryption.Encrypt("平文 text", "pwd");
            // The ciphertext must differ from the plain text, and decrypting with the same
            // password restores it.
            Assert.NotEqual("平文 text", crypt);
            Assert.Equal("平文 text", Encryption.Decrypt(crypt, "pwd"));

            var dict = new DictionaryEx<string, List<string>> { ["a"] = new List<string> { "1", "2" }, ["b"] = new List<string>() };
            // DictionaryEx survives an XML round trip, including a key whose list is empty.
            var back = XmlUtils.FromXml<DictionaryEx<string, List<string>>>(XmlUtils.SaveToString(dict));
            Assert.Equal(dict, back);
        }

        #endregion

        #region The rest of the core

        [Fact]
        public void Round_ByKind_And_FontAttribParse()
        {
            Assert.Equal(2.35, new Round(RoundKind.Round, 2).Calc(2.345));
            // The midpoint rounds away from zero for both signs: 2.345 gives 2.35 and -2.345 gives
            // -2.35.
            Assert.Equal(-2.35, new Round(RoundKind.Round, 2).Calc(-2.345));
            Assert.Equal(1.3, new Round(RoundKind.RoundUp, 1).Calc(1.231));
            // RoundUp does not lift 1.2001 to 1.3, so a remainder this small is not rounded up.
            Assert.Equal(1.2, new Round(RoundKind.RoundUp, 1).Calc(1.2001));
            // RoundDown of -1.25 gives -1.3, so it rounds toward negative infinity.
            Assert.Equal(-1.3, new Round(RoundKind.RoundDown, 1).Calc(-1.25));
            Assert.Equal(1.23456, new Round(RoundKind.None, 1).Calc(1.23456));
            // 1234 × 0.08 = 98.72, which rounds to 99 at 0 decimal places.
            Assert.Equal(99, new Round(RoundKind.Round, 0).CalcByPersent(1234L, 0.08f));

            // The style words 太字 and 斜体 give Bold and Italic; the RGB part has commas inside its
            // parentheses, which must not split the fields.
            var font = FontAttrib.Parse("Arial,12,太字,斜体,RGB(1,2,3)");
            Assert.Equal(("Arial", 12f, FontStyle.Bold | FontStyle.Italic), (font.FontFamily, font.Size, font.Style));
            Assert.Equal(Color.FromArgb(1, 2, 3).ToArgb(), font.Rgb);
            // With no style words the style stays Regular.
            Assert.Equal(FontStyle.Regular, FontAttrib.Parse("Arial,9").Style);
        }

        [Fact]
        public void VerInfo_ParsesAndOrders()
        {
            var beta = VerInfo.Parse("1.2.3β");
            // A trailing β marks a beta, and the missing revision reads as 0.
            Assert.Equal((1, 2, 3, 0, true), (beta.Major, beta.Minor, beta.Build, beta.Revision, beta.IsBeta));
            // A beta sorts before the release with the same numbers.
            Assert.True(beta.CompareTo(VerInfo.Parse("1.2.3")) < 0);
            // Parts are compared as numbers: 10 is greater than 9.
            Assert.True(VerInfo.Parse("1.10").CompareTo(VerInfo.Parse("1.9")) > 0);
            // ToString always gives four parts, with β appended for a beta.
            Assert.Equal("1.2.3.0β", beta.ToString());
            Assert.Equal("1.2.0.0", new VerInfo(new Version(1, 2), false).ToString());
        }

        [Fact]
        public void FileLogger_AppendsTypedLines()
        {
            var logger = new FileLogger(P("log"), "core.log", true);
            logger.Append("first");
            logger.LogException(new InvalidOperationException("boom"));
            var lines = File.ReadAllLines(P("log", "core.log"));
            // Each line ends with the log type name followed by the message: Info for Append,
            // Error for an exception.
            Assert.EndsWith(" Info first", lines[0]);
            Assert.Contains(" Error boom", lines[1]);
        }

        /// <summary>
        /// Reports three progress steps, then throws when Fail is set.
        /// </summary>
        private class CountTask : ThreadTask
        {
            public bool Fail;
            protected override void RunImpl()
            {
                // The first argument is the maximum and the second the current value, so the
                // events read 1/3, 2/3, 3/3.
                for (int i = 1; i <= 3; i++) FireProcessUpdated(3, i);
                if (Fail) throw new InvalidOperationException("fail");
            }
        }

        [Fact]
        public void ThreadTask_RaisesProgressAndEndEvents()
        {
            var log = new List<string>();
            var done = new ManualResetEvent(false);
            var task = new CountTask();
            task.Started += (s, e) => log.Add("start");
            task.ProcessUpdated += (s, e) => log.Add(e.CurrentValue + "/" + e.MaxValue);
            task.Finished += (s, e) => { log.Add("end"); done.Set(); };
            task.Errored += (s, e) => { log.Add("error " + e.Exception.Message); done.Set(); };
            // Run returns at once, so the test waits for Finished or Errored, giving up after five
            // seconds.
            task.Run();
            Assert.True(done.WaitOne(5000));
            Assert.Equal(new[] { "start", "1/3", "2/3", "3/3", "end" }, log);

            log.Clear();
            done.Reset();
            // The same task instance is run again, now set to fail.
            task.Fail = true;
            task.Run();
            Assert.True(done.WaitOne(5000));
            // Errored is the last event raised, so nothing follows it.
            Assert.Equal("error fail", log.Last());
        }

        [Fact]
        public void ProgressStepMng_RaisesUpdatesAndClose()
        {
            var mng = new ProgressStepMng { StepCount = 3 };
            var seen = new ManualResetEvent(false);
            var closed = new List<string>();
            var background = false;
            mng.ProgressUpdated += (s, e) => { if (e.Tag.Value == 1 && e.Tag.Message == "load : f") { background = Thread.CurrentThread.IsBackground; seen.Set(); } };
            mng.ProgressClosed += (s, e) => closed.Add(e.Tag.Message + (e.Tag.IsDone ? " done" : ""));
            // The step title and detail reach handlers joined as "load : f", with Value 1 for the
            // first step.
            mng.MoveToNextStep("load", "f");
            Assert.True(seen.WaitOne(5000));
            mng.MoveToNextStep(5);
            mng.Finish("end");
            // ProgressClosed has already run when Finish returns, carrying the final message with
            // IsDone set.
            Assert.Equal(new[] { "end done" }, closed);
            // The update loop does not keep the process alive when Finish is never called.
            Assert.True(background);

            // A handler that throws on the update loop does not stop Finish from closing.
            var failing = new ProgressStepMng { StepCount = 2 };
            var thrown = new ManualResetEvent(false);
            // Throws once, on the first update only.
            failing.ProgressUpdated += (s, e) => { if (!thrown.WaitOne(0)) { thrown.Set(); throw new InvalidOperationException(); } };
            failing.ProgressClosed += (s, e) => closed.Add("failing closed");
            failing.MoveToNextStep("load");
            Assert.True(thrown.WaitOne(5000));
            // Gives the update loop time to run into the throwing handler before Finish is called.
            Thread.Sleep(300);
            failing.Finish("end");
            Assert.Equal("failing closed", closed.Last());
        }
        [Fact]
        public void StatusStore_RestoresFormPlaceAndSplitterAfterXmlRoundTrip()
        {
            // Manual placement keeps Windows from choosing its own position when the form is
            // shown.
            using (var frm = new Form { StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(40, 50, 400, 300) })
            {
                var split = new SplitContainer { Dock = DockStyle.Fill };
                frm.Controls.Add(split);
                frm.Show();
                split.SplitterDistance = 120;
                // Pumps window messages so the shown form and the splitter move settle before they
                // are saved.
                Application.DoEvents();
                var store = new StatusStore().SaveControlPosSize("main", frm).SaveSplitterDistance("main", "split", split);
                // The store is passed through XML, so what gets restored is the deserialized copy.
                store = XmlUtils.FromXml<StatusStore>(XmlUtils.SaveToString(store));

                frm.Bounds = new Rectangle(10, 10, 300, 200);
                split.SplitterDistance = 60;
                store.RestoreControlPosSize("main", frm).RestoreSplitterDistance("main", "split", split);
                Application.DoEvents();
                Assert.Equal(new Size(400, 300), frm.Size);
                Assert.Equal(120, split.SplitterDistance);
                // No saved entry leaves the form as it is.
                store.RestoreControlPosSize("none", frm);
                Assert.Equal(new Size(400, 300), frm.Size);
            }
        }

        public class Named : INameObject
        {
            public string Name { get; set; }
            /// <summary>
            /// Nullable, so the property comparer has to place a null rank.
            /// </summary>
            public int? Rank { get; set; }
        }

        [Fact]
        public void Sorters_OrderByLogicalNamesPropertiesColoursAndFonts()
        {
            var names = new List<string> { "file10", "File2", "file1", null };
            names.Sort(LogicalStringSorter.Instance);
            // Null sorts first, case is ignored, and digit runs compare as numbers, so file2 comes
            // before file10.
            Assert.Equal(new[] { null, "file1", "File2", "file10" }, names);

            var objs = new List<Named> { new Named { Name = "b10", Rank = 1 }, new Named { Name = "b9" }, new Named { Name = "a", Rank = 2 } };
            objs.Sort(NameObjectSorter.DescInstance);
            // DescInstance orders names logically in reverse: b10, b9, a.
            Assert.Equal(new[] { "b10", "b9", "a" }, objs.Select(i => i.Name));

            var byRank = new PropertyComparer<Named>();
            byRank.Init(TypeDescriptor.GetProperties(typeof(Named))["Rank"], ListSortDirection.Descending);
            objs.Sort(byRank);
            // Descending by Rank: 2, then 1, then the null rank last.
            Assert.Equal(new[] { "a", "b10", "b9" }, objs.Select(i => i.Name));

            var byName = new ComparablePropComparer<Named, string>("Name", typeof(Named));
            objs.Sort(byName);
            Assert.Equal(new[] { "a", "b9", "b10" }, objs.Select(i => i.Name));

            var colors = new List<Color> { Color.White, Color.Black, Color.Red };
            colors.Sort(new ColorComparer());
            Assert.Equal(new[] { Color.Black, Color.Red, Color.White }, colors);

            using (Font f1 = new Font(FontFamily.GenericSansSerif, 12), f2 = new Font(FontFamily.GenericSansSerif, 9))
                Assert.True(new FontComparer().Compare(f1, f2) > 0);
        }

        #endregion

        #region Undo, rounding, progress, stacks, the database and fonts

        [Fact]
        public void FormUndoBuffer_UndoBringsBackTheValueBeforeEachChange()
        {
            using (var frm = new Form())
            {
                var tb = new TextBox();
                var cb = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
                cb.Items.AddRange(new object[] { "x", "y" });
                frm.Controls.AddRange(new Control[] { tb, cb });
                // The buffer records text and selection changes on the form's controls from now
                // on.
                var buf = new FormUndoBuffer(frm);
                tb.Text = "a";
                tb.Text = "ab";
                buf.Undo();
                Assert.Equal("a", tb.Text);
                buf.Undo();
                // A second undo goes back to the text before the first change.
                Assert.Equal("", tb.Text);
                buf.Redo();
                Assert.Equal("a", tb.Text);
                cb.SelectedIndex = 0;
                cb.SelectedIndex = 1;
                buf.Undo();
                Assert.Equal("x", cb.Text);
                buf.Undo();
                // The list had no selection at first, so undoing the first pick gives index -1.
                Assert.Equal(-1, cb.SelectedIndex);
                // A text box inside a group box is recorded too.
                var grouped = new TextBox();
                var group = new GroupBox();
                group.Controls.Add(grouped);
                frm.Controls.Add(group);
                // A new buffer is built after the group box is added, so the nested text box
                // exists when it is constructed.
                buf = new FormUndoBuffer(frm);
                grouped.Text = "g";
                buf.Undo();
                Assert.Equal("", grouped.Text);
            }
        }

        [Fact]
        public void Round_KindAndDecimalPlacesChangesApplyToCachedValues()
        {
            var round = new Round(RoundKind.Round, 2);
            Assert.Equal(2.35, round.Calc(2.345));
            // Kind and DecimalPlaces changed after a Calc must apply to the next Calc: 2.345 gives
            // 2.34 by RoundDown, then 2.3 at one place.
            round.Kind = RoundKind.RoundDown;
            Assert.Equal(2.34, round.Calc(2.345));
            round.DecimalPlaces = 1;
            Assert.Equal(2.3, round.Calc(2.345));
        }

        [Fact]
        public void ProgressStepMng_KeepsAStepMovedWhileAHandlerRuns()
        {
            var mng = new ProgressStepMng { StepCount = 3 };
            ManualResetEvent inHandler = new ManualResetEvent(false), release = new ManualResetEvent(false), second = new ManualResetEvent(false);
            mng.ProgressUpdated += (s, e) => {
                if (e.Tag.Value == 2) { second.Set(); return; }
                mng.UpdateDetail("from handler");   // a handler calling back is still ignored
                inHandler.Set();
                release.WaitOne(5000);
            };
            // The handler for step 1 blocks until release is set, keeping the update loop busy.
            mng.MoveToNextStep("load");
            Assert.True(inHandler.WaitOne(5000));
            // The detail sent from inside the handler was not applied.
            Assert.Equal("", mng.CurrentStepDetail);
            mng.MoveToNextStep("save");
            // A step moved while the handler is blocked is reflected at once in ProgressInfo and
            // the title.
            Assert.Equal((2, "save"), (mng.ProgressInfo.Value, mng.CurrentStepTitle));
            release.Set();
            // After release, the loop still delivers an update for step 2.
            Assert.True(second.WaitOne(5000));
            mng.Finish("end");
        }

        [Fact]
        public void FixSizeStack_MaxSizeOneKeepsOnlyTheLastItem()
        {
            var stack = new FixSizeStack<int>(1);
            stack.Push(1);
            stack.Push(2);
            // With room for one item, pushing 2 drops 1.
            Assert.Equal((1, 2), (stack.Count, stack.Peek()));
            var buf = new UndoBuffer(1);
            var list = new List<string>();
            buf.Push(new ListAddedMememto<string>("a", "a", list));
            buf.Push(new ListAddedMememto<string>("b", "b", list));
            // An undo buffer of size one keeps only the latest step.
            Assert.Equal(new[] { "b" }, buf.UndoNames);
        }

        [DbTable("core_flag")]
        public class DbFlag
        {
            [DbField(DbValueType.Int, "id", true)]
            public int Id { get; set; }
            [DbField(DbValueType.String, "name")]
            public string Name { get; set; }
            [DbField(DbValueType.Boolean, "flag")]
            public bool Flag { get; set; }
        }

        /// <summary>
        /// Builds core_flag with three rows and hands the open adapter to the caller, who disposes
        /// it.
        /// </summary>
        private static MariaDbAdapter FlagTable()
        {
            var db = new MariaDbAdapter();
            db.DropTable("core_flag");
            db.ExecuteNonQuery("create table core_flag (id int auto_increment primary key, name varchar(20), flag boolean null)");
            // Only the listed Name column is written, so row a keeps a null flag; rows b and c
            // write their flag as true and false.
            db.Insert(new DbFlag { Name = "a" }, new List<string> { "Name" });
            db.Insert(new DbFlag { Name = "b", Flag = true });
            db.Insert(new DbFlag { Name = "c" });
            return db;
        }

        [DbTable("core_blob")]
        public class DbBlob
        {
            [DbField(DbValueType.Int, "id", true)]
            public int Id { get; set; }
            [DbField(DbValueType.LongBinary, "data")]
            public byte[] Data { get; set; }
        }

        [Fact]
        public void DbAdapter_ReadsNullBooleanAsFalseAndNullBinaryAsNull()
        {
            using (var db = FlagTable())
            {
                // The null flag of row a reads back as false.
                Assert.Equal(new[] { false, true, false }, db.ReadAll<DbFlag>().Select(i => i.Flag));
                Assert.False(db.ReadOne<DbFlag>(new FixSqlSelectCondition("id = 1")).Flag);
                db.DropTable("core_blob");
                db.ExecuteNonQuery("create table core_blob (id int auto_increment primary key, data blob null)");
                // The hex literal x'0102' stores the bytes 1 and 2; the other row has a null blob.
                db.ExecuteNonQuery("insert into core_blob (data) values (null), (x'0102')");
                // A null blob comes back as a null array, not an empty one.
                Assert.Equal(new[] { null, new byte[] { 1, 2 } }, db.ReadAll<DbBlob>().Select(i => i.Data));
            }
        }

        [Fact]
        public void DbAdapter_PostHandlerRunsOncePerRowAfterItIsFilled()
        {
            using (var db = FlagTable())
            {
                var seen = new List<string>();
                // "flag is not null" leaves rows b and c, and the handler sees each row with its
                // id, name and flag already filled.
                db.ReadAll(new SearchOption<DbFlag> { Cond = new FixSqlSelectCondition("flag is not null"), Order = "id", PostHandler = i => seen.Add(i.Id + i.Name + i.Flag) });
                Assert.Equal(new[] { "2bTrue", "3cFalse" }, seen);
            }
        }

        [Fact]
        public void FontAttribClone_OwnsItsFontCaches()
        {
            var opt = new Melmevan.Draw2d.TextDrawOption(Color.Black, new Font(FontFamily.GenericSansSerif, 10));
            // CreateFont(12) returns a cached font; the same instance must come back later.
            var sized = opt.FontAttrib.CreateFont(12);
            Assert.Equal(10, opt.Font.Size);
            var clone = (Melmevan.Draw2d.TextDrawOption)opt.Clone();
            // Scaling the clone doubles its font to 20 points while the original stays at 10.
            clone.Scale(2);
            using (var bmp = new Bitmap(10, 10))
            using (var g = Graphics.FromImage(bmp))
            {
                // The original's fonts are used after the clone has been scaled, to check they are
                // still usable.
                g.MeasureString("abc", opt.Font);
                g.MeasureString("abc", sized);
            }
            Assert.Equal((10f, 20f), (opt.Font.Size, clone.Font.Size));
            Assert.Same(sized, opt.FontAttrib.CreateFont(12));
        }

        #endregion

        #region Tagged mememto batches

        [Fact]
        public void TagMememtoBatch_UndoesAndRedoesLikeMememtoBatch()
        {
            var part = new Part { Size = 1 };
            var batch = new TagMememtoBatch<string>("size");
            // Two property mememtoes capture Size as 1 and then 2, before each change.
            batch.Add(new PropertyMememto(part, "Size"));
            part.Size = 2;
            batch.Add(new PropertyMememto(part, "Size"));
            part.Size = 3;
            var buf = new UndoBuffer();
            buf.Push(batch);
            // Undo ends at 1, so the batch restores its steps newest first: 2, then 1. Restoring
            // in the other order would leave Size at 2.
            buf.Undo();
            Assert.Equal(1, part.Size);
            buf.Redo();
            Assert.Equal(3, part.Size);
        }

        #endregion
    }
}
