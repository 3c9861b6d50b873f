/*
 * Unit tests of the string, object, bool, list, file and request extension methods, each fact
 * feeding literal inputs and comparing against the exact outputs expected. The log and page tests
 * put a fake HttpContext into HttpContext.Current and clear it in a finally block, so later tests
 * run without one. The file tests work in fresh folders under the temp path. Filter and Colour
 * give the JSON, URL-text and list tests a type with a mix of property kinds.
 */
using DS.TypeExtensions.v2;
using melsavio.MainClass;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using Xunit;

// The extension methods of 004_v2 (and _Query_Date of 001).
public class ExtensionTests
{
    /// <summary>
    /// Its values are written and read back by name in the URL-text round trip.
    /// </summary>
    public enum Colour { Red, Green }

    /// <summary>
    /// Target type for the JSON, URL-text and list tests; its properties cover int, string, bool,
    /// DateTime, nullable DateTime, list, array and enum, so each kind is written and read back.
    /// </summary>
    public class Filter
    {
        public int Page { get; set; }
        public string Title { get; set; }
        public bool IsNew { get; set; }
        public DateTime From { get; set; }
        /// <summary>
        /// Left null in the URL round trip, where it is omitted from the text and comes back null.
        /// </summary>
        public DateTime? To { get; set; }
        public List<int> Ids { get; set; }
        public string[] Tags { get; set; }
        public Colour Colour { get; set; }
    }

    // The log and page tests make a web context, after which Mono's ConfigurationManager reads the site's
    // configuration, which a test run lacks: dbTools reads its "db" setting before that.
    static ExtensionTests()
    {
        Assert.NotNull(dbTools.Global_dbConnection);
    }

    /// <summary>
    /// Only a name; the saving methods below create the folders they write to.
    /// </summary>
    static string NewFolder()
    {
        return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    }

    [Fact]
    public void ReadsNumbersFromPersianText()
    {
        // Persian digits and the thousands comma are read as 1234, while text with no number gives
        // -1 and the nullable form gives null.
        Assert.Equal(1234, "۱,۲۳۴"._To_Int());
        Assert.Equal(-1, "x"._To_Int());
        Assert.Null("x"._To_Int_Nullable());
        // The first digit is an Arabic-Indic five; the value is beyond int range, so only the
        // 64-bit reader can hold it.
        Assert.Equal(5000000000L, "٥000000000"._To_Int64());
        Assert.Null(((string)null)._To_Int64_Nullable());
        Assert.Equal(12.5m, "۱۲.۵"._To_Decimal());
        Assert.Equal(3m, "x"._To_Decimal_Nullable(3m));
        Assert.True("True"._To_Bool_Nullable());
        Assert.Null("yes"._To_Bool_Nullable());
        // Parts that are not numbers, like "a", are skipped rather than failing the whole array,
        // and Persian digits in a part are converted.
        Assert.Equal(new[] { 1, 3 }, "1,a,۳"._To_IntArray(','));
        Assert.Equal(new List<int> { 1, 3 }, "1;;3"._To_List_Int(';'));
        // Empty and blank parts are dropped.
        Assert.Equal(new List<string> { "a", "b" }, "a,, ,b"._To_List_String(','));
        // Persian and Arabic-Indic digits both map to Latin ones, and the other method maps Latin
        // ones to Persian.
        Assert.Equal("12", "۱٢"._EnglishNumber());
        Assert.Equal("۱۲", "1٢"._PersianNumber());
        // Keeps only the digits, so "a۱-b2" gives "12".
        Assert.Equal("12", "a۱-b2"._GetEnNumber());
    }

