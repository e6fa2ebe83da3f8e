/*
 * Drives a TicketExpress object, created from a configured .NET type or a COM ProgID, through
 * late-bound dynamic calls. Available and SendSale both first run InitializeTex and StartNewDay.
 * Available then reads the ticket count, while SendSale submits a two-row parameter array holding
 * one product line and one payment line. Each call overwrites the public result properties (Error,
 * ErrorMessage, TicketId, TransactionId), so they must be read right after the call.
 */
using System;
using System.IO;
using System.Globalization;

namespace iSalesTicketExpress
{
    public class TicketExpress
    {

        public String TicketId { get; set; }
        public int TicketsRemaining { get; set; }
        public int LowTickThreshold { get; set; }
        public DateTime PrintingDate { get; set; }
        public dynamic oTex { get; set; }
        public bool Error { get; set; }
        public string ErrorMessage { get; set; }
        public string Tickets { get; set; }
        public string TransactionId { get; set; }
        /// <summary>
        /// Comes from the TexDirectory setting, with a fixed fallback. It is set as the
        /// process-wide current directory before each operation.
        /// </summary>
        string TexDirectory => Program.Configuration["TexDirectory"] ?? @"C:\TEX60";

        public TicketExpress()
        {
            Directory.SetCurrentDirectory(TexDirectory);
            // A TexLogoType setting naming a loadable type wins; an empty or unresolvable name
            // falls back to the COM ProgID. Activator.CreateInstance throws if neither resolves,
            // and the app context catches and logs that.
            Type type = Type.GetType(Program.Configuration["TexLogoType"] ?? "") ?? Type.GetTypeFromProgID("texlogo6.TexLogo");
            oTex = Activator.CreateInstance(type);
        }

        /// <summary>
        /// Returns true only when setup, the new-day check and Status all succeed. The first
        /// failing step's text goes to ErrorMessage; on success ErrorMessage holds Status's text.
        /// </summary>
        public bool Available()
        {
            bool ret = false;

            Error = false;
            ErrorMessage = "";

            String sError = "";
            try
            {
                if (!InitializeTex(out sError))
                {
                    Error = true;
                    ErrorMessage = sError;
                    ret = false;
                }
                else if (!StartNewDay(out sError))
                {
                    Error = true;
                    ErrorMessage = sError;
                    ret = false;
                }
                else if (!Status(out sError))
                {
                    Error = true;
                    ErrorMessage = sError;
                    ret = false;
                }
                else
                {
                    ret = true;
                    Error = false;
                    ErrorMessage = sError;
                }
            }
            catch (Exception Ex)
            {
                ErrorMessage = "Error TicketExpressAvailable:" + Ex.Message;
            }
            return ret;

        }

