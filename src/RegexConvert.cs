/*
 * String extensions that delete every character except ASCII letters and/or digits. For example,
 * ToAlphaNumericOnly turns "O'Brien 2" into "OBrien2"; accented letters are removed too.
 */
using System.Text.RegularExpressions;
namespace iSalesTicketExpress {
    public static class RegexConvert {
        public static string ToAlphaNumericOnly(this string input) {
            Regex thisrg = new Regex("[^a-zA-Z0-9]");
            return thisrg.Replace(input, "");
        }
        public static string ToAlphaOnly(this string input) {
            Regex thisrg = new Regex("[^a-zA-Z]");
            return thisrg.Replace(input, "");
        }
        public static string ToNumericOnly(this string input) {
            Regex thisrg = new Regex("[^0-9]");
            return thisrg.Replace(input, "");
        }
    }
}