    [Fact]
    public void ValidatesNamesMailAndPhone()
    {
        // A hyphen and digits are allowed in a name but a space is not; Latin letters fail the
        // Persian name check.
        Assert.True("abc-1"._Is_Name());
        Assert.False("ab c"._Is_Name());
        Assert.True("علی رضا"._Is_PersianName());
        Assert.False("Ali"._Is_PersianName());
        Assert.True("a.b@example.com"._Is_Email());
        // The error variant returns a Persian message instead of a bool, here for the space in the
        // address.
        Assert.Equal("وجود کارکتر نامعتبر در آدرس ایمیل!", "a b@c.com"._Is_Email_Error());
        Assert.False("a@b.com."._Is_Email());
        // A mobile number is accepted with a leading 0 or +98, and rejected with neither or with a
        // letter in it.
        Assert.True("09121234567"._Is_Mobile());
        Assert.True("+989121234567"._Is_Mobile());
        Assert.False("9121234567"._Is_Mobile());
        Assert.False("0912123456a"._Is_Mobile());
        Assert.True("1234567890"._Is_PostCode());
        // A postcode with a leading zero is refused.
        Assert.False("0123456789"._Is_PostCode());
    }

    [Fact]
    public void ValidatesCodesAndNumbers()
    {
        // The two codes differ only in the last digit, so that digit is checked against the
        // others.
        Assert.True("0000000019"._Is_NationalCode());
        Assert.False("0000000018"._Is_NationalCode());
        Assert.True("14100000004"._Is_CompanyNationalCode());
        Assert.False("14100000005"._Is_CompanyNationalCode());
        // With "X" as the second argument, "x" passes though it has no digits.
        Assert.True("x"._Is_CompanyNationalCode("X"));
        Assert.True("127.0.0.1"._Is_IP());
        Assert.False("300.1.1.1"._Is_IP());
        Assert.True("123"._Is_Number());
        Assert.False("12a"._Is_Number());
        // Only text carrying the data: prefix counts as Base64 here; the bare payload is refused.
        Assert.True("data:image/png;base64,AAAA"._Is_Base64());
        Assert.False("AAAA"._Is_Base64());
    }

    [Fact]
    public void Is_IBAN_NeedsIRAnd24Digits()
    {
        // The prefix is matched without regard to case, and exactly 24 digits must follow; a
        // letter among them fails.
        Assert.True(("IR" + new string('1', 24))._Is_IBAN());
        Assert.True(("ir" + new string('1', 24))._Is_IBAN());
        Assert.False(("IR" + new string('1', 23))._Is_IBAN());
        Assert.False(("IR" + new string('1', 25))._Is_IBAN());
        Assert.False(("IR" + new string('1', 23) + "a")._Is_IBAN());
    }

    [Fact]
    public void UrlText_RoundTrips()
    {
        // Space becomes %20 and plus %2B, while the slash and question mark are removed; _GetUrl
        // decodes back to "a b+c".
        Assert.Equal("a%20b%2Bc", "a b/+c?"._ForUrl());
        Assert.Equal("a b+c", "a b/+c?"._ForUrl()._GetUrl());
        // With true, spaces become hyphens; _GetUrl(true) turns hyphens back into spaces,
        // _GetUrl(false) leaves them.
        Assert.Equal("a-b", "a b"._ForUrl(true)._GetUrl(false));
        Assert.Equal("a b", "a b"._ForUrl(true)._GetUrl(true));
        // These flags encode twice: the space goes to %20 and its percent sign then to %25.
        Assert.Equal("a%2520b", "a b"._ForUrl(false, true, true));
        // Outer spaces are trimmed and inner ones become plus signs, as in form encoding.
        Assert.Equal("a+%26+b", " a & b "._PercentEncoding());
        Assert.Equal("a & b", "a+%26+b"._PercentDecoding());
        // A scheme is added only when none is present, and an upper-case one is recognised.
        Assert.Equal("http://x.com", "x.com"._ForHref());
        Assert.Equal("HTTPS://x.com", "HTTPS://x.com"._ForHref());
        // The slash, comma and question mark are removed in a way that leaves single spaces,
        // giving "a b c".
        Assert.Equal("a b c", "a/b, c?"._ForJavascript());
    }

