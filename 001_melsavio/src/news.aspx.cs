/*
 * Serves news stories as JSON based on the "fn" and "date" query parameters. Every reply is
 * wrapped as success plus message. "status" returns a count and requires a date. "befor" and
 * "after" page through stories and fall back to the latest 20 when no date is given, as does any
 * other fn value.
 */
using melsavio.MainClass;
using Newtonsoft.Json;
using P_DLL;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace melsavio
{
    /// <summary>
    /// خبر ها
    /// </summary>
    public partial class news : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string fn = this._Query_Str("fn", "");
            DateTime? date = this._Query_Date("date");

            switch (fn)
            {
                case "status":
                    {
                        // Response.End inside res_error stops the request. Because of that,
                        // date.Value below is not reached when the date is missing.
                        if (!date.HasValue) res_error("تاریخ دریافت نشده است!");

                        res_done(objNews.status(date.Value));
                    }
                    break;
                case "befor":
                    if (!date.HasValue)
                        res_done(objNews.list_last());
                    else
                        res_done(objNews.list_befor(date.Value));
                    break;
                case "after":
                    if (!date.HasValue)
                        res_done(objNews.list_last());
                    else
                        res_done(objNews.list_after(date.Value));
                    break;
                default:
                    res_done(objNews.list_last());
                    break;
            }
        }
        /// <summary>
        /// The payload goes under "message", so clients read the list or count from there.
        /// Response.End stops all later page processing.
        /// </summary>
        public void res_done(object iObject)
        {
            var a = new { success = true, message = iObject };

            Response.ContentType = "application/json";
            Response.Write(a._ToJson());
            Response.End();
        }
        public void res_error(string iMessage)
        {
            var a = new { success = false, message = iMessage };

            Response.ContentType = "application/json";
            Response.Write(a._ToJson());
            Response.End();
        }
    }

}
