/*
 * Checks what dbObject calls, its static helpers and the objNews and objSourceRSS classes store in
 * a live database and read back. Most tests build a table of their own with NewTable, so rows from
 * other tests or earlier runs never reach their results. Tests on the shared News, Source and
 * Category tables use IDs from 7001 and delete those rows first, so they can run again on the same
 * database. The assembly attribute runs the tests one at a time, so the Default_dbConnection that
 * one test swaps is never seen changed by another.
 */
using melsavio.MainClass;
using P_DLL;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// dbObject through dbTools, against the SQL Server stand-in that test.sh starts.
public class DbObjectTests
{
    public class Person
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public Address Home { get; set; }
        public Person Parent { get; set; }
    }

    public class Address
    {
        public string City { get; set; }
    }

    static string NewTable()
    {
        // "T" and the first 12 hex digits of a new GUID give each call its own table; the columns
        // cover the text, date, bit, decimal and bigint values the getter tests read.
        var name = "T" + Guid.NewGuid().ToString("N").Substring(0, 12);
        Assert.True(new dbTools("CREATE TABLE " + name + " (ID int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(100), City nvarchar(100), Born datetime, Active bit, Score decimal(18,2), Big bigint)").Run());
        return name;
    }

    static void Add(string table, string name, string city = null)
    {
        var db = new dbTools("INSERT INTO " + table + " (Name, City) VALUES (@Name, @City)");
        db.AddParameter("Name", name);
        db.AddParameter("City", city);
        Assert.True(db.Run());
    }

    [Fact]
    public void Run_StoresParametersWithPersianLettersTrimmed()
    {
        var table = NewTable();
        // The name has Arabic yeh and kaf and two spaces at each end; it is expected back trimmed
        // and with the Persian letters.
        Add(table, "  علي كريمي  ");

        Assert.Equal("علی کریمی", new dbTools("SELECT Name FROM " + table).Get_Value_String());
    }

    [Fact]
    public void CommandText_WithoutSpace_IsProcedure_WithSpace_IsSql()
    {
        // Only text with no space is taken as a stored procedure name; passing SqlSP.SQL keeps
        // even such text as SQL.
        Assert.Equal(dbObject.SqlSP.SP, new dbTools("News_Add").CommandType);
        Assert.Equal(dbObject.SqlSP.SQL, new dbTools("SELECT 1").CommandType);
        Assert.Equal(dbObject.SqlSP.SP, new dbObject("News_Add").CommandType);
        Assert.Equal(dbObject.SqlSP.SQL, new dbTools("News_Add", dbObject.SqlSP.SQL).CommandType);
    }

    [Fact]
    public void ParameterKinds_NormaliseEscapeAndKeepMarkup()
    {
        var table = NewTable();
        var db = new dbTools("INSERT INTO " + table + " (Name, City) VALUES (@Name, @City)");
        // AddParameter_CleanString is expected to trim, swap the letters and HTML-encode the angle
        // brackets and quotes, while AddParameter_Html keeps the markup and the outer spaces and
        // only swaps the letters.
        db.AddParameter_CleanString("Name", " <b>\"ي\"</b> ");
        db.AddParameter_Html("City", " <b>ك</b> ");
        db.Run();
        // Under the Arabic language the swap goes the other way: Persian "یک" is stored as Arabic
        // "يك".
        var arabic = new dbTools("INSERT INTO " + table + " (Name) VALUES (@Name)") { dbDefualtLanguage = dbObject.Language.Ar };
        arabic.AddParameter("Name", "یک");
        arabic.Run();
        var english = new dbTools("INSERT INTO " + table + " (Name) VALUES (@Name)") { dbDefualtLanguage = dbObject.Language.En };
        // With the English language and false as third argument the value is stored exactly as
        // given, spaces and Arabic letters included.
        english.AddParameter("Name", " يك ", false);
        english.Run();

        Assert.Equal(new List<string> { "&lt;b&gt;&quot;ی&quot;&lt;/b&gt;", "يك", " يك " }, new dbTools("SELECT Name FROM " + table + " ORDER BY ID").Get_List_String());
        Assert.Equal(" <b>ک</b> ", new dbTools("SELECT City FROM " + table).Get_Value_String());
    }

    [Fact]
    public void ClearParameters_LetsTheCommandRunAgain()
    {
        var table = NewTable();
        var db = new dbTools("INSERT INTO " + table + " (Name) VALUES (@Name)");
        db.AddParameter("Name", "a");
        db.Run();
        // Clearing empties the bound parameters, so the same object can bind "Name" afresh and
        // insert "b" as a second row.
        db.ClearParameters();
        db.AddParameter("Name", "b");
        db.CommandTimeOut = 5;
        db.Run();

        Assert.Equal(new List<string> { "a", "b" }, new dbTools("SELECT Name FROM " + table + " ORDER BY ID").Get_List_String());
    }

    [Fact]
    public void Get_List_MapsColumnsAndNestedObjects()
    {
        var table = NewTable();
        Add(table, "Ali", "Tehran");
        Add(table, "Sara", "Shiraz");

        var people = new dbTools("SELECT ID, Name, City FROM " + table + " ORDER BY ID").Get_List<Person>();

        // Person has no City property: the City column is expected in the nested Home.City, while
        // Parent, though also a class, stays null.
        Assert.Equal(new[] { "Ali", "Sara" }, people.Select(p => p.Name));
        Assert.Equal(new[] { "Tehran", "Shiraz" }, people.Select(p => p.Home.City));
        Assert.All(people, p => Assert.Null(p.Parent));
        Assert.Equal("Sara", new dbTools("SELECT ID, Name FROM " + table + " WHERE ID = 2").Get_Item<Person>().Name);
        // When the query has no City column, Home is not created at all.
        Assert.Null(new dbTools("SELECT ID, Name FROM " + table + " WHERE ID = 2").Get_Item<Person>().Home);
        // With no row, Get_Item still returns a Person with default values, ID 0, rather than
        // null.
        Assert.Equal(0, new dbTools("SELECT ID, Name FROM " + table + " WHERE ID = 9").Get_Item<Person>().ID);
        Assert.Empty(new dbTools("SELECT ID, Name FROM " + table + " WHERE ID = 9").Get_List<Person>());
    }

    [Fact]
    public void Get_Value_ReadsEachType()
    {
        var table = NewTable();
        var db = new dbTools("INSERT INTO " + table + " (Name, Born, Active, Score, Big) VALUES (@Name, @Born, @Active, @Score, @Big)");
        db.AddParameter("Name", "7");
        db.AddParameter("Born", new DateTime(2023, 2, 12, 13, 50, 30));
        db.AddParameter("Active", true);
        db.AddParameter("Score", 12.5m);
        db.AddParameter("Big", 5000000000L);
        db.Run();

        var read = new dbTools("SELECT ID, Name, Born, Active, Score, Big FROM " + table);
        // With no column name the first column, ID, is read; Name holds the text "7", which
        // Get_Value_Int turns into 7.
        Assert.Equal(1, read.Get_Value_Int());
        Assert.Equal(7, read.Get_Value_Int("Name"));
        Assert.Equal(5000000000L, read.Get_Value_Int64("Big"));
        Assert.Equal(new DateTime(2023, 2, 12, 13, 50, 30), read.Get_Value_DateTime("Born"));
        Assert.True(read.Get_Value_Bool("Active"));
        Assert.Equal(12.5m, read.Get_Value_Decimal("Score"));
        Assert.Null(read.Get_Value("Missing"));
        // No row keeps each getter's own default.
        var none = new dbTools("SELECT ID, Born, Active, Score, Big FROM " + table + " WHERE ID = 9");
        // That is -1 for the int and long getters and null for the date, bool and decimal ones.
        Assert.Equal(-1, none.Get_Value_Int());
        Assert.Equal(-1L, none.Get_Value_Int64("Big"));
        Assert.Null(none.Get_Value_DateTime("Born"));
        Assert.Null(none.Get_Value_Bool("Active"));
        Assert.Null(none.Get_Value_Decimal("Score"));
        Assert.Equal(new List<int> { 1 }, new dbTools("SELECT ID FROM " + table).Get_List_Int());
        Assert.Equal(new List<long> { 5000000000L }, new dbTools("SELECT Big FROM " + table).Get_List_Int64());
    }

    [Fact]
    public void StaticHelpers_ReadThroughDefault_dbConnection()
    {
        var table = NewTable();
        Add(table, "Ali");
        Add(table, "Sara");
        var old = dbObject.Default_dbConnection;
        // The static helpers read Default_dbConnection, so it is pointed at the test server and
        // put back in finally even when an assertion fails.
        dbObject.Default_dbConnection = dbTools.Global_dbConnection;
        try
        {
            Assert.Equal(2, dbObject.Get_Int("SELECT COUNT(*) FROM " + table));
            Assert.Equal("Sara", dbObject.Get_String("SELECT Name FROM " + table + " WHERE ID = 2"));
            Assert.Equal("Ali", dbObject.Get<Person>("SELECT ID, Name FROM " + table + " WHERE ID = @ID", new List<(string, object)> { ("ID", 1) }).Name);
        }
        finally
        {
            dbObject.Default_dbConnection = old;
        }
    }

    [Fact]
    public void Get_ScopeIdentity_GivesTheNewRowsID()
    {
        var table = NewTable();
        Add(table, "a");
        var db = new dbTools("INSERT INTO " + table + " (Name) VALUES (@Name)");
        db.AddParameter("Name", "b");
        // Row "a" took ID 1, so inserting "b" is expected to give 2 and the literal insert of "c"
        // 3.
        Assert.Equal(2, db.Get_ScopeIdentity_Int());
        var db64 = new dbTools("INSERT INTO " + table + " (Name) VALUES ('c')");
        Assert.Equal(3L, db64.Get_ScopeIdentity_Int64());
    }

    [Fact]
    public void Paging_ByOFFSET_ReadsTheRequestedPage()
    {
        var table = NewTable();
        for (int i = 1; i <= 25; i++) Add(table, "n" + i);

        var page = new dbTools("SELECT Name FROM " + table + " ORDER BY ID");
        // Page 3 of size 10 over 25 rows skips 20 rows and reads the last 5, n21 to n25.
        page.Paging_ByOFFSET(10, 3, 25);
        Assert.Equal(Enumerable.Range(21, 5).Select(i => "n" + i), page.Get_List_String());

        var past = new dbTools("SELECT Name FROM " + table + " ORDER BY ID");
        // A page past the end is moved to the last page, so page 9 still reads those 5 rows.
        past.Paging_ByOFFSET(10, 9, 25);
        Assert.Equal(5, past.Get_List_String().Count);
    }

    /// <summary>
    /// PSC is the page's last row and PS its row count, with a page past the end moved to the last:
    /// page 3 of 10 over 25 rows ends at 25 and holds 5, and page 5 of 10 over 40 rows becomes page
    /// 4, ending at 40 with 10.
    /// </summary>
    [Theory]
    [InlineData(10, 3, 25, 25, 5)]
    [InlineData(10, 2, 25, 20, 10)]
    [InlineData(10, 5, 40, 40, 10)]
    public void AddParameter_Paging_Figures(int size, int page, int rows, int psc, int ps)
    {
        var db = new dbTools("SELECT @PSC AS PSC, @PS AS PS");
        db.AddParameter_Paging(size, page, rows);
        Assert.Equal(psc, db.Get_Value_Int("PSC"));
        Assert.Equal(ps, db.Get_Value_Int("PS"));
    }

    /// <summary>
    /// Here PSC is the number of rows skipped and PS the page size: page 3 of 10 over 25 rows skips
    /// 20, and page 9 is moved to the last page, which skips 20 for both 25 and 30 rows.
    /// </summary>
    [Theory]
    [InlineData(10, 3, 25, 20)]
    [InlineData(10, 9, 25, 20)]
    [InlineData(10, 9, 30, 20)]
    public void AddParameter_Paging_ByOFFSET_StartRow(int size, int page, int rows, int start)
    {
        var db = new dbTools("SELECT @PSC AS PSC, @PS AS PS");
        db.AddParameter_Paging_ByOFFSET(size, page, rows);
        Assert.Equal(start, db.Get_Value_Int("PSC"));
        Assert.Equal(size, db.Get_Value_Int("PS"));
    }

    [Fact]
    public void FailedCommand_IsLoggedInTheDaysFile_AndGivesNullOrFalse()
    {
        var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        // With FileForSaveMessage set to a folder, a failing command is expected to write to a log
        // there and give null or false instead of throwing.
        var select = new dbTools("SELECT * FROM No_Such_Table") { FileForSaveMessage = folder };
        var run = new dbTools("UPDATE No_Such_Table SET A = 1") { FileForSaveMessage = folder };

        Assert.Null(select.Select());
        Assert.False(run.Run());
        var today = PersianDate.Now;
        // The log file is named after today's Persian date as year-MM-dd.txt.
        var file = Path.Combine(folder, today.Year + "-" + today.Month.ToString("00") + "-" + today.Day.ToString("00") + ".txt");
        var log = File.ReadAllText(file);
        Assert.Contains("SELECT * FROM No_Such_Table", log);
        Assert.Contains("UPDATE No_Such_Table SET A = 1", log);
        Assert.Contains("No_Such_Table", log.Split('\n')[0]);
    }

    [Fact]
    public void FailedCommand_WithoutLogFolder_Throws()
    {
        Assert.Throws<SqlException>(() => new dbTools("SELECT * FROM No_Such_Table").Select());
        Assert.Throws<SqlException>(() => new dbTools("UPDATE No_Such_Table SET A = 1").Run());
    }

    [Fact]
    public void ConnectionTest()
    {
        Assert.True(new dbTools().ConnectionTest());
        Assert.False(new dbTools { dbConnection = "Data Source=127.0.0.1,1;Connect Timeout=2;User ID=a;Password=b" }.ConnectionTest());
    }

    [Fact]
    public void News_Add_IsListedByDate_OncePerSourceAndNumber()
    {
        // Source 7001 is cleared first, so a rerun does not find the rows of the last run.
        new dbTools("DELETE FROM News_Info WHERE Source_ID = 7001").Run();
        var utc = new DateTime(2001, 3, 1, 8, 0, 0, DateTimeKind.Utc);
        for (int i = 0; i < 3; i++)
            new objNews { Source_ID = 7001, Source_Caption = "s", Category_ID = 1, Category_Caption = "c", Lan_ID = 1, News_ID = 10 + i, News_Title = "خبر ۱" + i, News_Url = "http://127.0.0.1/news/" + (10 + i), News_Publish = utc.AddHours(i) }.add();
        // A second add with the same source and News_ID 10, another title and a date 30 years
        // later is expected to change nothing: the list below still holds three items, and item 10
        // keeps its title and time.
        new objNews { Source_ID = 7001, News_ID = 10, News_Title = "again", News_Publish = utc.AddYears(30) }.add();

        var stored = objNews.list_after(new DateTime(2001, 3, 1)).Where(n => n.Source_ID == 7001).ToList();
        Assert.Equal(new long[] { 12, 11, 10 }, stored.Select(n => n.News_ID));
        // The title was saved as "خبر ۱" plus "0" and comes back with the Persian digit as a Latin
        // 1.
        Assert.Equal("خبر 10", stored[2].News_Title);
        // 08:00 UTC is read back as 11:30, three and a half hours later.
        Assert.Equal(new DateTime(2001, 3, 1, 11, 30, 0), stored[2].News_Publish);
        Assert.Equal("1379/12/11 11:30", stored[2].publish_persian);
        // Before 12:00 only item 10, at 11:30, is listed; items 11 and 12 fall at 12:30 and 13:30.
        Assert.Equal(new long[] { 10 }, objNews.list_befor(new DateTime(2001, 3, 1, 12, 0, 0)).Where(n => n.Source_ID == 7001).Select(n => n.News_ID));
        Assert.True(objNews.status(new DateTime(2001, 3, 1, 12, 0, 0)) >= 2);
        Assert.True(objNews.list_last().Count <= 20);
    }

    [Fact]
    public void SourceRSS_List_GivesDueActiveFeeds_UntilRead()
    {
        new dbTools("DELETE FROM Source_Rss WHERE Source_Rss_ID IN (7001, 7002, 7003)").Run();
        new dbTools("DELETE FROM Source_Info WHERE Source_ID IN (7001, 7002)").Run();
        new dbTools("DELETE FROM Category_Info WHERE Category_ID = 7001").Run();
        new dbTools("INSERT INTO Category_Info (Category_ID, Category_Caption) VALUES (7001, N'ورزشی')").Run();
        new dbTools("INSERT INTO Source_Info (Source_ID, Source_Caption, Source_IsActive) VALUES (7001, N'منبع', 1)").Run();
        new dbTools("INSERT INTO Source_Info (Source_ID, Source_Caption, Source_IsActive) VALUES (7002, N'خاموش', 0)").Run();
        // Feed 7001 is active on an active source, 7002 is an inactive feed, and 7003 is active
        // but belongs to the inactive source 7002, so only 7001 is expected to be due.
        new dbTools("INSERT INTO Source_Rss (Source_Rss_ID, Source_ID, Lan_ID, Category_ID, Source_Rss_Url, Source_Rss_IsActive, Source_Rss_IntervalRead) VALUES (7001, 7001, 1, 7001, 'file:///nothing/7001.xml', 1, 15)").Run();
        new dbTools("INSERT INTO Source_Rss (Source_Rss_ID, Source_ID, Lan_ID, Category_ID, Source_Rss_Url, Source_Rss_IsActive, Source_Rss_IntervalRead) VALUES (7002, 7001, 1, 7001, 'file:///nothing/7002.xml', 0, 15)").Run();
        new dbTools("INSERT INTO Source_Rss (Source_Rss_ID, Source_ID, Lan_ID, Category_ID, Source_Rss_Url, Source_Rss_IsActive, Source_Rss_IntervalRead) VALUES (7003, 7002, 1, 7001, 'file:///nothing/7003.xml', 1, 15)").Run();

        var due = objSourceRSS.list().Where(o => o.Source_Rss_ID >= 7001 && o.Source_Rss_ID <= 7003).ToList();
        Assert.Equal(new[] { 7001 }, due.Select(o => o.Source_Rss_ID));
        Assert.Equal("ورزشی", due[0].Category_Caption);
        Assert.Equal("منبع", due[0].Source_Caption);

        // Once marked read, the feed is no longer listed as due.
        objSourceRSS.set_read(7001);
        Assert.DoesNotContain(objSourceRSS.list(), o => o.Source_Rss_ID == 7001);
    }
}
