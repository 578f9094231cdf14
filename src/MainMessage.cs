namespace GarteLin.Minenor.Common.MainMessage
{
    public class MainMessage
    {
        /// <summary>
        /// The message for the number. This library ships no message table, so it is the given
        /// text.
        /// </summary>
        public static string GetString(int number, string text)
        {
            return text;
        }
    }
}
