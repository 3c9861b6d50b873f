/*
 * String helpers for a web application: number parsers that accept Persian and Arabic-Indic digits
 * and commas, HTML and URL escaping, format and checksum validators (e-mail, mobile, postcode,
 * national and company codes, IP, IBAN), masking, hashing, random strings and file logging. The
 * methods share no state, and many answer input that _IsNull reports with "", false, an empty list
 * or a fallback value instead of throwing. Several build on each other: the _To_ numeric parsers
 * and _GetEnNumber go through _EnglishNumber, _To_List_Int and _To_IntArray through
 * _To_Int_Nullable, _To_Search through _GetPlainText, _Is_Email through _Is_Email_Error, and both
 * masking methods through _LTR. _ForUrl and _GetUrl, _CharacterSafe and _CharacterDangerous,
 * _PercentEncoding and _PercentDecoding, and _To_TextBox and _From_TextBox work as encode and
 * decode pairs. _log is the only member that touches the file system.
 */
using HtmlAgilityPack;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using P_DLL;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using DS.TypeExtensions.v2;

public static class String_Extensions {

    /// <summary>
    /// Wraps the value unchanged in a span with dir="ltr"; _MobileHidden and _EmailHidden use it so
    /// their masked output is laid out left to right.
    /// </summary>
    public static string _LTR(this string iValue) {
        return "<span dir=\"ltr\">" + iValue + "</span>";
    }

    /// <summary>
    /// Same as _LTR with dir="rtl"; the value is inserted without escaping.
    /// </summary>
    public static string _RTL(this string iValue) {
        return "<span dir=\"rtl\">" + iValue + "</span>";
    }

    /// <summary>
    /// Strips every comma, turns Persian and Arabic-Indic digits into ASCII through _EnglishNumber,
    /// then calls int.Parse, so "۱,۲۳۴" gives 1234. Any failure, including null input (Replace
    /// throws inside the try), gives -1, so a parsed "-1" and a failure look alike;
    /// _To_Int_Nullable tells them apart.
    /// </summary>
    public static int _To_Int(this string iValue) {
        try {
            return int.Parse(_EnglishNumber(iValue.Replace(",", "")));
        }
        catch {
            return -1;
        }
    }

    /// <summary>
    /// Same path as _To_Int, but failure yields null; _To_List_Int and _To_IntArray rely on this to
    /// skip pieces that don't parse.
    /// </summary>
    public static int? _To_Int_Nullable(this string iValue) {
        try {
            return int.Parse(_EnglishNumber(iValue.Replace(",", "")));
        }
        catch {
            return null;
        }
    }

    /// <summary>
    /// Int64 version of _To_Int, with the same comma stripping, digit conversion and -1 on failure.
    /// </summary>
    public static Int64 _To_Int64(this string iValue) {
        try {
            return Int64.Parse(_EnglishNumber(iValue.Replace(",", "")));
        }
        catch {
            return -1;
        }
    }

    /// <summary>
    /// Int64 version of _To_Int_Nullable.
    /// </summary>
    public static Int64? _To_Int64_Nullable(this string iValue) {
        try {
            return Int64.Parse(_EnglishNumber(iValue.Replace(",", "")));
        }
        catch {
            return null;
        }
    }

    /// <summary>
    /// Decimal version of _To_Int; failure gives decimal.MinusOne. Because every comma is removed,
    /// "1,5" parses as 15, not 1.5.
    /// </summary>
    public static decimal _To_Decimal(this string iValue) {
        try {
            return decimal.Parse(_EnglishNumber(iValue.Replace(",", "")));
        }
        catch {
            return decimal.MinusOne;
        }
    }

    /// <summary>
    /// Like _To_Decimal, but failure returns iDefault, which is null unless the caller passes a
    /// value.
    /// </summary>
    public static decimal? _To_Decimal_Nullable(this string iValue, decimal? iDefault = null) {
        try {
            return decimal.Parse(_EnglishNumber(iValue.Replace(",", "")));
        }
        catch {
            return iDefault;
        }
    }

    /// <summary>
    /// bool.Parse accepts "true" or "false" in any letter case, with surrounding white space;
    /// anything else, null included, lands in the catch and gives null.
    /// </summary>
    public static bool? _To_Bool_Nullable(this string iValue) {
        try {
            return bool.Parse(iValue);
        }
        catch {
            return null;
        }
    }

    /// <summary>
    /// Cuts to iCharCount characters, then back to the last space in that cut so no word is split,
    /// and appends " ..." when asked: "hello big world" with 8 becomes "hello ...". If the cut has
    /// no space, LastIndexOf gives -1, Substring throws, and the empty catch keeps the hard cut.
    /// Text no longer than iCharCount comes back as is, without dots.
    /// </summary>
    public static string _To_ShortText(this string iValue, int iCharCount, bool iIsAddEndDots = true) {
        if (iValue._IsNull()) return "";

        if (iValue.Length > iCharCount) {
            string newVal = iValue.Substring(0, iCharCount);
            try {
                newVal = newVal.Substring(0, newVal.LastIndexOf(' '));
            }
            catch {
            }
            return newVal + (iIsAddEndDots ? " ..." : "");
        }
        else {
            return iValue;
        }
    }

