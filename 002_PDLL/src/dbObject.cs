/*
 * Wraps one SQL Server command for ADO.NET: a dbObject holds a SqlCommand, collects parameters
 * whose strings are normalized for the chosen language, and then runs it through Select, Run or
 * the typed Get_ helpers. Each execution builds a fresh SqlConnection from the instance's
 * connection string, so dbConnection can be changed at any time before running. Select feeds
 * Get_Item, Get_List and the list helpers, which map rows onto objects by property name through
 * reflection. Get_Value caches the first Select result for all the scalar readers. On a failure,
 * ManageError appends the message and command text to a daily log file when a folder is set, and
 * Select or Run then return null or false. Without a folder they rethrow, though the Get_Value
 * readers swallow the exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Data.SqlClient;
using System.Data;
using System.Reflection;

namespace P_DLL
{
    /// <summary>
    /// Parameters accumulate on the instance until ClearParameters, and Get_Value keeps its first
    /// result, so reusing one instance for a second command carries both over.
    /// </summary>
    public class dbObject
    {
        // تغییر برای افزوت زبان
        public enum Language
        {
            Fa, Ar, En
        }
        /// <summary>
        /// Chooses how Check_Fa_Ar rewrites string parameters. It takes effect when a parameter is
        /// added, so set it before the AddParameter calls; the default is Fa.
        /// </summary>
        public Language dbDefualtLanguage
        {
            get
            {
                return __Lan;
            }
            set
            {
                __Lan = value;
            }
        }
        public string Version = "14020808";

        public dbObject()
        {
            _SqlCmd = new SqlCommand();
            _SqlCmd.CommandType = System.Data.CommandType.Text;
            // Select and Run replace the connection set here with a fresh one, so a dbConnection
            // assigned later is still used.
            _SqlCmd.Connection = SqlConn();
        }
        /// <summary>
        /// The caller picks text or stored procedure explicitly here, unlike the constructor below,
        /// which decides from the string.
        /// </summary>
        public dbObject(string iSqlStr, SqlSP iSqlSp)
        {
            _SqlCmd = new SqlCommand(iSqlStr, SqlConn());
            if (iSqlSp == SqlSP.SQL)
            {
                _SqlCmd.CommandType = System.Data.CommandType.Text;
            }
            else
            {
                _SqlCmd.CommandType = System.Data.CommandType.StoredProcedure;
            }
        }

        public dbObject(string iSqlStr, List<(string iKey, object iValue)> iParameters = null)
        {
            _SqlCmd = new SqlCommand(iSqlStr, SqlConn());
            // A string with no space is taken as a stored procedure name: "GetUsers" becomes
            // StoredProcedure and "SELECT 1" becomes Text.
            if (iSqlStr.IndexOf(" ") == -1)
                _SqlCmd.CommandType = System.Data.CommandType.StoredProcedure;
            else
                _SqlCmd.CommandType = System.Data.CommandType.Text;


            // Each tuple goes through AddParameter, so string values are normalized and trimmed.
            if (iParameters != null)
            {
                foreach (var item in iParameters)
                {
                    AddParameter(item.iKey, item.iValue);
                }
            }
        }









        /// <summary>
        /// The connection every new dbObject starts from, as the static Get, Get_Int and
        /// Get_String do; a dbConnection set on an instance afterwards still wins.
        /// </summary>
        public static string Default_dbConnection { get; set; } = "";
        /// <summary>
        /// Read once when the instance is created, so later changes to Default_dbConnection do not
        /// reach existing instances.
        /// </summary>
        private string _pdbConnection = Default_dbConnection;
        public string dbConnection
        {
            get
            {
                return _pdbConnection;
            }
            set
            {
                _pdbConnection = value;
            }
        }
        /// <summary>
        /// Folder for the error log kept by ManageError. Left empty, failures in Select and Run are
        /// rethrown instead of logged.
        /// </summary>
        private string _pFileForSaveMessage = "";
        public string FileForSaveMessage
        {
            get
            {
                return _pFileForSaveMessage;
            }
            set
            {
                _pFileForSaveMessage = value;
            }
        }
        public string CommandText
        {
            get
            {
                return _SqlCmd.CommandText;
            }
            set
            {
                _SqlCmd.CommandText = value;
            }
        }
        /// <summary>
        /// Maps the SqlCommand's type onto SqlSP; any type other than StoredProcedure reads as SQL.
        /// </summary>
        public SqlSP CommandType
        {
            get
            {
                if (_SqlCmd.CommandType == System.Data.CommandType.StoredProcedure)
                    return SqlSP.SP;
                else
                    return SqlSP.SQL;
            }
            set
            {
                if (value == SqlSP.SP)
                    _SqlCmd.CommandType = System.Data.CommandType.StoredProcedure;
                else
                    _SqlCmd.CommandType = System.Data.CommandType.Text;
            }
        }
        /// <summary>
        /// Seconds, copied onto the command only when Select or Run executes.
        /// </summary>
        private int __TimeOut = 15;
        public int CommandTimeOut
        {
            get
            {
                return __TimeOut;
            }
            set
            {
                __TimeOut = value;
            }
        }



        /// <summary>
        /// Null becomes DBNull.Value. Only values whose exact type is string are normalized by
        /// Check_Fa_Ar and, by default, trimmed; other values pass through and AddWithValue infers
        /// the SQL type from them.
        /// </summary>
        public void AddParameter(string Key, object Val, bool IsTrim = true)
        {
            if (Val == null)
                _SqlCmd.Parameters.AddWithValue(Key, DBNull.Value);
            else
            {
                if (Val.GetType() == typeof(String))
                {
                    if (IsTrim)
                        Val = Check_Fa_Ar(Val.ToString()).Trim();
                    else
                        Val = Check_Fa_Ar(Val.ToString());
                }
                _SqlCmd.Parameters.AddWithValue(Key, Val);
            }
        }

        /// <summary>
        /// Like AddParameter for strings, but also HTML-encodes through CheckChar, so "a&lt;b" is
        /// stored as "a&amp;lt;b".
        /// </summary>
        public void AddParameter_CleanString(string Key, string Val, bool IsTrim = true)
        {
            if (Val == null)
                _SqlCmd.Parameters.AddWithValue(Key, DBNull.Value);
            else
            {
                if (IsTrim)
                    Val = CheckChar(Val.ToString()).Trim();
                else
                    Val = CheckChar(Val.ToString());
                _SqlCmd.Parameters.AddWithValue(Key, Val);
            }
        }

        /// <summary>
        /// Keeps markup and surrounding spaces as given and only normalizes the letters.
        /// </summary>
        public void AddParameter_Html(string Key, string Val)
        {
            if (Val == null)
                _SqlCmd.Parameters.AddWithValue(Key, DBNull.Value);
            else
            {
                Val = Check_Fa_Ar(Val.ToString());
                _SqlCmd.Parameters.AddWithValue(Key, Val);
            }
        }

        public void AddParameter_Paging(int iPageSize, int iPageCurrent, int iRowCount)
        {
            int PSC = (iPageSize) * (iPageCurrent);
            int PS = iPageSize;
            if (PSC > iRowCount)
            {
                PSC = iRowCount;
                // The last page's size, a full page when the row count is an exact multiple of the
                // page size. Example: size 10, page 5, 40 rows gives PS 10.
                PS = (iRowCount - 1) % iPageSize + 1;
            }
            AddParameter("PSC", PSC);
            AddParameter("PS", PS);
        }
        public void AddParameter_Paging_ByOFFSET(int iPageSize, int iPageCurrent, int iRowCount)
        {
            int startRow = ((iPageCurrent - 1) * iPageSize);
            if (startRow >= iRowCount)
            {
                // A start past the end is moved to the start of the last page. Example: size 10,
                // 25 rows, page 9 gives 20, so the final partial page is shown. With 30 rows it
                // gives 20 as well.
                startRow = ((iRowCount - 1) / iPageSize) * iPageSize;
            }
            AddParameter("PSC", startRow);
            AddParameter("PS", iPageSize);
        }
        /// <summary>
        /// Appends SQL Server's OFFSET/FETCH clause, which needs the existing CommandText to end in
        /// an ORDER BY. Each call appends the clause again and adds the parameters again.
        /// </summary>
        public void Paging_ByOFFSET(int iPageSize, int iPageCurrent, int iRowCount)
        {
            CommandText += " OFFSET @PSC ROWS FETCH NEXT @PS ROWS ONLY ";
            AddParameter_Paging_ByOFFSET(iPageSize, iPageCurrent, iRowCount);
        }



        /// <summary>
        /// Lets the same command run again with new values; the cached Get_Value result is not
        /// cleared.
        /// </summary>
        public void ClearParameters()
        {
            _SqlCmd.Parameters.Clear();
        }

        /// <summary>
        /// SqlDataAdapter.Fill opens and closes the connection itself, so no explicit Open is
        /// needed here. The result is null only when the error was logged.
        /// </summary>
        public DataTable Select()
        { 
            _SqlCmd.Connection = SqlConn();
            _SqlCmd.CommandTimeout = __TimeOut;
            SqlDataAdapter sda = new SqlDataAdapter(_SqlCmd);
            DataTable Dt = new DataTable();
            try
            {
                sda.Fill(Dt);
            }
            catch (Exception e)
            {
                if (ManageError.SaveMessage(FileForSaveMessage, _SqlCmd.CommandText, e.Message))
                    return null;
                throw e;
            }
            return Dt;
        }

        /// <summary>
        /// No row, or a logged failure, yields a new T from its parameterless constructor rather
        /// than null.
        /// </summary>
        public T Get_Item<T>()
        {
            DataTable Dt = Select();
            if (Dt == null || Dt.Rows.Count == 0)
            {
                return (T)Activator.CreateInstance(typeof(T));
            }
            else
                return (T)DataRow_to_Object_Singel(typeof(T), Dt.Rows[0]);
        }
        /// <summary>
        /// Each row maps through DataRow_to_Object_Singel, so a row matching no property adds a
        /// null entry. No rows or a logged failure give an empty list.
        /// </summary>
        public List<T> Get_List<T>()
        {
            List<object> List = new List<object>();
            DataTable Dt = Select();
            if (Dt == null || Dt.Rows.Count == 0)
            {
                return List.Cast<T>().ToList();
            }
            else
            {
                foreach (DataRow item in Dt.Rows)
                {
                    List.Add(DataRow_to_Object_Singel(typeof(T), item));
                }
                return List.Cast<T>().ToList();
            }
        }

        /// <summary>
        /// Appends SCOPE_IDENTITY to the same batch, so the insert in CommandText and the query
        /// share one scope. When no identity was produced, the NULL reads as an empty string and
        /// the result is -1.
        /// </summary>
        public int Get_ScopeIdentity_Int()
        {
            CommandText += " SELECT SCOPE_IDENTITY() as Ret ";
            return Get_Value_Int();
        }

        public long Get_ScopeIdentity_Int64()
        {
            CommandText += " SELECT SCOPE_IDENTITY() as Ret ";
            return Get_Value_Int64();
        }
        /// <summary>
        /// Converts only the first column. A row that fails conversion, such as one holding DBNull,
        /// is skipped, so the list can be shorter than the result set.
        /// </summary>
        public List<int> Get_List_Int()
        {
            List<int> List = new List<int>();
            DataTable Dt = Select();
            if (Dt == null || Dt.Rows.Count == 0)
            {
                return List;
            }
            else
            {
                foreach (DataRow item in Dt.Rows)
                {
                    try
                    {
                        List.Add(Convert.ToInt32(item[0]));
                    }
                    catch
                    {
                    }
                }
                return List;
            }
        }

        public List<long> Get_List_Int64()
        {
            List<long> List = new List<long>();
            DataTable Dt = Select();
            if (Dt == null || Dt.Rows.Count == 0)
            {
                return List;
            }
            else
            {
                foreach (DataRow item in Dt.Rows)
                {
                    try
                    {
                        List.Add(Convert.ToInt64(item[0]));
                    }
                    catch
                    {
                    }
                }
                return List;
            }
        }

        /// <summary>
        /// Convert.ToString turns DBNull into an empty string, so rows are not dropped for nulls
        /// here.
        /// </summary>
        public List<string> Get_List_String()
        {
            List<string> List = new List<string>();
            DataTable Dt = Select();
            if (Dt == null || Dt.Rows.Count == 0)
            {
                return List;
            }
            else
            {
                foreach (DataRow item in Dt.Rows)
                {
                    try
                    {
                        List.Add(Convert.ToString(item[0]));
                    }
                    catch 
                    {
                    }
                }
                return List;
            }
        }


        /// <summary>
        /// Opens its own connection for ExecuteNonQuery and closes it on both paths. Returns true
        /// on success and false only when the error was logged.
        /// </summary>
        public bool Run()
        {
            SqlConnection Cnn = SqlConn();
            _SqlCmd.Connection = Cnn;
            _SqlCmd.CommandTimeout = __TimeOut;
            try
            {
                Cnn.Open();
                _SqlCmd.ExecuteNonQuery();
                Cnn.Close();
            }
            catch (Exception e)
            {
                Cnn.Close();
                if (ManageError.SaveMessage(FileForSaveMessage, _SqlCmd.CommandText, e.Message))
                    return false;
                throw e;
            }
            return true;
        }

        /// <summary>
        /// Holds the result of the first Select made by Get_Value. Later Get_Value calls on this
        /// instance reuse it even after CommandText or parameters change; Select runs again only
        /// while it is null.
        /// </summary>
        DataTable __DataTable = null;

        /// <summary>
        /// Reads row 0 by index, or by column name when one is given, and always returns a string.
        /// Any failure, including no rows or an unknown column, gives null, and exceptions rethrown
        /// by Select are swallowed here too.
        /// </summary>
        public object Get_Value(string iColumnName = "")
        {
            object xReturn = null;
            try
            {
                if (__DataTable == null)
                    __DataTable = Select();
                if (string.IsNullOrEmpty(iColumnName))
                {
                    xReturn = Convert.ToString(__DataTable.Rows[0][0]);
                }
                else
                {
                    xReturn = Convert.ToString(__DataTable.Rows[0][iColumnName]);
                }
            }
            catch
            {
            }
            return xReturn;
        }

        /// <summary>
        /// -1 also stands for a DBNull value, which arrives as an empty string that Convert.ToInt32
        /// rejects.
        /// </summary>
        public int Get_Value_Int(string iColumnName = "")
        {
            int xReturn = -1;
            try
            {
                // Get_Value gives null for no row or a failure, which keeps the default above.
                object xValue = Get_Value(iColumnName);
                if (xValue != null)
                    xReturn = Convert.ToInt32(xValue);
            }
            catch
            {
            }
            return xReturn;
        }

        public Int64 Get_Value_Int64(string iColumnName = "")
        {
            Int64 xReturn = -1;
            try
            {
                object xValue = Get_Value(iColumnName);
                if (xValue != null)
                    xReturn = Convert.ToInt64(xValue);
            }
            catch
            {
            }
            return xReturn;
        }
        /// <summary>
        /// No value comes back as an empty string, since Convert.ToString maps null to one.
        /// </summary>
        public string Get_Value_String(string iColumnName = "")
        {
            string xReturn = "";
            try
            {
                xReturn = Convert.ToString(Get_Value(iColumnName));
            }
            catch
            {
            }
            return xReturn;
        }
        /// <summary>
        /// Null for no value, for DBNull (an empty string by then), or for text that does not parse
        /// as a date.
        /// </summary>
        public DateTime? Get_Value_DateTime(string iColumnName = "")
        {
            DateTime? xReturn = null;
            try
            {
                object xValue = Get_Value(iColumnName);
                if (xValue != null)
                    xReturn = Convert.ToDateTime(xValue);
            }
            catch
            {
            }
            return xReturn;
        }
        /// <summary>
        /// The value passes through Get_Value as text, so a bit column reads back as "True" or
        /// "False" and converts. Text such as "1" fails and gives null.
        /// </summary>
        public bool? Get_Value_Bool(string iColumnName = "")
        {
            bool? xReturn = null;
            try
            {
                object xValue = Get_Value(iColumnName);
                if (xValue != null)
                    xReturn = Convert.ToBoolean(xValue);
            }
            catch
            {
            }
            return xReturn;
        }
        public decimal? Get_Value_Decimal(string iColumnName = "")
        {
            decimal? xReturn = null;
            try
            {
                object xValue = Get_Value(iColumnName);
                if (xValue != null)
                    xReturn = Convert.ToDecimal(xValue);
            }
            catch
            {
            }
            return xReturn;
        }


        /// <summary>
        /// True only if a connection with the current dbConnection opens; any failure to open gives
        /// false.
        /// </summary>
        public bool ConnectionTest()
        {
            SqlConnection Cnn = SqlConn();
            try
            {
                Cnn.Open();
                Cnn.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }






        










        /// <summary>
        /// Each public property of iType is filled from the row column with the same name. If that
        /// fails, a property whose type is not in the System namespace is filled recursively from
        /// the same row, unless that type is already being filled from it (iOpenTypes), as a
        /// property of the class's own type is.
        /// </summary>
        private object DataRow_to_Object_Singel(Type iType, DataRow iDr, List<Type> iOpenTypes = null)
        {
            if (iDr == null)
                return null;

            object oReturn;
            try
            {
                oReturn = Activator.CreateInstance(iType);
            }
            catch
            {
                return null;
            }

            // Each call makes a fresh copy, so the types on one nesting path don't block a sibling
            // property of the same type.
            iOpenTypes = new List<Type>(iOpenTypes ?? new List<Type>()) { iType };
            bool IsSetUp = false;
            foreach (PropertyInfo Pi in oReturn.GetType().GetProperties())
            {
                try
                {
                    // Throws when the column is missing or its value doesn't fit the property,
                    // such as DBNull into an int. That falls through to the nested attempt below.
                    iType.GetProperty(Pi.Name).SetValue(oReturn, iDr[Pi.Name], null);
                    IsSetUp = true;
                    continue;
                }
                catch
                {
                }
                // The type's full name is compared in lowercase, so String, List<T> and other
                // System types are never recursed into.
                if (Pi.PropertyType.IsClass && Pi.PropertyType.ToString().ToLower().IndexOf("system.") != 0 && !iOpenTypes.Contains(Pi.PropertyType))
                {
                    try
                    {
                        // A nested object with no matched property comes back null. The null is
                        // still assigned and counts as set up for this object.
                        iType.GetProperty(Pi.Name).SetValue(oReturn, DataRow_to_Object_Singel(Pi.PropertyType, iDr, iOpenTypes), null);
                        IsSetUp = true;
                    }
                    catch 
                    {
                    }
                }
            }
            // Null when no property could be assigned, which Get_Item and Get_List pass on as the
            // mapped value.
            if (IsSetUp == false)
            {
                return null;
            }
            return oReturn;
        }


        /// <summary>
        /// Creates a new, unopened connection from the instance's current string on each call.
        /// </summary>
        private SqlConnection SqlConn()
        {
            SqlConnection cnn = new SqlConnection(_pdbConnection);
            return cnn;
        }
        /// <summary>
        /// &amp; is replaced first, so the entities added after it are not encoded twice.
        /// </summary>
        private string CheckChar(string iStr)
        {
            iStr = Check_Fa_Ar(iStr);
            iStr = iStr.Replace("&", "&amp;");
            iStr = iStr.Replace("<", "&lt;");
            iStr = iStr.Replace(">", "&gt;");
            iStr = iStr.Replace("\"", "&quot;");
            iStr = iStr.Replace("'", "&#x27;");
            return iStr;
        }
        /// <summary>
        /// Fa rewrites Arabic yeh and kaf to the Persian forms and Ar does the reverse; En leaves
        /// the string unchanged. The mapping is character for character, so the length is kept.
        /// </summary>
        private string Check_Fa_Ar(string iStr)
        {
            switch (__Lan)
            {
                case Language.Fa:
                    iStr = iStr.Replace('ي', 'ی');
                    iStr = iStr.Replace('ك', 'ک');
                    break;
                case Language.Ar:
                    iStr = iStr.Replace('ی', 'ي');
                    iStr = iStr.Replace('ک', 'ك');
                    break;
                default:
                    break;
            }
            return iStr;
        }





        private SqlCommand _SqlCmd;
        private Language __Lan = Language.Fa;





        /// <summary>
        /// A fresh instance, so it uses Default_dbConnection and the space rule for the command
        /// type, and returns the first row mapped to T.
        /// </summary>
        public static T Get<T>(string iSql, List<(string, object)> iParameters = null)
        {
            dbObject xDb = new dbObject(iSql);
            if (iParameters != null)
            {
                foreach (var item in iParameters)
                {
                    xDb.AddParameter(item.Item1, item.Item2);
                }
            }
            return xDb.Get_Item<T>();
        }





        /// <summary>
        /// SQL is plain text and SP a stored procedure; the constructor and the CommandType
        /// property map them to System.Data.CommandType.
        /// </summary>
        public enum SqlSP
        {
            SQL = 0, SP=1
        }





        /// <summary>
        /// Returns -1 when there is no readable integer.
        /// </summary>
        public static int Get_Int(string iSql)
        {
            dbObject xDb = new dbObject(iSql);
            return xDb.Get_Value_Int();
        }


        /// <summary>
        /// Returns an empty string when there is no value.
        /// </summary>
        public static string Get_String(string iSql)
        {
            dbObject xDb = new dbObject(iSql);
            return xDb.Get_Value_String();
        }
    }






    /// <summary>
    /// Error logging for dbObject; its result tells the caller whether to swallow the error or
    /// rethrow it.
    /// </summary>
    class ManageError
    {
        /// <summary>
        /// Returns true only after the entry is written. It returns false when no folder is given
        /// or when creating the folder, creating the file or writing fails.
        /// </summary>
        public static bool SaveMessage(string iFileForSaveMessage, string iCommandText, string iMessage)
        {
            if (String.IsNullOrEmpty(iFileForSaveMessage))
            {
                return false;
            }
            else
            {

                string FileName = "";
                DateTime MyDate = DateTime.Now;
                System.Globalization.PersianCalendar persianDate = new System.Globalization.PersianCalendar();
                // The file name is the Persian-calendar year, month and day, with month and day
                // padded to two digits, so one file collects all of a day's errors.
                FileName += persianDate.GetYear(MyDate).ToString();
                FileName += "-";
                FileName += persianDate.GetMonth(MyDate).ToString().PadLeft(2, '0');
                FileName += "-";
                FileName += persianDate.GetDayOfMonth(MyDate).ToString().PadLeft(2, '0');
                // A backslash is appended so the file name joins the folder path; an empty string
                // never reaches here.
                if (iFileForSaveMessage[iFileForSaveMessage.Length - 1].ToString() != @"\")
                {
                    iFileForSaveMessage = iFileForSaveMessage + @"\";
                }
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(iFileForSaveMessage);
                if (!di.Exists)
                {
                    try
                    {
                        di.Create();
                    }
                    catch
                    {
                        return false;
                    }
                }
                System.IO.FileInfo f = new System.IO.FileInfo(iFileForSaveMessage + FileName + ".txt");
                if (!f.Exists)
                {
                    try
                    {
                        f.Create().Close();
                    }
                    catch
                    {
                        return false;
                    }
                }
                try
                {
                    // Each entry is the time and message, then the command text, then a dashed
                    // separator, appended to the file rather than replacing it.
                    System.IO.StreamWriter Writer = f.AppendText();
                    string strDateLine = StrDate();
                    strDateLine += "   " + iMessage;
                    Writer.WriteLine(strDateLine);
                    Writer.WriteLine(iCommandText);
                    Writer.WriteLine("----------------------------------------");
                    Writer.Close();
                    f = null;
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Gives the time of day in 24-hour form with two-digit parts: hour 9, minute 5 and second
        /// 3 give 09:05:03.
        /// </summary>
        public static string StrDate()
        {
            DateTime MyNow = DateTime.Now;
            string Ret = "";
            Ret += MyNow.Hour.ToString().PadLeft(2, '0');
            Ret += ":";
            Ret += MyNow.Minute.ToString().PadLeft(2, '0');
            Ret += ":";
            Ret += MyNow.Second.ToString().PadLeft(2, '0');
            return Ret;
        }
    }
}