    [Fact]
    public void Markup_IsEscapedAndRestored()
    {
        // Angle brackets, ampersand and double quote are escaped, but the apostrophe is left.
        Assert.Equal("&lt;a href=&quot;x&quot;&gt;&amp;'", "<a href=\"x\">&'"._ForContent());
        // _CharacterSafe also escapes the apostrophe as &#x27;, and _CharacterDangerous restores
        // all of it, ampersand included.
        Assert.Equal("&lt;b&gt;&#x27;", "<b>'"._CharacterSafe());
        Assert.Equal("<b>'&", "<b>'&"._CharacterSafe()._CharacterDangerous());
        Assert.Equal("<span dir=\"ltr\">a</span>", "a"._LTR());
        Assert.Equal("<span dir=\"rtl\">a</span>", "a"._RTL());
        // <br/> and newline are swapped in each direction.
        Assert.Equal("a\nb", "a<br/>b"._To_TextBox());
        Assert.Equal("a<br/>b", "a\nb"._From_TextBox());
        // The tag word without # is appended to the given prefix to form the link, and the link
        // text keeps the #.
        Assert.Equal("a <a href=\"/tag/b\" target=\"_blank\">#b</a> c", "a #b c"._To_HashTag_Link("/tag/"));
        // Tags are stripped but the spacing around them stays, so the test trims and collapses
        // repeated spaces before comparing.
        Assert.Equal("a b", "<p>a</p><b>b</b>"._GetPlainText().Trim().Replace("   ", " ").Replace("  ", " "));
        // Tags, hyphen and comma become spaces, runs of spaces collapse, and one space pads each
        // end.
        Assert.Equal(" a b c ", "<p>a</p>-b,  c"._To_Search());
    }

    [Fact]
    public void TextIsShortenedCountedAndMasked()
    {
        // Within 8 characters the text is cut back to a word boundary and followed by "..."; with
        // false it is cut at exactly 9 characters and nothing is added.
        Assert.Equal("hello ...", "hello world foo"._To_ShortText(8));
        Assert.Equal("helloworl", "helloworldfoo"._To_ShortText(9, false));
        // A double space does not add an empty word.
        Assert.Equal(3, "a b  c"._WordCount());
        // Outer spaces are trimmed before the trailing comma is removed.
        Assert.Equal("1,2", " 1,2, "._DeleteLastChar(','));
        // A comma goes every three digits from the right; three digits or fewer get none.
        Assert.Equal("1,234,567", "1234567"._Separator());
        Assert.Equal("123", "123"._Separator());
        // The middle four digits are replaced by # and the result is wrapped in a left-to-right
        // span.
        Assert.Equal("<span dir=\"ltr\">0912####567</span>", "09121234567"._MobileHidden());
        // The last character before @ becomes #; text with no @ gives "#@#".
        Assert.Equal("<span dir=\"ltr\">abc#@x.com</span>", "abcd@x.com"._EmailHidden());
        Assert.Equal("#@#", "abcd"._EmailHidden());
    }

    [Fact]
    public void SqlJoinersDefaultsAndHashes()
    {
        // A joiner is returned only when the condition text is not empty.
        Assert.Equal("AND", "a=1"._AND());
        Assert.Equal("", ""._OR());
        // For a non-empty text the call returns the appended value "x".
        Assert.Equal("x", "a"._NotNull_Append("x"));
        // Blank text counts as null and is replaced by the default.
        Assert.Equal("بدون عنوان", " "._If_Null("بدون عنوان"));
        Assert.Equal("a", "a"._If_Null("b"));
        // Even empty input yields text containing Q.
        Assert.Contains("Q", ""._NameChar());
        // The lowercase hex MD5 digest of "abc".
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", "abc"._GetHash());
        // Twenty characters, each drawn from the given text.
        var random = "ab"._GetRandom(20);
        Assert.Equal(20, random.Length);
        Assert.All(random, c => Assert.Contains(c, "ab"));
        // Whitespace outside strings is removed.
        Assert.Equal("{\"a\":[1,2]}", "{ \"a\" : [ 1, 2 ] }"._MinifyJson());
    }

