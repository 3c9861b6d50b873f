// Example: the libraries P_DLL (dbObject, PersianDate) and 004_v2 (extension methods), on values
// it sets itself. example/run.sh starts the SQL Server stand-in on a new database and runs it.
using P_DLL;
using System;

class Program
{
    public class Person
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }

    const string Connection = "Data Source=127.0.0.1,14331;User ID=example;Password=example";

    static dbObject Db(string sql)
    {
        // Each command carries its own connection string, so these calls work before
        // Default_dbConnection is set further down.
        return new dbObject(sql) { dbConnection = Connection };
    }

    static void Main()
    {
        Db("CREATE TABLE People (ID int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(100))").Run();
        // The names hold Arabic letters and surrounding spaces; the brackets printed below show
        // how AddParameter stored them.
        foreach (var name in new[] { "علي", "Sara", " Reza ", "كامران" })
        {
            var insert = Db("INSERT INTO People (Name) VALUES (@Name)");
            insert.AddParameter("Name", name);
            insert.Run();
        }
        foreach (var person in Db("SELECT ID, Name FROM People ORDER BY ID").Get_List<Person>())
            Console.WriteLine("Get_List<Person>: " + person.ID + " [" + person.Name + "]");
        Console.WriteLine("Get_Value_Int: " + Db("SELECT COUNT(*) FROM People").Get_Value_Int());
        // The static Get_Int reads Default_dbConnection, so this assignment has to come before it.
        dbObject.Default_dbConnection = Connection;
        Console.WriteLine("dbObject.Get_Int: " + dbObject.Get_Int("SELECT COUNT(*) FROM People"));
        var page = Db("SELECT Name FROM People ORDER BY ID");
        // Page 2 of size 3 over 4 rows skips the first 3 rows, so only the fourth name comes back.
        page.Paging_ByOFFSET(3, 2, 4);
        Console.WriteLine("Paging_ByOFFSET(3, 2, 4): " + string.Join(", ", page.Get_List_String()));

        var day = new PersianDate(new DateTime(2023, 3, 21));
        Console.WriteLine("PersianDate(2023-03-21): " + day.ToStringDate() + " " + day.DayOfWeekString + " " + day.MonthPersainName);
        Console.WriteLine("PersianDate(\"1402/07/01\").ToMiladi(): " + new PersianDate("1402/07/01").ToMiladi().ToString("yyyy-MM-dd"));

        Console.WriteLine("_Is_NationalCode(\"0000000019\"): " + "0000000019"._Is_NationalCode());
        Console.WriteLine("_ForUrl(true): " + "خبر امروز: تهران"._ForUrl(true));
        Console.WriteLine("_Separator(): " + "1234567"._Separator());
        // The Person is turned into URL text by _ToUrl and read back by _FromUrl, so the printed
        // Name shows the round trip.
        var text = new Person { ID = 5, Name = "علی رضا" }._ToUrl();
        Console.WriteLine("_ToUrl(): " + text + " _FromUrl<Person>().Name: " + text._FromUrl<Person>().Name);
    }
}
