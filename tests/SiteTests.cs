/*
 * Integration tests that call the running site's get_news.aspx and news.aspx over HTTP and check
 * its database through dbTools. The static constructor resets the rows for category 1 and source
 * 101, registers a local RSS file with three items as the source's feed, and calls get_news.aspx
 * once, keeping that HTML in FirstRun. The tests then check that first run, the stored rows and
 * the JSON lists built from them. Two items have a number in their link and are stored; the third
 * has none and is only listed.
 */
using melsavio.MainClass;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Xunit;

// The site's pages over HTTP, against the site that test.sh starts (start.sh on MELSAVIO_PORT).
public class SiteTests
{
    /// <summary>
    /// The port comes from MELSAVIO_PORT, and is 8080 when that is unset.
    /// </summary>
    static readonly string Site = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("MELSAVIO_PORT") ?? "8080") + "/";
    /// <summary>
    /// One client serves every request, each allowed up to two minutes.
    /// </summary>
    static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };

    static string Get(string page)
    {
        // Blocks on the task; a non-success status surfaces as an exception.
        return Http.GetStringAsync(Site + page).Result;
    }

    static JObject GetJson(string page)
    {
        return JObject.Parse(Get(page));
    }

    static int Stored(long newsID)
    {
        // Counts rows for source 101 with the given news ID, written into the SQL as digits.
        return new dbTools("SELECT COUNT(*) FROM News_Info WHERE Source_ID = 101 AND News_ID = " + newsID).Get_Value_Int();
    }

    // A category, source 101 and one due feed with three items, written to a file for get_news.
    static SiteTests()
    {
        // A unique file name, so the feed URL stored below points at this run's file.
        var feed = Path.Combine(Path.GetTempPath(), "melsavio-feed-" + Guid.NewGuid().ToString("N") + ".xml");
        // The publication times are in GMT.
        File.WriteAllText(feed, @"<?xml version=""1.0"" encoding=""utf-8""?>
<rss version=""2.0""><channel><title>t</title><link>http://127.0.0.1/</link><description>d</description>
<item><title>خبر یک</title><link>http://127.0.0.1/news/8001/one</link><pubDate>Mon, 01 Jan 2035 10:00:00 GMT</pubDate></item>
<item><title>خبر دو</title><link>http://127.0.0.1/news/8002/two</link><pubDate>Mon, 01 Jan 2035 11:00:00 GMT</pubDate></item>
<item><title>بی شماره</title><link>http://127.0.0.1/about/no-number</link><pubDate>Mon, 01 Jan 2035 12:00:00 GMT</pubDate></item>
</channel></rss>");
        // Rows left by an earlier run are removed first, so the inserts with fixed IDs do not
        // collide.
        new dbTools("DELETE FROM Source_Rss WHERE Source_Rss_ID = 101").Run();
        new dbTools("DELETE FROM Source_Info WHERE Source_ID = 101").Run();
        new dbTools("DELETE FROM Category_Info WHERE Category_ID = 1").Run();
        new dbTools("DELETE FROM News_Info WHERE Source_ID = 101").Run();
        new dbTools("INSERT INTO Category_Info (Category_ID, Category_Caption) VALUES (1, N'سیاسی')").Run();
        new dbTools("INSERT INTO Source_Info (Source_ID, Source_Caption, Source_IsActive) VALUES (101, N'خبرگزاری', 1)").Run();
        // LastRead is not set here, and the first get_news call reads the feed.
        var db = new dbTools("INSERT INTO Source_Rss (Source_Rss_ID, Source_ID, Lan_ID, Category_ID, Source_Rss_Url, Source_Rss_IsActive, Source_Rss_IntervalRead) VALUES (101, 101, 1, 1, @Url, 1, 15)");
        db.AddParameter("Url", feed);
        db.Run();

        // Runs once for the class; its output is kept because later calls skip the feed until its
        // interval passes.
        var html = Get("get_news.aspx");
        Assert.Contains("http://127.0.0.1/about/no-number", html);
        FirstRun = html;
    }

    static readonly string FirstRun;

    [Fact]
    public void GetNews_StoresNumberedItemsOnce_AndListsEveryItem()
    {
        // Each stored item is listed as its ID, then its title.
        Assert.Contains("<li>8001</li><li>خبر یک</li>", FirstRun);
        Assert.Contains("بی شماره", FirstRun);
        Assert.Equal(1, Stored(8001));
        Assert.Equal(1, Stored(8002));
        // The item with no number in its link is listed but not stored.
        Assert.Equal(0, new dbTools("SELECT COUNT(*) FROM News_Info WHERE News_Title = N'بی شماره'").Get_Value_Int());
        // 10:00 GMT is stored as 13:30, three and a half hours later.
        Assert.Equal(new DateTime(2035, 1, 1, 13, 30, 0), new dbTools("SELECT News_Publish FROM News_Info WHERE Source_ID = 101 AND News_ID = 8001").Get_Value_DateTime());

        // The feed was marked read, so it is not read again until its interval passes.
        Assert.DoesNotContain("<li>8001</li>", Get("get_news.aspx"));

        // Setting the last read far in the past makes the feed due again.
        new dbTools("UPDATE Source_Rss SET Source_Rss_LastRead = '2000-01-01T00:00:00.000' WHERE Source_Rss_ID = 101").Run();
        Assert.Contains("<li>8001</li>", Get("get_news.aspx"));
        // Reading the same items again still leaves one row each.
        Assert.Equal(1, Stored(8001));
        Assert.Equal(1, Stored(8002));
    }

    [Fact]
    public void News_GivesTheNewestFirst_WithTheirFields()
    {
        var json = GetJson("news.aspx");
        var news = (JArray)json["message"];

        Assert.True((bool)json["success"]);
        // At most 20 items come back, and at least the two stored here.
        Assert.InRange(news.Count, 2, 20);
        var first = news[0];
        // 8002, published an hour after 8001, comes first.
        Assert.Equal(8002, (long)first["id"]);
        Assert.Equal(101, (int)first["source_id"]);
        Assert.Equal("خبرگزاری", (string)first["source_caption"]);
        Assert.Equal("خبر دو", (string)first["title"]);
        Assert.Equal("http://127.0.0.1/news/8002/two", (string)first["url"]);
        // 11:00 GMT plus three and a half hours; the Persian field shows the same time without
        // seconds.
        Assert.Equal(new DateTime(2035, 1, 1, 14, 30, 0), (DateTime)first["publish"]);
        Assert.Equal("1413/10/11 14:30", (string)first["publish_persian"]);
        // Each item carries a non-empty GUID.
        Assert.NotEqual(Guid.Empty, Guid.Parse((string)first["uni_id"]));
        Assert.Equal(8001, (long)news[1]["id"]);
        // An unknown fn gives the same answer as none.
        Assert.Equal(GetJson("news.aspx?fn=unknown").ToString(), json.ToString());
    }

    [Fact]
    public void Befor_GivesThoseBeforeTheDate()
    {
        // Only items published before the date: 8001 at 13:30 qualifies, 8002 at 14:30 does not.
        var news = (JArray)GetJson("news.aspx?fn=befor&date=2035-01-01T14:00:00")["message"];

        Assert.Equal(8001, (long)news[0]["id"]);
        Assert.All(news, n => Assert.True((DateTime)n["publish"] < new DateTime(2035, 1, 1, 14, 0, 0)));
        // Without a date, befor gives the default list.
        Assert.Equal(GetJson("news.aspx").ToString(), GetJson("news.aspx?fn=befor").ToString());
    }

    [Fact]
    public void After_GivesAllAfterTheDate()
    {
        // Only 8002, at 14:30, is after 14:00.
        var news = (JArray)GetJson("news.aspx?fn=after&date=2035-01-01T14:00:00")["message"];

        Assert.Equal(new long[] { 8002 }, news.Select(n => (long)n["id"]));
        // Without a date, after gives the default list as well.
        Assert.Equal(GetJson("news.aspx").ToString(), GetJson("news.aspx?fn=after").ToString());
    }

    [Fact]
    public void Status_CountsThoseAfterTheDate_AndNeedsADate()
    {
        // From midnight both stored items count; the unnumbered one was never stored.
        Assert.Equal(2, (int)GetJson("news.aspx?fn=status&date=2035-01-01T00:00:00")["message"]);

        // Without a date, success is false and message holds a Persian error text.
        var error = GetJson("news.aspx?fn=status");
        Assert.False((bool)error["success"]);
        Assert.Equal("تاریخ دریافت نشده است!", (string)error["message"]);
    }
}