    [Fact]
    public void Log_WritesTheDaysFileInTheSitesLogFolder()
    {
        // As the host does, the application's folder is given to the AppDomain.
        AppDomain.CurrentDomain.SetData(".appPath", Path.GetTempPath());
        // SimpleWorkerRequest roots the request at the temp folder, so the log folder below lands
        // in the temp path.
        HttpContext.Current = new HttpContext(new SimpleWorkerRequest("/", Path.GetTempPath(), "default.aspx", "", TextWriter.Null));
        // A fresh caption makes the log file new, so its first lines are the ones written here.
        var caption = "t" + Guid.NewGuid().ToString("N");
        var folder = Path.Combine(HttpContext.Current.Request.PhysicalApplicationPath, "log");
        try
        {
            "one"._log(caption);
            // A list is logged as a line ending in its caption «list», then one numbered line per
            // item.
            new List<string> { "a", "b" }._log("list", caption);
        }
        finally
        {
            // Cleared so the web context does not carry into other tests.
            HttpContext.Current = null;
        }

        // The day's file name is the caption, then the Persian year, month and day with two-digit
        // month and day.
        var today = P_DLL.PersianDate.Now;
        var lines = File.ReadAllLines(Path.Combine(folder, caption + "_" + today.Year + "-" + today.Month.ToString("00") + "-" + today.Day.ToString("00") + ".txt"));
        // A plain entry is the time as hh:mm:ss, a space, a tab and the text.
        Assert.Matches(@"^\d\d:\d\d:\d\d \tone$", lines[0]);
        Assert.EndsWith("«list»", lines[1]);
        Assert.Equal("1.\ta", lines[2]);
        Assert.Equal("2.\tb", lines[3]);
    }

    [Fact]
    public void ObjectsAsJson()
    {
        // Null properties are left out unless true is passed.
        Assert.Equal("{\"a\":1}", new { a = 1, b = (string)null }._ToJson());
        Assert.Equal("{\"a\":1,\"b\":null}", new { a = 1, b = (string)null }._ToJson(true));
        Assert.Equal(7, "{\"Page\":7}"._FromJson<Filter>().Page);
        // Bad JSON yields an object with default values instead of throwing.
        Assert.Equal(0, "{bad"._FromJson<Filter>().Page);
        var file = Path.GetTempFileName();
        File.WriteAllText(file, "{\"Title\":\"t\"}");
        // Reads the file's text and parses it into Filter.
        Assert.Equal("t", file._JsonFromFile<Filter>().Title);
        Assert.True(((object)null)._IsNull());
        // Blank strings and empty lists count as null too.
        Assert.True(" "._IsNull());
        Assert.True(new List<int>()._IsNull());
        Assert.True(new[] { 1 }._HasValue());
    }

    [Fact]
    public void ObjectsAsUrlText_RoundTrip()
    {
        // Sets every property but To; From has a time of day that the text form drops.
        var filter = new Filter { Page = 2, Title = "a b", IsNew = true, From = new DateTime(2023, 2, 12, 13, 50, 0), To = null, Ids = new List<int> { 1, 2 }, Tags = new[] { "x y", "z" }, Colour = Colour.Green };

        var text = filter._ToUrl();
        var back = text._FromUrl<Filter>();

        // Each property is written as Name:value| in declaration order: the null To is left out,
        // text is percent-encoded, lists are comma-joined, the enum goes by name, and the date is
        // the Persian 1401-11-23 for 12 February 2023.
        Assert.Equal("Page:2|Title:a%20b|IsNew:True|From:1401-11-23|Ids:1,2|Tags:x%20y,z|Colour:Green|", text);
        Assert.Equal(2, back.Page);
        Assert.Equal("a b", back.Title);
        Assert.True(back.IsNew);
        // Only the date comes back, at midnight.
        Assert.Equal(new DateTime(2023, 2, 12), back.From);
        Assert.Null(back.To);
        Assert.Equal(new List<int> { 1, 2 }, back.Ids);
        Assert.Equal(new[] { "x y", "z" }, back.Tags);
        Assert.Equal(Colour.Green, back.Colour);
        // A Persian date fills a nullable DateTime as well.
        Assert.Equal(new DateTime(2023, 2, 12), "To:1401-11-23|"._FromUrl<Filter>().To);
        // Month 13 and day 40 are not a date, so From stays DateTime.MinValue.
        Assert.Equal(DateTime.MinValue, "From:1401-13-40|Page:0|"._FromUrl<Filter>().From);
        // Empty text gives Page -1, not the default 0.
        Assert.Equal(-1, ""._FromUrl<Filter>().Page);
    }

