/*
 * Describes a news story that is saved by the feed reader and served as JSON by the news page. The
 * attributes set the JSON names, and JsonIgnore keeps internal fields out of the output. add sends
 * one story to the News_Add procedure. The static queries read stories with status 30100, newest
 * first. list_last and list_befor page backward 20 at a time, list_after returns every newer
 * story, and status counts them.
 */
using Newtonsoft.Json;
using P_DLL;
using System;
using System.Collections.Generic;
using System.Web;

namespace melsavio.MainClass
{
    public class objNews
    {
        [JsonProperty("uni_id")]
        public Guid News_Uni_ID { get; set; }

        [JsonIgnore]
        public int Status_ID { get; set; }

        [JsonProperty("source_id")]
        public int Source_ID { get; set; }

        [JsonProperty("source_caption")]
        public string Source_Caption { get; set; }

        [JsonIgnore]
        public int Category_ID { get; set; }

        [JsonIgnore]
        public string Category_Caption { get; set; }

        [JsonIgnore]
        public int Lan_ID { get; set; }

        [JsonProperty("id")]
        public long News_ID { get; set; }

        [JsonProperty("title")]
        public string News_Title { get; set; }

        [JsonIgnore]
        public string News_Lead { get; set; }

        [JsonIgnore]
        public string News_Body { get; set; }

        [JsonProperty("url")]
        public string News_Url { get; set; }

        [JsonProperty("publish")]
        public DateTime News_Publish { get; set; }
        /// <summary>
        /// This property has no attribute, so it appears in serialized output under its own name.
        /// It formats News_Publish in Persian.
        /// </summary>
        public string publish_persian
        {
            get
            {
                return News_Publish._Persian_DateTime_HM();
            }
        }

        [JsonIgnore]
        public string News_Attached { get; set; }

        [JsonIgnore]
        public DateTime Create_Date { get; set; }

        [JsonIgnore]
        public DateTime Modify_Date { get; set; }


        public void add()
        {

            // The name has no space, so the dbTools constructor runs it as a stored procedure.
            dbTools db = new dbTools("News_Add");

            db.AddParameter("SourceID", this.Source_ID, true);
            db.AddParameter("SourceCaption", this.Source_Caption, true);
            db.AddParameter("CategoryID", this.Category_ID, true);
            db.AddParameter("CategoryCaption", this.Category_Caption, true);
            db.AddParameter("LanID", this.Lan_ID, true);
            db.AddParameter("NewsID", this.News_ID, true);
            // The title goes through _EnglishNumber before it is stored.
            db.AddParameter("NewsTitle", this.News_Title._EnglishNumber(), true);
            db.AddParameter("NewsUrl", this.News_Url, true);
            // Publish times from rssTools are UTC and are stored converted to Tehran time. Dates
            // passed to the list queries are compared against these stored values.
            db.AddParameter("NewsPublish", this.News_Publish._toTehran(), true);

            db.Run();

        }

        public static List<objNews> list_last()
        {
            return new dbTools(@"
SELECT      TOP (20) News_Uni_ID, Source_ID, Source_Caption, News_ID, News_Title, News_Url, News_Publish
FROM        News_Info
WHERE       (Status_ID = 30100)
ORDER BY    News_Publish DESC").Get_List<objNews>();
        }
        /// <summary>
        /// Gives the 20 newest stories published strictly before the given time. Passing the oldest
        /// time from the previous page fetches the next older page.
        /// </summary>
        public static List<objNews> list_befor(DateTime befor)
        {
            return new dbTools($@"
SELECT      TOP (20) News_Uni_ID, Source_ID, Source_Caption, News_ID, News_Title, News_Url, News_Publish
FROM        News_Info
WHERE       (Status_ID = 30100) AND (News_Publish < {befor._Sql()})
ORDER BY    News_Publish DESC").Get_List<objNews>();
        }
        /// <summary>
        /// This query has no TOP limit, so it returns every qualifying story newer than the given
        /// time. Only stories published strictly after it are included.
        /// </summary>
        public static List<objNews> list_after(DateTime befor)
        {
            return new dbTools($@"
SELECT      News_Uni_ID, Source_ID, Source_Caption, News_ID, News_Title, News_Url, News_Publish
FROM        News_Info
WHERE       (Status_ID = 30100) AND (News_Publish > {befor._Sql()})
ORDER BY    News_Publish DESC").Get_List<objNews>();
        }

        /// <summary>
        /// Counts the stories newer than the given date with the same filter as list_after. A
        /// client can check this count before it fetches them.
        /// </summary>
        public static int status(DateTime date)
        {
            return new dbTools($@"
SELECT      Count(*) as ret
FROM        News_Info
WHERE       (Status_ID = 30100) AND (News_Publish > {date._Sql()})").Get_Value_Int();
        }
    }
}