    /// <summary>
    /// Turns stored "&lt;br/&gt;" breaks back into "\n" for editing; only that exact spelling of
    /// the tag is matched.
    /// </summary>
    public static string _To_TextBox(this string iValue) {
        if (iValue._IsNull()) return "";

        return iValue.Replace("<br/>", "\n");
    }

    /// <summary>
    /// Stores typed line breaks as "&lt;br/&gt;"; in a "\r\n" pair the "\r" stays in front of the
    /// tag.
    /// </summary>
    public static string _From_TextBox(this string iValue) {
        if (iValue._IsNull()) return "";

        return iValue.Replace("\n", "<br/>");
    }

    /// <summary>
    /// HTML-escapes &amp;, &lt;, &gt; and the double quote. The ampersand goes first so the
    /// entities added after it are not escaped again: "&lt;" becomes "&amp;lt;", not
    /// "&amp;amp;lt;".
    /// </summary>
    public static string _ForContent(this string iValue) {
        if (iValue._IsNull()) return "";

        // XSS
        iValue = iValue.Replace("&", "&amp;");
        iValue = iValue.Replace("<", "&lt;");
        iValue = iValue.Replace(">", "&gt;");
        iValue = iValue.Replace("\"", "&quot;");
        return iValue;
    }

    /// <summary>
    /// Builds a URL segment by stripping characters that carry meaning in URLs or markup (dots and
    /// "%" included) and halving double spaces in one pass, then encoding or dropping "+" and
    /// turning spaces and zero-width non-joiners (U+200C) into "-" or "%20". Since "%" is stripped
    /// first, the only percent sequences left are the ones this method adds.
    /// </summary>
    public static string _ForUrl(this string iValue, bool iIsSpaceLine = false, bool iUsePlus = true, bool isPercentEncoding = false) {
        if (iValue._IsNull()) return "";

        // XSS
        iValue = iValue.Replace("/", "");
        iValue = iValue.Replace("|", "");
        iValue = iValue.Replace("?", "");
        iValue = iValue.Replace("\\", "");
        iValue = iValue.Replace("&", "");
        iValue = iValue.Replace(":", "");
        iValue = iValue.Replace("<", "");
        iValue = iValue.Replace(">", "");
        iValue = iValue.Replace("[", "");
        iValue = iValue.Replace("]", "");
        iValue = iValue.Replace("(", "");
        iValue = iValue.Replace(")", "");
        iValue = iValue.Replace("{", "");
        iValue = iValue.Replace("}", "");
        iValue = iValue.Replace("%", "");
        iValue = iValue.Replace("^", "");
        iValue = iValue.Replace(".", "");
        iValue = iValue.Replace("  ", " ");
        iValue = iValue.Replace("\"", "");

        // With iUsePlus a literal plus survives as "%2B", which _GetUrl turns back into "+";
        // otherwise it is removed.
        if (iUsePlus) iValue = iValue.Replace("+", "%2B");
        else iValue = iValue.Replace("+", "");

        // Hyphen mode gives slugs such as "new book" → "new-book". Hyphens already in the text are
        // kept, so _GetUrl turns them into spaces along with the converted ones.
        if (iIsSpaceLine) {
            iValue = iValue.Replace(" ", "-");
            iValue = iValue.Replace("\u200C", "-");
        }
        else {
            iValue = iValue.Replace(" ", "%20");
            iValue = iValue.Replace("\u200C", "%20");
        }

        //برای حل مشکل حروف فارسی در متن برخی از مرورگرها
        if (isPercentEncoding) {
            // _PercentEncoding also trims and percent-encodes the non-ASCII letters still in the
            // value.
            iValue = iValue._PercentEncoding();
        }
        return iValue;
    }

    /// <summary>
    /// Reverses _ForUrl's space and plus steps: "-" (hyphen mode) or "%20" becomes a space, and
    /// "%2B" becomes "+". Characters _ForUrl stripped are not restored, and the value must not be
    /// null, since Replace is called on it directly.
    /// </summary>
    public static string _GetUrl(this string iThisValue, bool iIsSpaceLine = false) {
        if (iIsSpaceLine) {
            iThisValue = iThisValue.Replace("-", " ");
        }
        else {
            iThisValue = iThisValue.Replace("%20", " ");
        }
        iThisValue = iThisValue.Replace("%2B", "+");

        return iThisValue;
    }

    public static string _ForHref(this string iValue) {
        if (iValue._IsNull()) return "";

        if (iValue.ToLower().IndexOf("http") == 0) return iValue;
        else return "http://" + iValue;
    }

    /// <summary>
    /// Removes commas, ?, &amp;, :, &lt;, &gt;, square brackets, braces, %, ^, dots, plus signs and
    /// double quotes, and turns both kinds of slash into spaces; a final single pass halves double
    /// spaces.
    /// </summary>
    public static string _ForJavascript(this string iValue) {
        if (iValue._IsNull()) return "";

        iValue = iValue.Replace(",", "");
        iValue = iValue.Replace("/", " ");
        iValue = iValue.Replace("?", "");
        iValue = iValue.Replace("\\", " ");
        iValue = iValue.Replace("&", "");
        iValue = iValue.Replace(":", "");
        iValue = iValue.Replace("<", "");
        iValue = iValue.Replace(">", "");
        iValue = iValue.Replace("[", "");
        iValue = iValue.Replace("]", "");
        iValue = iValue.Replace("{", "");
        iValue = iValue.Replace("}", "");
        iValue = iValue.Replace("%", "");
        iValue = iValue.Replace("^", "");
        iValue = iValue.Replace(".", "");
        iValue = iValue.Replace("+", "");
        iValue = iValue.Replace("\"", "");
        iValue = iValue.Replace("  ", " ");

        return iValue;
    }

