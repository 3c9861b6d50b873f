/*
 * Downloads a syndication feed from a URL and turns each item into a plain record. The record
 * holds the title, first link, summary and UTC publish time. Any error gives back whatever items
 * were collected before it, often an empty list. A null is never returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Syndication;
using System.Xml;

namespace melsavio.MainClass
{
    public class rssTools
    {
        public string title { get; set; }
        public string link { get; set; }
        public string summary { get; set; }
        public DateTime publish { get; set; }

        public static List<rssTools> GetRssItems(string url)
        {
            List<rssTools> rssItems = new List<rssTools>();
            try
            {
                // XmlReader.Create fetches the URL itself. A failure to reach it is caught by the
                // outer catch.
                using (XmlReader reader = XmlReader.Create(url))
                {
                    try
                    {
                        // An error in the middle of the loop is caught by the inner catch. Items
                        // already added are kept.
                        SyndicationFeed feed = SyndicationFeed.Load(reader);

                        if (feed is null) return rssItems;

                        foreach (SyndicationItem item in feed.Items)
                        {
                            rssItems.Add(new rssTools
                            {
                                title = item.Title?.Text ?? "",
                                link = item.Links.FirstOrDefault()?.Uri.ToString() ?? "",
                                summary = item.Summary?.Text ?? "",
                                // An item without a publish date is given the time it is read.
                                publish = item.PublishDate == DateTimeOffset.MinValue ? DateTime.UtcNow : item.PublishDate.UtcDateTime
                            });
                        }
                    }
                    catch
                    { }
                }
            }
            catch { }

            return rssItems;
        }
    }
}
