// Stand-in for TicketExpress's (TEX 6) TexLogo COM server, which exists only on a TEX workstation. It has only
// the members that iSales TicketExpress calls, and keeps TEX's state in the parameter file texparm.txt
// (name=value lines) in the current folder, the TEX folder that TicketExpress makes current before each call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace texlogo6 {
    public class TexLogo {
        const string ParmFile = "texparm.txt";
        Dictionary<string, string> texParms;
        readonly Dictionary<string, List<string>> transactionBarcodes = new Dictionary<string, List<string>>();

        public void Setup() {
            texParms = File.ReadAllLines(ParmFile).Where(line => line.Contains("="))
                .ToDictionary(line => line.Substring(0, line.IndexOf('=')).Trim(), line => line.Substring(line.IndexOf('=') + 1).Trim());
        }

        public object MyEval(string expression) {
            string[] difference = expression.Split('-');
            if (difference.Length == 2) {
                return Number(difference[0]) - Number(difference[1]);
            }
            string[] comparison = expression.Split('=');
            if (comparison.Length == 2) {
                return Value(comparison[0]) == comparison[1].Trim().Trim('\'');
            }
            int number;
            string value = Value(expression);
            return int.TryParse(value, out number) ? (object)number : value;
        }

        public void SendTexATrans(ref object parms, ref object debug, ref object errorMessage, ref object errors, ref object barCodes, ref object extra, ref object printerISO) {
            string[,] trans = (string[,])parms;
            int quantity = int.Parse(trans[0, 3]);
            int next = Number("oWinParm.next_ticke");
            errorMessage = "";
            errors = "";
            if (string.IsNullOrEmpty(trans[0, 2]) || string.IsNullOrEmpty(trans[1, 2])) {
                errorMessage = "E101";
                errors = "The sale needs a product id and a payment id";
                return;
            }
            if (next + quantity - 1 > Number("oWinParm.last_ticke")) {
                errorMessage = "E102";
                errors = "Not enough tickets left for " + quantity + " ticket(s)";
                return;
            }
            string transactionId = (Number("oselltex.nuniquenumber") + 1).ToString();
            List<string> barcodes = new List<string>();
            for (int ticket = next; ticket < next + quantity; ticket++) {
                barcodes.Add(trans[0, 1].Replace("/", "") + ticket);
            }
            transactionBarcodes[transactionId] = barcodes;
            texParms["oWinParm.next_ticke"] = (next + quantity).ToString();
            texParms["oselltex.nuniquenumber"] = transactionId;
            File.WriteAllLines(ParmFile, texParms.Select(parm => parm.Key + "=" + parm.Value));
        }

        public string GetBarcodesFromLastTransaction(string transactionId) {
            StringBuilder xml = new StringBuilder();
            foreach (string barcode in transactionBarcodes[transactionId]) {
                xml.Append("<bar_code>").Append(barcode).Append("</bar_code>");
            }
            return xml.ToString();
        }

        string Value(string name) {
            string value;
            if (!texParms.TryGetValue(name.Trim(), out value)) {
                throw new ArgumentException("Unknown TEX variable " + name.Trim());
            }
            return value;
        }

        int Number(string name) {
            return int.Parse(Value(name));
        }
    }
}
