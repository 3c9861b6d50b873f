/*
 * Subclasses dbObject so that every command shares one connection string and one message file. It
 * also picks the command type from the text it is given.
 */
using P_DLL;
using System;

namespace melsavio.MainClass
{
    public class dbTools : dbObject
    {
        /// <summary>
        /// Filled from the "db" app setting when the type is first used. Every later instance
        /// copies the value.
        /// </summary>
        public static string Global_dbConnection { get; set; } = web_config.db;
        public static string Global_FileForSaveMessage { get; set; }

        public dbTools()
        {
            this.dbConnection = Global_dbConnection;
            this.FileForSaveMessage = Global_FileForSaveMessage;
        }

        public dbTools(string iSqlStr, SqlSP iSqlSp)
        {
            this.dbConnection = Global_dbConnection;
            this.FileForSaveMessage = Global_FileForSaveMessage;
            this.CommandText = iSqlStr;
            this.CommandType = iSqlSp;
        }
        public dbTools(string iSqlorSP)
        {
            this.dbConnection = Global_dbConnection;
            this.FileForSaveMessage = Global_FileForSaveMessage;
            this.CommandText = iSqlorSP;
            // Text without a space is treated as a stored procedure name and anything else as SQL.
            // For example, "News_Add" becomes SP and "SELECT TOP (20) ..." becomes SQL. Null text
            // throws here.
            if (iSqlorSP.IndexOf(" ") == -1)
                this.CommandType = SqlSP.SP;
            else
                this.CommandType = SqlSP.SQL;
        }
    }
}
