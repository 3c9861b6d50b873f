/*
 * Describes an RSS source row and holds the queries the feed reader needs. list picks the feeds
 * that are due, and set_read stamps a feed after it is processed. get_NewsID pulls a numeric story
 * ID out of an item URL, using a pattern chosen by source.
 */
using System.Collections.Generic;
using System.Web;

namespace melsavio.MainClass
{
    public class objSourceRSS
    {
        public int Source_Rss_ID { get; set; }
        public int Source_ID { get; set; }
        public string Source_Caption { get; set; }
        public int Lan_ID { get; set; }
        public int Category_ID { get; set; }
        public string Category_Caption { get; set; }
        public string Source_Rss_Url { get; set; }

        /// <summary>
        /// لیست منابع رسانه ای که فعال هستند
        /// </summary>
        public static List<objSourceRSS> list()
        {
            // A feed is due only when the feed and its source are both active and its last read is
            // older than its interval in minutes. For example, with an interval of 15, a last read
            // at 10:00 and a current time of 10:20, 10:00 is before 10:05, so the feed is listed.
            return new dbTools(@"
SELECT      Source_Rss.Source_Rss_ID, Source_Rss.Source_ID, Source_Info.Source_Caption, Source_Rss.Lan_ID, Source_Rss.Category_ID, Category_Info.Category_Caption, Source_Rss.Source_Rss_Url
FROM        Source_Rss 
INNER JOIN
            Category_Info ON Source_Rss.Category_ID = Category_Info.Category_ID 
INNER JOIN
            Source_Info ON Source_Rss.Source_ID = Source_Info.Source_ID
WHERE       (Source_Rss.Source_Rss_IsActive = 1) AND (Source_Rss.Source_Rss_LastRead < DATEADD(mi, - Source_Rss.Source_Rss_IntervalRead, GETDATE())) AND (Source_Info.Source_IsActive = 1)").Get_List<objSourceRSS>();
        }

        public static void set_read(int iSourceRssID)
        {
            // Resets the interval clock that list checks, so the feed is skipped until its
            // interval has passed again.
            new dbTools($@"
UPDATE      Source_Rss
SET         Source_Rss_LastRead = GETDATE()
WHERE       (Source_Rss_ID = {iSourceRssID.ToString()})").Run();
        }

        /// <summary>
        /// گرفتن  آی دی  یک خبر از آدرس خبر
        /// </summary>
        public static long? get_NewsID(int iSourceID, string iUrl)
        {
            if (string.IsNullOrEmpty(iUrl)) return null;

            long? _ID = null;
            System.Text.RegularExpressions.Match _Match = null;
            try
            {
                // Source IDs not listed here give null, and the caller then skips the item.
                switch (iSourceID)
                {
                    case 101:
                    case 102:
                    case 103:
                    case 1001:
                    case 1002:
                    case 1003:
                    case 1004:
                        // For example, ".../news/12345/title" gives 12345. Only the first run of
                        // digits after "/news/" is taken.
                        _Match = System.Text.RegularExpressions.Regex.Match(iUrl, @"/news/(\d+)");
                        // A digit run too long for a long makes Parse throw. The empty catch then
                        // leaves _ID as null.
                        if (_Match.Success) _ID = long.Parse(_Match.Groups[1].Value);
                        break;
                    case 1005:
                        _Match = System.Text.RegularExpressions.Regex.Match(iUrl, @"/shownews/(\d+)");
                        if (_Match.Success) _ID = long.Parse(_Match.Groups[1].Value);
                        break;
                }
            }
            catch { }

            return _ID;
        }
    }
}
