/*
 * Runs the RSS collection when the page loads. For each due feed it reads the items and logs each
 * one as HTML. It stores every item whose URL yields a story ID, then marks the feed as read. The
 * log is written as the response.
 */
using melsavio.MainClass;
using System;
using System.Net.Http;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace melsavio
{
    public partial class get_news : System.Web.UI.Page
    {
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            set_page();
        }
        private void set_page()
        {
            string _Out = "--- begin ---<br/>";

            long? _ID;

            foreach (objSourceRSS o in objSourceRSS.list())
            {
                // URLs and titles come from outside the site, so they are HTML-encoded before they
                // go into the log.
                _Out += "» " + HttpUtility.HtmlEncode(o.Source_Rss_Url) + "<br/>";

                foreach (rssTools news in rssTools.GetRssItems(o.Source_Rss_Url))
                {
                    _ID = objSourceRSS.get_NewsID(o.Source_ID, news.link);
                    _Out += "<ul><li>" + _ID + "</li><li>" + HttpUtility.HtmlEncode(news.title) + "</li><li>" + HttpUtility.HtmlEncode(news.link) + "</li><li>" + news.publish + "</li></ul><br/>";
                    // Items with no ID still appear in the log, but they are not stored.
                    if (_ID == null) continue;
                    new MainClass.objNews()
                    {
                        Source_ID = o.Source_ID,
                        Source_Caption = o.Source_Caption,
                        Category_ID = o.Category_ID,
                        Category_Caption = o.Category_Caption,
                        Lan_ID = o.Lan_ID,
                        News_ID = _ID.Value,
                        News_Title = news.title,
                        News_Publish = news.publish,
                        News_Url = news.link
                    }.add();
                }
                // This runs only after every item of the feed has been handled. An exception
                // thrown earlier leaves the feed unmarked, so it stays due.
                objSourceRSS.set_read(o.Source_Rss_ID);
            }

            Response.Write(_Out);
        }

        private string read_url(string iUrl)
        {
            var httpClient = new HttpClient();
            var httpRequest = new HttpRequestMessage(HttpMethod.Get, iUrl);

            var result = httpClient.SendAsync(httpRequest).Result;
            result.EnsureSuccessStatusCode();

            string responseContent = result.Content.ReadAsStringAsync().Result;

            return responseContent;
        }
    }
}
