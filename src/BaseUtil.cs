using System;
using System.Drawing;
using System.IO;

namespace GarteLin.Minenor.Common.BaseUtil
{
    public enum emDateFormat
    {
        yyyyMMdd,
        MMddyyyy,
        ddMMyyyy
    }

    /// <summary>
    /// The user's settings, set at log-in, and small conversions used across the library.
    /// </summary>
    public static class BaseUtil
    {
        /// <summary>
        /// "0" or blank: no password on exported files; "1": the employee id, else the user id;
        /// "2": typed in by the user.
        /// </summary>
        public static string ZipProtectType { get; set; } = String.Empty;
        public static string EmpId { get; set; } = String.Empty;
        public static string UserID { get; set; } = String.Empty;
        public static emDateFormat DateFormatType { get; set; } = emDateFormat.yyyyMMdd;
        public static string DateSeparatorType { get; set; } = String.Empty;
        public static string SFontFamily { get; set; } = String.Empty;

        /// <summary>
        /// The whole part of a number; 0 for null or a value that is no number.
        /// </summary>
        public static int toInt(object value)
        {
            double number;
            return Double.TryParse(toString(value), out number) ? (int)number : 0;
        }

        /// <summary>
        /// The value as text; "" for null and DBNull.
        /// </summary>
        public static string toString(object value)
        {
            return value == null || value == DBNull.Value ? String.Empty : value.ToString();
        }

        public static void FileDelete(string path)
        {
            if (File.Exists(path)) File.Delete(path);
        }

        public static Image toBase64ToImage(string base64)
        {
            return Image.FromStream(new MemoryStream(Convert.FromBase64String(base64)));
        }
    }
}