    [Fact]
    public void ListsToStringsAndShuffled()
    {
        var list = new List<Filter> { new Filter { Title = "a" }, new Filter(), new Filter { Title = "c" } };
        // The Title of each item, with the null one skipped.
        Assert.Equal(new List<string> { "a", "c" }, list._ToListString("Title"));
        // The order is random, so only the elements are compared, after sorting.
        var shuffled = new List<int> { 1, 2, 3, 4 }._Random<int>();
        Assert.Equal(new[] { 1, 2, 3, 4 }, shuffled.OrderBy(i => i));
        // Object items are cast to the requested type.
        Assert.Equal(new[] { "a", "b" }, new object[] { "b", "a" }._Random<string>().OrderBy(s => s));
    }

    [Fact]
    public void ReadsRequestValuesOfAPage()
    {
        var page = new Page();
        // A query holding ID, two numbers, a text, an ISO date and a non-number.
        var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/p.aspx", "ID=5&n=7&s=abc&date=2024-03-01T10:00:00&bad=x"), new HttpResponse(TextWriter.Null));
        // SetContext is non-public, so reflection is used to give the page this context.
        typeof(Page).GetMethod("SetContext", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.Invoke(page, new object[] { context });
        // The same context is also made current, and reset in the finally block.
        HttpContext.Current = context;
        try
        {
            // _ID reads the ID query value, as int or as 64-bit.
            Assert.Equal(5, page._ID());
            Assert.Equal(5L, page._ID_int64());
            Assert.Equal(7, page._Query_int("n"));
            // A value that is not a number gives -1.
            Assert.Equal(-1, page._Query_int("bad"));
            Assert.Equal("abc", page._Query_Str("s"));
            // A missing key gives the default passed as the second argument.
            Assert.Equal("none", page._Query_Str("missing", "none"));
            Assert.Equal(new DateTime(2024, 3, 1, 10, 0, 0), page._Query_Date("date"));
            // A value that is not a date gives null.
            Assert.Null(page._Query_Date("bad"));
            // The request has no body, so the text is empty and the typed form has default values.
            Assert.Equal("", page._Body());
            Assert.Equal(0, page._Body<Filter>().Page);
        }
        finally
        {
            HttpContext.Current = null;
        }
    }

    [Fact]
    public void BoolCaptionsAndSqlValues()
    {
        // As SQL literals, true is 1, false 0 and a null bool NULL.
        Assert.Equal("1", true._Sql_Value());
        Assert.Equal("NULL", ((bool?)null)._Sql_Value());
        Assert.Equal("0", ((bool?)false)._Sql_Value());
        Assert.Equal("فعال", true._Caption_ActiveDeactive());
        Assert.Equal("", ((bool?)null)._Caption_ActiveDeactive());
        Assert.Equal("زن", false._Caption_ManWoman());
        Assert.Equal("جناب آقای", ((bool?)true)._Caption_SexCaption());
        Assert.Equal("خیر", false._Caption_YesNo());
        // For null the confirm caption gives its own word, while the active caption above gives
        // empty text; false gets a different word.
        Assert.Equal("بررسی نشده", ((bool?)null)._Caption_ConfirmUnConfirm());
        Assert.Equal("عدم تایید", false._Caption_ConfirmUnConfirm());
        // The third argument is used for null; with two arguments, true picks the first.
        Assert.Equal("n", ((bool?)null)._Caption("t", "f", "n"));
        Assert.Equal("t", true._Caption("t", "f"));
    }

    [Fact]
    public void FileTypesFromMimeAndName()
    {
        Assert.Equal("png", "image/png"._File_GetExtension_ByMIME());
        // Both MIDI types give "mid"; an unknown type gives empty text.
        Assert.Equal("mid", "audio/midi"._File_GetExtension_ByMIME());
        Assert.Equal("mid", "audio/x-midi"._File_GetExtension_ByMIME());
        Assert.Equal("", "image/unknown"._File_GetExtension_ByMIME());
        // Unlike _File_GetExtension_ByMIME, this result includes the dot.
        Assert.Equal(".jpg", "image/jpeg"._MIME_to_FileExtension());
        // Takes the text after the last dot, lower-cased; a name without a dot gives empty text.
        Assert.Equal("jpg", "Photo.Final.JPG"._File_GetExtension_ByFileName());
        Assert.Equal("", "README"._File_GetExtension_ByFileName());
        // Read from the MIME type in the data URI header.
        Assert.Equal("gif", "data:image/gif;base64,R0lG"._File_Base64_GetExtension());
    }

    [Fact]
    public void FilesAndImagesAreSaved()
    {
        // A 40 by 20 PNG is built in memory and turned into a data URI for the Base64 savers.
        var folder = NewFolder();
        string png;
        using (var image = new Bitmap(40, 20))
        using (var stream = new MemoryStream())
        {
            image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            png = "data:image/png;base64," + Convert.ToBase64String(stream.ToArray());
        }

        // The path uses backslashes, yet the folder "a" is found under the platform separator
        // after the call.
        Assert.True((folder + "\\a\\x.txt")._Directory_Exists());
        Assert.True(Directory.Exists(Path.Combine(folder, "a")));
        // Missing folders on the way are created.
        Assert.True(png._File_Base64_Save(folder + "\\raw\\a.png"));
        // Width, height and byte size are read from the saved file.
        var raw = Path.Combine(folder, "raw", "a.png")._File_GetData();
        Assert.Equal(40, raw.width);
        Assert.Equal(20, raw.height);
        Assert.True(raw.size > 0);
        // On this host GDI+ takes a backslash as part of the file name, so what it writes is not
        // read back here; the return values tell that the images were written.
        Assert.True(png._File_Base64_Save_Image(folder + "\\small\\a.png", 10));
        Assert.True(Path.Combine(folder, "raw", "a.png")._File_Image_Thum_Save(folder + "\\thumb\\a.png", 4));
        Assert.True(new Bitmap(6, 6)._File_Image_Save(folder + "\\same\\b.png"));
        "متن"._FileWrite(Path.Combine(folder, "t.txt"));
        Assert.Equal("متن", Path.Combine(folder, "t.txt")._FileRead());
    }

    [Fact]
    public void ImageSave_GivesFalseWhenTheFileCannotBeWritten()
    {
        // Each case returns false rather than throwing: a place that cannot be written, a bare
        // file name, and text that is not Base64.
        Assert.False(new Bitmap(4, 4)._File_Image_Save("/proc/self\\melsavio.png"));
        Assert.False(new Bitmap(4, 4)._File_Image_Save("no-folder.png"));
        Assert.False("not base64"._File_Base64_Save(NewFolder() + "\\x.png"));
    }

    [Fact]
    public void StringArraysAndLists()
    {
        // The separator may be a char or a string; an empty array or list gives empty text.
        Assert.Equal("a,b", new[] { "a", "b" }._ToString(','));
        Assert.Equal("a - b", new[] { "a", "b" }._ToString(" - "));
        Assert.Equal("", new string[0]._ToString(','));
        Assert.Equal("a;b", new List<string> { "a", "b" }._ToString(';'));
        Assert.Equal("", new List<string>()._ToString(";"));
        // The match ignores case.
        Assert.True(new[] { "Tehran", "Shiraz" }._IsIn("tehran"));
        Assert.False(new List<string> { "Tehran" }._IsIn("Qom"));
    }
}