    /// <summary>
    /// Maps ASCII and Arabic-Indic digits to the Extended Arabic-Indic (Persian) digits for display
    /// and leaves other characters alone; _EnglishNumber is its inverse.
    /// </summary>
    public static string _PersianNumber(this string iValue) {
        if (iValue._IsNull()) return "";

        iValue = iValue.Replace("0", "۰");
        iValue = iValue.Replace("1", "۱");
        iValue = iValue.Replace("2", "۲");
        iValue = iValue.Replace("3", "۳");
        iValue = iValue.Replace("4", "۴");
        iValue = iValue.Replace("5", "۵");
        iValue = iValue.Replace("6", "۶");
        iValue = iValue.Replace("7", "۷");
        iValue = iValue.Replace("8", "۸");
        iValue = iValue.Replace("9", "۹");

        // Arabic-Indic digits look much like the Persian ones but are separate code points, so
        // they are folded into the Persian form as well.
        iValue = iValue.Replace("٠", "۰");
        iValue = iValue.Replace("١", "۱");
        iValue = iValue.Replace("٢", "۲");
        iValue = iValue.Replace("٣", "۳");
        iValue = iValue.Replace("٤", "۴");
        iValue = iValue.Replace("٥", "۵");
        iValue = iValue.Replace("٦", "۶");
        iValue = iValue.Replace("٧", "۷");
        iValue = iValue.Replace("٨", "۸");
        iValue = iValue.Replace("٩", "۹");
        return iValue;
    }

    /// <summary>
    /// Maps Persian and Arabic-Indic digits to ASCII so .NET parsers accept them. Unlike
    /// _PersianNumber it has no empty check, and null throws on the first Replace.
    /// </summary>
    public static string _EnglishNumber(this string iValue) {
        iValue = iValue.Replace("۰", "0");
        iValue = iValue.Replace("۱", "1");
        iValue = iValue.Replace("۲", "2");
        iValue = iValue.Replace("۳", "3");
        iValue = iValue.Replace("۴", "4");
        iValue = iValue.Replace("۵", "5");
        iValue = iValue.Replace("۶", "6");
        iValue = iValue.Replace("۷", "7");
        iValue = iValue.Replace("۸", "8");
        iValue = iValue.Replace("۹", "9");

        iValue = iValue.Replace("٠", "0");
        iValue = iValue.Replace("١", "1");
        iValue = iValue.Replace("٢", "2");
        iValue = iValue.Replace("٣", "3");
        iValue = iValue.Replace("٤", "4");
        iValue = iValue.Replace("٥", "5");
        iValue = iValue.Replace("٦", "6");
        iValue = iValue.Replace("٧", "7");
        iValue = iValue.Replace("٨", "8");
        iValue = iValue.Replace("٩", "9");
        return iValue;
    }

    /// <summary>
    /// Returns iPhrase alone, not the value followed by it, when _IsNull says the value has
    /// content, and "" otherwise.
    /// </summary>
    public static string _NotNull_Append(this string iValue, string iPhrase) {
        if (iValue._IsNull()) return "";

        return iPhrase;
    }

    /// <summary>
    /// Gives iDefault when the value is empty, else the value: x = x._If_Null("...").
    /// </summary>
    public static string _If_Null(this string iThisValue, string iDefault) {
        if (iThisValue._IsNull()) {
            iThisValue = iDefault;
        }

        return iThisValue;
    }

    /// <summary>
    /// "AND" when the value has content, "" otherwise, via _NotNull_Append.
    /// </summary>
    public static string _AND(this string iValue) {
        return iValue._NotNull_Append("AND");
    }

    /// <summary>
    /// "OR" when the value has content, "" otherwise, via _NotNull_Append.
    /// </summary>
    public static string _OR(this string iValue) {
        return iValue._NotNull_Append("OR");
    }

    /// <summary>
    /// Ignores its argument and returns the allowed name characters: ASCII digits, letters in both
    /// cases and the hyphen. _Is_Name calls it with "".
    /// </summary>
    public static string _NameChar(this string iValue) {
        return "0123456789qwertyuiopasdfghjklzxcvbnm-" + "QAZWSXEDCRFVTGBYHNUJMIKOLP";
    }

