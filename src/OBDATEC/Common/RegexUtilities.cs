using System.Text.RegularExpressions;

namespace OBDATEC.Common
{
    /// <summary>
    /// Text checks by regular expression for the forms the player fills in.
    /// </summary>
    public static class RegexUtilities
    {
        private static readonly Regex EmailPattern = new Regex(@"^[A-Za-z0-9._%+\-]+@[A-Za-z0-9\-]+(\.[A-Za-z0-9\-]+)*\.[A-Za-z]{2,}$");

        /// <summary>
        /// True for one address of the form name@domain.tld; empty text is not an address.
        /// </summary>
        public static bool IsValidEmail(string strIn)
        {
            if (string.IsNullOrEmpty(strIn))
            {
                return false;
            }
            return EmailPattern.IsMatch(strIn.Trim());
        }
    }
}
