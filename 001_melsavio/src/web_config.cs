/*
 * Reads the "db" app setting, which is null when the key is absent.
 */
using System.Configuration;
using System.Web;

namespace melsavio
{
    public class web_config
    {
        public static string db
        {
            get
            {
                return ConfigurationManager.AppSettings["db"];
            }
        }
    }
}