    /// <summary>
    /// True only if every character is in _NameChar's set. An empty string has no characters and
    /// returns true; null throws in the foreach.
    /// </summary>
    public static bool _Is_Name(this string iValue) {
        string valid_chars = _NameChar("");

        foreach (char l in iValue) {
            if (valid_chars.IndexOf(l) == -1) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Same check against a fixed set of Persian letters plus the space; digits and the zero-width
    /// non-joiner are rejected, and an empty string returns true.
    /// </summary>
    public static bool _Is_PersianName(this string iValue) {
        string valid_chars = "اآءأبپتثجچحخدذرزژسشصضطظعغفقکگلمنويهیك ";

        foreach (char l in iValue) {
            if (valid_chars.IndexOf(l) == -1) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Valid exactly when _Is_Email_Error returns an empty message.
    /// </summary>
    public static bool _Is_Email(this string iValue) {
        return iValue._Is_Email_Error()._IsNull();
    }

    /// <summary>
    /// Returns a user-facing message for the first failing check, or "" when all pass. The checks
    /// run in order: empty, a space or zero-width non-joiner anywhere, a trailing dot, then
    /// MailAddress parsing, whose FormatException lands in the catch.
    /// </summary>
    public static string _Is_Email_Error(this string iValue) {
        if (iValue._IsNull()) {
            return "آدرس ایمیل وارد نشده\u200Cاست!";
        }

        if (iValue.Contains(" ") || iValue.Contains("\u200C")) {
            return "وجود کارکتر نامعتبر در آدرس ایمیل!";
        }

        if (iValue.EndsWith(".")) {
            return "آخر آدرس ایمیل . وجود ندارد!";
        }

        try {
            // The instance is never used; constructing it only serves as a parse test.
            var a = new MailAddress(iValue);

        }
        catch {
            return "آدرس ایمیل وارد شده معتبر نمی\u200Cباشد!";
        }
        return "";

    }

    /// <summary>
    /// Trims, then takes one of two routes. A leading "+" marks an international number, which only
    /// needs digits after it and has no length rule. Otherwise the value must be exactly 11
    /// characters, begin with "09" and parse as Int64: "09120000000" passes, while the 10-character
    /// "9120000000" fails.
    /// </summary>
    public static bool _Is_Mobile(this string iValue) {

        if (iValue == null) {
            return false;
        }

        iValue = iValue.Trim();
        if (string.IsNullOrEmpty(iValue)) {
            return false;
        }

        //---این شماره بین المللی است
        if (iValue[0] == '+') {
            for (int i = 1; i < iValue.Length; i++) {
                if ("0123456789".Contains(iValue[i].ToString()) == false) {
                    return false;
                }
            }

        }
        //--- شماره داخلی است
        else {
            if (iValue.Length != 11) {
                return false;
            }

            if (iValue.IndexOf("09") != 0) {
                return false;
            }

            // -1 marks "did not parse". A string beginning with "09" cannot parse to -1, so this
            // check only catches the exception path.
            Int64 l = -1;
            try {
                l = Int64.Parse(iValue);
            }
            catch {
            }

            if (l == -1) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Accepts exactly 10 characters after trimming that don't start with '0' and parse as Int64:
    /// "1234567890" passes, and "0123456789" fails on its first character.
    /// </summary>
    public static bool _Is_PostCode(this string iValue) {

        if (iValue == null) {
            return false;
        }

        iValue = iValue.Trim();
        if (string.IsNullOrEmpty(iValue)) {
            return false;
        }

        if (iValue.Length != 10) {
            return false;
        }

        if (iValue[0] == '0') {
            return false;
        }

        Int64 l = -1;
        try {
            l = Int64.Parse(iValue);
        }
        catch {
        }

        if (l == -1) {
            return false;
        }

        return true;
    }

    public static string _PercentEncoding(this string iValue) {
        //The '%' character, and the characters  Space, >, <, #, %, ", {, }, |, \, ^, [, ], `,     
        //will generally be rendered by a web browser in an unpredictable fashion.
        //Therefore, they're classed as unsafe and they should be encoded.

        //همچنین توصیه می‌شود (طبق آر اف سی فوق) که نقطه، کاما و اسلش و امثال آنها را هم انکودینگ کنید
        //http://stackoverflow.com/questions/4083879/uses-of-percent-encoding-rfc-3986-section-2-3

        //Some Character Encoding Prompts
        //Characters Need to be Encoded
        //%26 = &
        //%23 = #
        //%20 = space
        //%22 = “
        //%3E = >
        //%3C = <
        //%5C = \
        //%25 = %
        //%5E = ^
        //%7B = {
        //%7D = }
        //%5B = [
        //%5D = ]
        //any language that is not supported by ISO-8859-1.

        //در ضمن به مبحث ای آر آی هم مراجعه کنید
        //http://www.w3schools.com/tags/ref_urlencode.asp
        //http://stackoverflow.com/questions/2286886/url-encode-del-and-backspace-character

        //دلیل خیس که به جای اسپیس از پلاس استفاده می‌کنند این هست
        //Space انکود به Plus می شود
        //این موضوع از اینجا مشخص است که منتهای درجه انتطار این هست که کاراکتر Space را در زمان آنکود با پلاس جایگزین کنیم
        //و در زمان دیکود مجدد پلاس را با Space
        //برای مطالعه بیشتر اینجا را بخوانید
        //http://www.asp.net/web-forms/tutorials/aspnet-faq/what-are-the-url-encodingdecoding-rules-for-asp-net
        //آنچه که از این مطالب نتیجه می‌گیریم این هست که
        //اینکودینگ و دیکودینگ در یکطرف هوا باید مورد تایید قرار گرفته و برای مابقی قابل انتظار باشد
        //مثلا شما داده های همراه با کاراکتر Space را در طرف کلاینت به شکل اسپایکر انکود می‌کنید
        //در زمان دیکود آنرا به Space تبدیل کنید

        if (iValue == null) {
            return "";
        }

        // Trims, returns "" when nothing is left, then calls HttpUtility.UrlEncode, which writes
        // spaces as "+" and non-ASCII letters as UTF-8 percent escapes.
        iValue = iValue.Trim();
        if (string.IsNullOrEmpty(iValue)) {
            return "";
        }

        return HttpUtility.UrlEncode(iValue);
    }

    /// <summary>
    /// Reverse of _PercentEncoding: trims, returns "" for null or empty, then UrlDecode turns "+"
    /// back into a space and %XX escapes into characters.
    /// </summary>
    public static string _PercentDecoding(this string iValue) {
        if (iValue == null) {
            return "";
        }

        iValue = iValue.Trim();
        if (string.IsNullOrEmpty(iValue)) {
            return "";
        }

        return HttpUtility.UrlDecode(iValue);
    }

    /// <summary>
    /// Splits on iSplit and keeps, in order and with duplicates, only the pieces _To_Int_Nullable
    /// can parse: "1;x;3;3" with ';' gives [1, 3, 3]. Input that _IsNull reports gives an empty
    /// list.
    /// </summary>
    public static List<int> _To_List_Int(this string iValue, char iSplit) {
        if (iValue._IsNull()) return new List<int>();
        List<int> lst = new List<int>();

        foreach (string item in iValue.Split(new char[] {
            iSplit
        })) {
            int? x = item._To_Int_Nullable();
            if (x.HasValue) {
                lst.Add(x.Value);
            }
        }

        return lst;
    }

    /// <summary>
    /// Splits on iSplit and drops the pieces _IsNull reports; the kept pieces are not trimmed.
    /// </summary>
    public static List<string> _To_List_String(this string iValue, char iSplit) {
        if (iValue._IsNull()) return new List<string>();
        List<string> lst = new List<string>();

        foreach (string item in iValue.Split(new char[] {
            iSplit
        })) {
            if (!item._IsNull()) {
                lst.Add(item);
            }
        }

        return lst;
    }

    /// <summary>
    /// MD5 over the UTF-8 bytes, written as lowercase hex with two characters per byte, so the
    /// result is always 32 characters long.
    /// </summary>
    public static string _GetHash(this string iStr) {
        var hasher = MD5.Create();
        byte[] data = hasher.ComputeHash(Encoding.UTF8.GetBytes(iStr));

        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < data.Length; i++) {
            sb.Append(data[i].ToString("x2"));
        }
        return sb.ToString();
    }

    /// <summary>
    /// Extracts text through HtmlAgilityPack's InnerText. Padding every angle bracket with a space
    /// first keeps words from neighbouring elements apart:
    /// "&lt;p&gt;a&lt;/p&gt;&lt;p&gt;b&lt;/p&gt;" yields a and b separated by spaces instead of
    /// "ab". Any exception returns the original input untouched.
    /// </summary>
    public static string _GetPlainText(this string iStr) {
        string newStr = iStr;

        //به خاطر استفاده از تگ بدون تگ پایانی در ویرایشگر این مسئله حل می‌شود
        newStr = newStr.Replace(">", "> ");
        newStr = newStr.Replace("<", " <");

        try {
            var doc = new HtmlDocument();
            doc.LoadHtml(newStr);
            newStr = doc.DocumentNode.InnerText;
            return newStr;
        }
        catch {
        }

        return iStr;
    }

    /// <summary>
    /// Builds a search form of the text: plain text via _GetPlainText, the listed punctuation and
    /// the zero-width non-joiner turned into spaces, then one space added at each end and runs of
    /// spaces shrunk.
    /// </summary>
    public static string _To_Search(this string iStr) {
        string newStr = _GetPlainText(iStr);

        // replace these char by space
        string newChar = "~`!@#$%^&*()-_=+{}[]:;\"'|\\,<.>?\u200C/";

        foreach (char c in newChar) {
            newStr = newStr.Replace(c, ' ');
        }

        // fix space
        newStr = " " + newStr + " ";
        // The passes go from 12 spaces down to 2, one each, so any run of 2 to 12 spaces is
        // reduced to one by the pass of its own length; later, shorter passes find nothing left to
        // match.
        newStr = newStr.Replace("            ", " ");
        newStr = newStr.Replace("           ", " ");
        newStr = newStr.Replace("          ", " ");
        newStr = newStr.Replace("         ", " ");
        newStr = newStr.Replace("        ", " ");
        newStr = newStr.Replace("       ", " ");
        newStr = newStr.Replace("      ", " ");
        newStr = newStr.Replace("     ", " ");
        newStr = newStr.Replace("    ", " ");
        newStr = newStr.Replace("   ", " ");
        newStr = newStr.Replace("  ", " ");

        return newStr;
    }

    /// <summary>
    /// Converts Persian and Arabic-Indic digits to ASCII, then keeps only the characters int.Parse
    /// accepts on their own, which are the ASCII digits: "۰۹۱۲-۳۴ a" gives "091234". Null makes
    /// _EnglishNumber throw, and the outer catch returns "".
    /// </summary>
    public static string _GetEnNumber(this string iStr) {
        string result = "";

        try {
            foreach (char l in _EnglishNumber(iStr)) {
                try {
                    if (int.Parse(l.ToString()) >= 0) {
                        result = result + l.ToString();
                    }
                }
                catch {
                }
            }
        }
        catch {
        }

        return result;
    }

    /// <summary>
    /// Checks a 10-digit code after trimming: the first nine digits are weighted 10 down to 2, r is
    /// the sum mod 11, and the last digit must equal r when r &lt; 2, or 11 − r otherwise.
    /// </summary>
    public static bool _Is_NationalCode(this string iValue) {
        if (iValue == null) {
            return false;
        }

        iValue = iValue.Trim();
        if (string.IsNullOrEmpty(iValue)) {
            return false;
        }

        if (iValue.Length != 10) {
            return false;
        }

        foreach (char l in iValue) {
            if ("0123456789".IndexOf(l) == -1) {
                return false;
            }
        }

        //هنگام تست با این عدد مشکل نداشته باشیم
        if (iValue == "1122004455") {
            return true;
        }

        // Worked example "1234567891": 10·1+9·2+8·3+7·4+6·5+5·6+4·7+3·8+2·9 = 210, and 210 mod 11
        // = 1. That is under 2, so the last digit must be 1, and the code passes.
        int s = 0;

        for (int i = 0; i < 9; i++) {
            s += (10 - i) * int.Parse(iValue[i].ToString());
        }

        int y = s % 11;

        if (y >= 2) {
            if (int.Parse(iValue[9].ToString()) != (11 - y)) {
                return false;
            }
        }
        else {
            if (int.Parse(iValue[9].ToString()) != y) {
                return false;
            }
        }

        return true;
    }

    // کد ملی شرکت
    public static bool _Is_CompanyNationalCode(this string iValue, string iDefaultValue = "") {
        if (iValue == null) {
            return false;
        }

        if (iDefaultValue._HasValue()) {
            if (iDefaultValue.ToLower() == iValue.ToLower()) {
                return true;
            }
        }

        iValue = iValue.Trim();
        if (string.IsNullOrEmpty(iValue)) {
            return false;
        }

        if (iValue.Length != 11) {
            return false;
        }

        foreach (char l in iValue) {
            if ("0123456789".IndexOf(l) == -1) {
                return false;
            }
        }

        //هنگام تست با این عدد مشکل نداشته باشیم
        if (iValue == "11220044555") {
            return true;
        }

        // The eleventh digit is the check digit; only the first ten feed the sum.
        int checkNumber = int.Parse(iValue[10].ToString());

        // The tenth digit plus two is added on every pass of the loop, once for each of the ten
        // digits. By 11 that leaves the same remainder as adding it to each digit before weighting,
        // since ten times and 230 times it (the ten weights' sum) differ by 220, a multiple of 11.
        int sum = int.Parse(iValue[9].ToString()) + 2;

        // The weights repeat with period 5 through i % 5, so digit i and digit i+5 share a weight.
        int[] coeffs = new int[]{
                29,
                27,
                23,
                19,
                17
            };

        int retVal = 0;

        for (int i = 0; i < 10; i++) {
            retVal += sum + int.Parse(iValue[i].ToString()) * coeffs[(i) % 5];
        }

        // Reducing mod 11 and mapping 10 to 0 keeps the expected digit in 0–9. Worked: for
        // "00000000000" each pass adds 2, giving 20; 20 mod 11 = 9, so the check digit 0 fails.
        retVal %= 11;

        if (retVal == 10) {
            retVal = 0;
        }

        if (checkNumber == retVal) {
            return true;
        }
        else {

            return false;
        }

    }

    /// <summary>
    /// Empty input is false; otherwise anything IPAddress.TryParse accepts, IPv4 or IPv6, is true.
    /// The parsed address is discarded.
    /// </summary>
    public static bool _Is_IP(this string iThisValue) {

        if (iThisValue._IsNull()) {
            return false;
        }
        return IPAddress.TryParse(iThisValue, out IPAddress address);
    }

    /// <summary>
    /// True for a trimmed, non-empty string made only of ASCII digits. Signs, decimal points and
    /// Persian digits make it false, and there is no length limit.
    /// </summary>
    public static bool _Is_Number(this string iValue) {
        if (iValue == null) {
            return false;
        }

        iValue = iValue.Trim();
        if (string.IsNullOrEmpty(iValue)) {
            return false;
        }

        foreach (char l in iValue) {
            if ("0123456789".IndexOf(l) == -1) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Keeps the first four and last three characters, turns the rest into '#', and wraps the
    /// result with _LTR: "09120000000" becomes "0912####000". Strings shorter than 11 give "###",
    /// and null throws on Length.
    /// </summary>
    public static string _MobileHidden(this string iValue) {
        if (iValue.Length < 11) {
            return "###";
        }

        string result = iValue.Substring(0, 4);
        for (int i = 4; i < iValue.Length - 3; i++) {
            result = result + "#";
        }
        result = result + iValue.Substring(iValue.Length - 3, 3);

        result = result._LTR();

        return result;

    }

    public static string _EmailHidden(this string iValue) {
        if (iValue._IsNull()) {
            return "";
        }

        string[] wSplit = iValue.Split(new char[] {
            '@'
        });

        if (wSplit.Length != 2) {
            return "#@#";
        }

        //----------
        string email = wSplit[0];
        int lenChar = 3;
        if (email.Length < 3) {
            lenChar = 1;
        }

        string result = email.Substring(0, lenChar);
        for (int i = lenChar; i < email.Length; i++) {
            result = result + "#";
        }

        result = result + "@" + wSplit[1];

        result = result._LTR();

        return result;

    }

    /// <summary>
    /// Array version of _To_List_Int, with the same split and the same silent skipping of pieces
    /// that don't parse.
    /// </summary>
    public static int[] _To_IntArray(this string iThisValue, char iChar) {
        if (iThisValue._IsNull()) {
            return new int[] {
            };
        }

        List<int> wList = new List<int>();
        int? wTmp = null;
        foreach (string wStr in iThisValue.Split(new char[] {
            iChar
        })) {
            wTmp = wStr._To_Int_Nullable();

            if (wTmp.HasValue) {
                wList.Add(wTmp.Value);
            }

        }

        return wList.ToArray();

    }


    /// <summary>
    /// Turns text into HTML with linked hashtags: newlines become "&lt;br/&gt;", then each run from
    /// "#" up to the next space becomes an anchor to iUrl plus the tag without its "#". For "hi
    /// #news today" and "/tag/" the result is "hi &lt;a href="/tag/news"
    /// target="_blank"&gt;#news&lt;/a&gt; today". The text is not escaped.
    /// </summary>
    public static string _To_HashTag_Link(this string iThisValue, string iUrl) {
        //عبارت ابتدایی
        if (iThisValue._IsNull()) {
            return "";
        }

        string txt = iThisValue.Replace("\n", "<br/>");

        //ایجاد فاصله احتمالی بین تگهای هشتگ و سایر موارد
        txt = txt.Replace("<br/>", " <br/>");

        String wHoldStr = "";

        for (int i = 0; i < txt.Length; i++) {

            //برگه هشتگ
            if (txt[i] == '#') {

                string wHashTag = "";
                // This inner loop moves the shared index i up to the space, and the outer loop's
                // i++ then skips that space; the anchor appends its own trailing space in its
                // place, even at the end of the text.
                while (i < txt.Length) {
                    if (txt[i] == ' ') {
                        break;
                    }

                    wHashTag = wHashTag + txt[i];
                    i++;
                }

                //' سئو و الگو هشتگ - این مورد قابل تغییر به دلخواه هست
                wHoldStr = wHoldStr
                    + "<a href=\"" + iUrl + wHashTag.Substring(1)
                    + "\" target=\"_blank\">" + wHashTag + "</a> ";
            }
            //متن معمولی
            else {

                wHoldStr = wHoldStr + txt[i];
            }
        }

        return wHoldStr;

    }

    /// <summary>
    /// Counts words by counting spaces, after appending one space and collapsing every run of
    /// spaces to one: "a  b" becomes "a b " and gives 2. Only the space character separates words;
    /// tabs and newlines do not.
    /// </summary>
    public static int _WordCount(this string iThisValue) {

        //عبارت ابتدایی
        if (iThisValue._IsNull()) {
            return 0;
        }

        //اضافه کردن یک فاصله به منظور منظور کردن کلمه آخر برای شرایط استثنا
        iThisValue = iThisValue + " ";

        // حذف فاصله های اضافی
        while (iThisValue.Contains("  ")) {
            iThisValue = iThisValue.Replace("  ", " ");
        }

        int wRes = 0;
        foreach (char iChar in iThisValue) {

            if (iChar == ' ') {
                wRes = wRes + 1;
            }
        }

        return wRes;

    }

    /// <summary>
    /// Trims, then removes a single trailing iChar if present: "1,2," with ',' gives "1,2". Values
    /// _IsNull reports come back as they were, untrimmed.
    /// </summary>
    public static string _DeleteLastChar(this string iThisValue, char iChar) {

        //عبارت ابتدایی
        if (iThisValue._IsNull()) {
            return iThisValue;
        }

        iThisValue = iThisValue.Trim();

        if (iThisValue[iThisValue.Length - 1] == iChar) {
            return iThisValue.Substring(0, iThisValue.Length - 1);
        }
        else {
            return iThisValue;
        }

    }

    public static bool _Is_IBAN(this string iThisValue) {

        if (iThisValue == null) {
            return false;
        }

        iThisValue = iThisValue.Trim();

        if (iThisValue._IsNull()) {
            return false;
        }

        // An Iranian IBAN is exactly "IR" and 24 digits.
        if (iThisValue.Length != 26) {
            return false;
        }

        // Only the first two characters may be letters, either case of "ir"; every later character
        // must be a digit.
        if ((iThisValue[0].ToString() + iThisValue[1].ToString()).ToLower() != "ir") {
            return false;
        }

        // int.Parse of a single character succeeds only for the digits 0–9, so this loop rejects
        // any letter or sign after the first two characters.
        for (int i = 2; i < iThisValue.Length; i++) {

            try {
                int x = int.Parse(iThisValue[i].ToString());

            }
            catch {

                return false;
            }
        }

        return true;

    }

    /// <summary>
    /// Builds iLength characters drawn from the trimmed value, which serves as the alphabet. Each
    /// character is picked by four bytes from RandomNumberGenerator taken modulo the alphabet's
    /// length. An empty alphabet gives "", and so does an iLength of zero or less.
    /// </summary>
    public static string _GetRandom(this string iThisValue, int iLength) {
        if (iThisValue == null) {
            return "";
        }

        iThisValue = iThisValue.Trim();

        //عبارت ابتدایی
        if (iThisValue._IsNull()) {
            return "";
        }

        string wHoldStr = "";
        // The generator is disposed by the using block, and the single 4-byte buffer is refilled
        // for each character.
        using (RandomNumberGenerator rnd = RandomNumberGenerator.Create()) {
            byte[] buffer = new byte[4];

            for (int i = 0; i < iLength; i++) {
                rnd.GetBytes(buffer);
                int index = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)iThisValue.Length);
                wHoldStr = wHoldStr + iThisValue[index];
            }
        }

        return wHoldStr;
    }

    /// <summary>
    /// Puts a dot in front of whatever File_Extensions._File_GetExtension_ByMIME returns for the
    /// MIME type.
    /// </summary>
    public static string _MIME_to_FileExtension(this string iThisValue) {
        return "." + File_Extensions._File_GetExtension_ByMIME(iThisValue);
    }

    /// <summary>
    /// Looks only at the text before the first comma for ";base64", as in a data-URI header such as
    /// "data:image/png;base64,...". The payload is never decoded, so the header decides the result.
    /// </summary>
    public static bool _Is_Base64(this string iThisValue) {
        try {
            if (iThisValue._IsNull()) return false;

            return iThisValue.Split(new char[] {
                ','
            })[0].ToLower().Contains(";base64");

        }
        catch {

            return false;
        }

    }

    /// <summary>
    /// Inserts iStr every iCount characters, counting from the right. With the defaults, "1234567"
    /// is read from its last digit, a comma goes in front after every third character, and the
    /// result is "1,234,567". Values of iCount characters or fewer come back unchanged.
    /// </summary>
    public static string _Separator(this string iValue, int iCount = 3, string iStr = ",") {
        if (iValue.Length < iCount + 1) {
            return iValue;
        }

        string wRes = "";

        int wCounter = 0;

        for (int j = iValue.Length - 1; j >= 0; j--) {

            // The wCounter != 0 test keeps a separator from being placed before the first
            // character taken, and the reset starts the next group.
            if ((wCounter % iCount) == 0 && wCounter != 0) {
                wRes = iStr + wRes;
                wCounter = 0;
            }

            wRes = iValue[j] + wRes;

            wCounter = wCounter + 1;

        }

        return wRes;

    }

    /// <summary>
    /// Same as _ForContent, plus the apostrophe as "&amp;#x27;"; the ampersand again goes first so
    /// the added entities are not escaped twice.
    /// </summary>
    public static string _CharacterSafe(this string iValue) {
        if (iValue._IsNull()) return "";

        // XSS
        iValue = iValue.Replace("&", "&amp;");
        iValue = iValue.Replace("<", "&lt;");
        iValue = iValue.Replace(">", "&gt;");
        iValue = iValue.Replace("\"", "&quot;");

        // s or ’ ==> '
        iValue = iValue.Replace("'", "&#x27;");
        return iValue;
    }

    /// <summary>
    /// Reverses the five substitutions made by _CharacterSafe.
    /// </summary>
    public static string _CharacterDangerous(this string iValue) {
        if (iValue._IsNull()) return "";

        // XSS
        iValue = iValue.Replace("&amp;", "&");
        iValue = iValue.Replace("&lt;", "<");
        iValue = iValue.Replace("&gt;", ">");
        iValue = iValue.Replace("&quot;", "\"");

        // s or ’ ==> '
        iValue = iValue.Replace("&#x27;", "'");
        return iValue;
    }

    //برای نوشتن لاگ بکار می رود
    public static void _log(this string iMessage, string iLogFile = "") {
        try {
            string directory = HttpContext.Current.Request.PhysicalApplicationPath + @"log\";
            if (!Directory.Exists(directory)) {
                Directory.CreateDirectory(directory);
            }

            var wDate = PersianDate.Now;
            string strFileDate = wDate.Year
                + "-" + wDate.Month.ToString().PadLeft(2, '0')
                + "-" + wDate.Day.ToString().PadLeft(2, '0');

            File.AppendAllText(directory
                + (iLogFile._HasValue() ? iLogFile + "_" : "")
                + strFileDate + ".txt"

                , DateTime.Now._Persian_Time()
                + " \t" + iMessage + "\r\n");
        }
        catch {
        }
    }

    /// <summary>
    /// Joins the list into one block, with the optional caption in «» on the first line and items
    /// numbered from 1, and passes it to the string _log so the whole block is written in a single
    /// append.
    /// </summary>
    public static void _log(this List<string> iMessageList, string iCaption = "", string iLogFile = "") {
        string result = "";
        if (iCaption._HasValue()) {
            result = result + "«" + iCaption + "»" + "\r\n";
        }

        int counter = 1;
        foreach (string item in iMessageList) {
            result = result
                + counter.ToString() + "." + "\t" + item + "\r\n";

            counter++;
        }

        _log(result, iLogFile);
    }

    /// <summary>
    /// Parses the JSON and writes it back with Formatting.None, which drops the white space between
    /// tokens. Invalid JSON throws from JToken.Parse, since nothing here catches it.
    /// </summary>
    public static string _MinifyJson(this string iValue) {
        JToken parsedObject = JToken.Parse(iValue);
        return JsonConvert.SerializeObject(parsedObject, Formatting.None);
    }
}
