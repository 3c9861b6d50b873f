/*
 * Extension methods that turn bool and nullable bool values into text: SQL literals, fixed caption
 * strings, or captions the caller supplies. Each nullable overload passes a present value to its
 * non-nullable twin, so the true and false texts are written once, and picks its own text for
 * null.
 */
namespace DS.TypeExtensions.v2
{
    public static class Bool_Extensions
    {
        public static string _Sql_Value(this bool iValue)
        {
            // Gives a bare digit with no quotes, so the result can be placed straight into SQL
            // text: true gives 1 and false gives 0.
            return (iValue == true) ? "1" : "0";
        }
        public static string _Sql_Value(this bool? iValue)
        {
            // Null becomes the unquoted keyword NULL, so a nullable column can be written the same
            // way as the other values; a present value is passed on, so true still gives 1.
            return (iValue != null) ? _Sql_Value((bool)iValue) : "NULL";
        }

        public static string _Caption_ActiveDeactive(this bool iValue)
        {
            if (iValue)
                return "فعال";
            else
                return "غیرفعال";
        }
        public static string _Caption_ActiveDeactive(this bool? iValue)
        {
            // Null gives an empty string. The other nullable caption pairs do the same, except the
            // confirm pair, which has a caption of its own for null.
            return (iValue != null) ? _Caption_ActiveDeactive((bool)iValue) : "";


        }
        public static string _Caption_ManWoman(this bool iValue)
        {
            if (iValue)
                return "مرد";
            else
                return "زن";
        }
        public static string _Caption_ManWoman(this bool? iValue)
        {
            return (iValue != null) ? _Caption_ManWoman((bool)iValue) : "";


        }
        public static string _Caption_SexCaption(this bool iValue)
        {
            if (iValue)
                return "جناب آقای";
            else
                return "سرکار خانم";
        }
        public static string _Caption_SexCaption(this bool? iValue)
        {
            return (iValue != null) ? _Caption_SexCaption((bool)iValue) : "";


        }
        public static string _Caption_YesNo(this bool iValue)
        {
            if (iValue)
                return "بله";
            else
                return "خیر";
        }
        public static string _Caption_YesNo(this bool? iValue)
        {
            return (iValue != null) ? _Caption_YesNo((bool)iValue) : "";


        }
        public static string _Caption_ConfirmUnConfirm(this bool iValue)
        {
            if (iValue)
                return "تایید";
            else
                return "عدم تایید";
        }
        public static string _Caption_ConfirmUnConfirm(this bool? iValue)
        {
            // Unlike the other nullable caption methods, null gives a third fixed caption instead
            // of an empty string, so the three states show as three different texts.
            return (iValue != null) ? _Caption_ConfirmUnConfirm((bool)iValue) : "بررسی نشده";


        }

        public static string _Caption(this bool iValue, string iTrueCaption, string iFalseCaption)
        {
            if (iValue)
                return iTrueCaption;
            else
                return iFalseCaption;
        }
        /// <summary>
        /// General form of the caption pairs: the caller supplies all three texts, and null returns
        /// iNullCaption instead of an empty string.
        /// </summary>
        public static string _Caption(this bool? iValue, string iTrueCaption, string iFalseCaption, string iNullCaption)
        {
            return (iValue != null) ? _Caption((bool)iValue, iTrueCaption, iFalseCaption) : iNullCaption;


        }
    }
}