        private Boolean Status(out String sError)
        {
            bool ret = false;
            try
            {
                // MyEval evaluates an expression inside the TicketExpress object. The difference
                // of the two values is stored as the remaining count; for example, 100 and 90 give
                // 10.
                TicketsRemaining = oTex.MyEval("oWinParm.last_ticke - oWinParm.next_ticke");
                LowTickThreshold = oTex.MyEval("oMasParm.low_tick");

                if (TicketsRemaining > 0)
                {
                    ret = true;
                    sError = TicketsRemaining.ToString() + " Tickets Available";
                }
                else
                {
                    ret = false;
                    sError = TicketsRemaining.ToString() + " Tickets Available";
                }
                // At or below the threshold, the result stays true only if tickets remain, but the
                // message becomes a warning. For example, 10 remaining with a threshold of 20
                // gives true and "Low Ticket Threshold 20 Remaining: 10".
                if (TicketsRemaining <= LowTickThreshold)
                {
                    ret = TicketsRemaining > 0;
                    try
                    {
                        sError = "Low Ticket Threshold " + LowTickThreshold.ToString() + " Remaining: " + TicketsRemaining.ToString();
                    }
                    catch
                    {
                        // don't care about the interior message - switch to the generic response
                    }
                }
            }
            catch (Exception Ex)
            {
                sError = Ex.Message;
                AppEventLog.LogError("InitializeTex Exception:" + Ex.Message);
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Resets the working directory and calls Setup on the object; a failure is logged to the
        /// event log and returned as the message.
        /// </summary>
        private Boolean InitializeTex(out String sError)
        {
            sError = "";
            try
            {
                Directory.SetCurrentDirectory(TexDirectory);
                oTex.Setup();
                return true;
            }
            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                sError = Ex.Message;
                AppEventLog.LogError("InitializeTex Exception:" + Ex.Message);
                return false;
            }
        }
        /// <summary>
        /// The object evaluates this expression, and the result is converted to bool. True means
        /// the new-day step is still outstanding, so the availability check or sale is refused.
        /// </summary>
        private Boolean StartNewDay(out String sError)
        {
            string sDayFile = "oWinParm.day_file = 'X'";

            sError = "";
            try
            {
                Directory.SetCurrentDirectory(TexDirectory);

                if (Convert.ToBoolean(oTex.MyEval(sDayFile)))
                {
                    sError = "Start A New Day Has NOT Been Done!";
                    return false;
                }
                else
                {
                    sError = "";
                    return true;
                }
            }
            catch (Exception Ex)
            {
                sError = Ex.Message;
                ErrorMessage = Ex.Message;
                AppEventLog.LogError("StartANewDay Exception:" + Ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns true when SendTexATrans reports an empty error code, and then stamps
        /// PrintedTransId and PrintedDateTime on the sale. Setup, the new-day check or an exception
        /// returns false.
        /// </summary>
        public Boolean SendSale(FulfillSearchResponseItem sale)
        {
            bool ret = false;
            String sError = "";

            // Clears the outputs first, so a sale that fails early reports empty ids instead of
            // the previous sale's values.
            Error = false;
            ErrorMessage = "";
            Tickets = "";
            TransactionId = "";
            TicketId = "";

            try
            {
                string ptype = "SALE";
                string transdate = DateTime.Today.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                try
                {
                    // An arrival date of today or later replaces today only when PrintForUseToday
                    // is explicitly false; a null flag counts as true. For example, an arrival
                    // three days ahead with the flag false uses that date, while a past date or a
                    // null flag keeps today.
                    if (sale.ArrivalDate != null && sale.ArrivalDate.Value.Date >= DateTime.Now.Date && !(sale.PrintForUseToday ?? true))
                    {
                        transdate = sale.ArrivalDate.Value.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                    }
                }
                catch { }

                string sGuestName = "";
                try
                {
                    // Keeps the letters and digits of the first and last names, joins them with a
                    // space, trims, and cuts to 50 characters. For example, "Mary-Ann" and
                    // "O'Neil" give "MaryAnn ONeil"; a null name part becomes empty.
                    sGuestName = (RegexConvert.ToAlphaNumericOnly(sale.PersonFirstName??"") + " " + RegexConvert.ToAlphaNumericOnly(sale.PersonLastName??"")).Trim();
                    if (sGuestName.Length > 50)
                        sGuestName = sGuestName.Substring(0, 50);
                }
                catch { }

                // Row 0 is the product line and row 1 the payment line; each line's columns follow
                // the inline comments, and any column not set stays null.
                string[,] parmarray = new string[2, 40];

                // PRODUCT
                int x = 0;
                parmarray[x, 0] = ptype; // transaction type
                parmarray[x, 1] = transdate; // date of use
                parmarray[x, 2] = sale.XProductID; // product sales id from the Product table
                parmarray[x, 3] = "1";  // Quantity
                parmarray[x, 4] = sale.UnitPrice.ToString(); // sale amount
                parmarray[x, 5] = sale.DiscountSr;    // discount   // VendorKey
                parmarray[x, 6] = sale.UnitDiscount.ToString();   // discount amt.
                parmarray[x, 7] = sale.CompSr;    // complimentary id  // Sales Rep
                parmarray[x, 8] = "0";     // complimentary amount
                parmarray[x, 9] = sale.Tax.ToString();  // tax collected
                parmarray[x, 10] = sale.GST.ToString(); // gst
                parmarray[x, 11] = sale.PST.ToString(); // pst
                parmarray[x, 12] = sale.Remarks;    // remarks
                parmarray[x, 13] = sale.TexEmpId ?? "posuser";    // employee id  // iSales Sold By -S
                parmarray[x, 14] = sGuestName; // guest name saled crd or voucher num (tk##) // guest name -S
                parmarray[x, 25] = sale.TransId; // AR Invoice Id  // AR Inv No found in iSales Window iV TransKey
                parmarray[x, 27] = "W"; // method of sale ?  // POS Location G
                parmarray[x, 29] = sale.OrderId; // orderid
                parmarray[x, 35] = sale.ActionFlag == true ? "0" : "0"; // print voucher flag
                parmarray[x, 36] = sale.DiscCardProduct; // Discount Card GL Product ID
                parmarray[x, 37] = sale.DiscCardComp; // Discount Card GL Complimentary ID
                parmarray[x, 38] = sale.DiscCardDiscount; // Discount Card GL Discount ID

                // PAYMENT
                x = 1;
                parmarray[x, 0] = "PAYMENT"; // transaction type
                parmarray[x, 1] = transdate; // date of use
                parmarray[x, 2] = sale.XPaymentId;  // Payment Type Id
                parmarray[x, 3] = "1";    // quantity
                parmarray[x, 4] = sale.PaymentAmount.ToString(); // payment amount
                parmarray[x, 13] = sale.TexEmpId ?? "posuser";    // employee id  // POS User C
                parmarray[x, 29] = sale.OrderId; // orderid

                String sTransactionId = "";
                if (!InitializeTex(out sError))
                {
                    sTransactionId = "0";
                    ret = false;
                }
                else if (!StartNewDay(out sError))
                {
                    sTransactionId = "0";
                    ret = false;
                }
                else
                {
                    // SendTexATrans takes every argument by ref, so each value is held in an
                    // object variable the call can write back to. The sale's TicketExpressSource
                    // goes in the debug slot.
                    object debug = sale.TicketExpressSource; object xErrorMessage = ""; object noErrors = ""; object sBarCodes = ""; object sExtra = ""; object printerISO = "DEBUG"; object parms = parmarray;
                    try
                    {
                        sTransactionId = "0";
                        oTex.SendTexATrans(ref parms, ref debug, ref xErrorMessage, ref noErrors, ref sBarCodes, ref sExtra, ref printerISO);
                        // An empty string in the error-code slot is the success signal; the text
                        // returned in the noErrors slot becomes the message.
                        string sErrorCode = xErrorMessage.ToString();
                        sError = noErrors.ToString();

                        // The transaction number is read back after the call and used to fetch
                        // that transaction's barcodes. A failure there leaves TicketId empty
                        // without failing the sale.
                        sTransactionId = oTex.MyEval("oselltex.nuniquenumber").ToString();
                        try
                        {
                            String barcodes = oTex.GetBarcodesFromLastTransaction(sTransactionId);
                            TicketId = ParseTEXBarcode(barcodes);
                        }
                        catch { }

                        TransactionId = sTransactionId;
                        if (sErrorCode == "")
                        {
                            sale.PrintedTransId = sTransactionId;
                            sale.PrintedDateTime = DateTime.UtcNow;
                            ret = true;
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                    catch(Exception Ex)
                    {
                        sError = Ex.Message;
                        ErrorMessage = Ex.Message;
                        // Only this exact exception text still counts as a completed sale: the
                        // transaction number is read back and true is returned. Any other
                        // exception fails the sale.
                        if (sError == "Attempted to read or write protected memory. This is often an indication that other memory is corrupt.")
                        {
                            sTransactionId = oTex.MyEval("oselltex.nuniquenumber").ToString();
                            ret = true;
                        }
                        else
                        {
                            sTransactionId = "0";
                            ret = false;
                        }

                    }

                }
            }
            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                sError = Ex.Message;
                AppEventLog.LogError("Send Sale Exception:" + Ex.Message);
                ret = false;
            }
            // Error mirrors the result, and ErrorMessage is replaced by sError, which holds the
            // text from whichever step set it last.
            Error = !ret;
            ErrorMessage = sError;
            return ret;
        }

        /// <summary>
        /// Returns the text between the first opening and closing bar_code tags; 10 is the opening
        /// tag's length. For example, "&lt;r&gt;&lt;bar_code&gt;123&lt;/bar_code&gt;&lt;/r&gt;"
        /// gives iStart 3, text starting at 13 and iEnd 16, so the result is "123". A null input or
        /// a Substring error returns "".
        /// </summary>
        public string ParseTEXBarcode(string rawXML)
        {
            string ret = "";
            try
            {
                int iStart = rawXML.IndexOf("<bar_code>");
                int iEnd = rawXML.IndexOf("</bar_code>");
                ret = rawXML.Substring(iStart + 10, iEnd - (iStart + 10));
            }
            catch { }
            return ret;
        }



    }
}
