/*
 * Holds one flat record of order, purchaser, product, pricing, fulfillment and printing values as
 * settable auto-properties, with no methods, validation or derived values. Nearly every value-type
 * property is nullable, so an absent value stays null instead of becoming zero, false, a default
 * date or Guid.Empty. Any reader must handle null on each property, strings included.
 */
namespace iSalesTicketExpress
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Runtime serialization stores the compiler-generated backing field of each auto-property, so
    /// renaming or removing a property changes the stored field set and can stop older serialized
    /// data from loading.
    /// </summary>
    [Serializable]
    public class FulfillSearchResponseItem
    {
        /// <summary>
        /// A null Guid lets a missing identifier be told apart from Guid.Empty.
        /// </summary>
        public Guid? FulfillUID { get; set; }
        public decimal? BusinessNo { get; set; }
        public string OrderId { get; set; }
        public int? LineNo { get; set; }
        public string OrderLineId { get; set; }
        public DateTime? OrderDate { get; set; }
        public string PurchaserFirstName { get; set; }
        public string PurchaserLastName { get; set; }
        public DateTime? PurchaserDOB { get; set; }
        public string PurchaserPhone { get; set; }
        public string PurchaserMobilePhone { get; set; }
        /// <summary>
        /// PersonEmail, PurchaserEmail and Email are independent properties, so setting one leaves
        /// the others unchanged.
        /// </summary>
        public string PersonEmail { get; set; }
        public string PurchaserEmail { get; set; }
        /// <summary>
        /// Being nullable, this has three states: true, false and unset.
        /// </summary>
        public bool? PrintForUseToday { get; set; }
        public string PurchaserPostalCode { get; set; }
        public string ProductName { get; set; }
        public decimal? UnitQty { get; set; }
        public string ProductExportFormat { get; set; }
        public string FulfilledUserId { get; set; }
        public string FulfilledVia { get; set; }
        public DateTime? FulfilledDateTimeUTC { get; set; }
        public string FulfilledTransactionId { get; set; }
        public string XProductID { get; set; }
        /// <summary>
        /// Nothing here derives Subtotal, Tax or Total from unit price, discount, GST or PST. For
        /// example, UnitPrice 10 with Tax 1 does not make Total 11 unless a caller sets it, so the
        /// amounts are carried exactly as assigned.
        /// </summary>
        public decimal? UnitPrice { get; set; }
        public decimal? UnitDiscount { get; set; }
        public decimal? GST { get; set; }
        public decimal? PST { get; set; }
        public decimal? Tax { get; set; }
        public decimal? Subtotal { get; set; }
        public decimal? Total { get; set; }
        public string TransId { get; set; }
        public string DiscountSr { get; set; }
        public decimal? DiscountAmount { get; set; }
        public string CompSr { get; set; }
        public decimal? CompAmount { get; set; }
        public bool? ActionFlag { get; set; }
        public string XPaymentId { get; set; }
        public decimal? PaymentAmount { get; set; }
        public string DiscCardProduct { get; set; }
        public string DiscCardDiscount { get; set; }
        public string DiscCardComp { get; set; }
        public string BookingData { get; set; }
        public string Remarks { get; set; }
        public string TicketExpressSource { get; set; }
        public string LineComp { get; set; }

        /// <summary>
        /// The Person fields below are separate from the Purchaser fields above and are not copied
        /// between each other.
        /// </summary>
        public DateTime? ArrivalDate { get; set; }
        public string ArrivalDateStatus { get; set; }
        public string GroupName { get; set; }
        public bool? Filled { get; set; }
        public bool? Kiosk { get; set; }
        public string ExportFormat { get; set; }
        public string FulFillmentPostURL { get; set; }
        public string LineData { get; set; }
        public string PersonFirstName { get; set; }
        public string PersonLastName { get; set; }
        public string PostalCode { get; set; }
        public DateTime? PersonDOB { get; set; }
        public bool? ArrivalDatePricing { get; set; }
        public string TicketId { get; set; }
        public Guid? TicketUID { get; set; }
        public Guid? TicketDetailUID { get; set; }
        public string OrderLineStatusId { get; set; }
        public string CustomerProfileKey { get; set; }
        public string PaymentProfileKey { get; set; }
        public string LineId { get; set; }
        public decimal? PersonNo { get; set; }
        public string Email { get; set; }
        public decimal? ProductNo { get; set; }
        public decimal? PersonHeight { get; set; }
        public decimal? PersonWeight { get; set; }
        public int? PersonAbility { get; set; }
        public int? PersonAge { get; set; }
        public string PersonShoeSize { get; set; }
        public string PersonStance { get; set; }
        public string SpecialInstructions { get; set; }

        //Fulfill Process
        public string FulfillAction { get; set; }

        /// <summary>
        /// FulfillAction and these following fields start as null on a new instance until a caller
        /// assigns them.
        /// </summary>
        public string ProductType { get; set; }
        public Guid? AssetLocationUID { get; set; }

        public string FulfillInfo { get; set; }
        public string FulfillDetail { get; set; }

        /// <summary>
        /// These hold JSON as raw text. Nothing in this class parses it, so malformed JSON surfaces
        /// only in the code that reads it.
        /// </summary>
        public string ProductAssetTypeJSON { get; set; }
        public string FulfillAssetJSON { get; set; }

        /// <summary>
        /// The print fields are independent of the Fulfilled fields, so one set may be filled while
        /// the other stays null.
        /// </summary>
        public string PrintedBy { get; set; }
        public string PrintedTransId { get; set; }
        public string PrintedTicketId { get; set; }
        public DateTime? PrintedDateTime { get; set; }
        public string TexEmpId { get; set; }

        public string FormatPrinterType { get; set; }
        public string FormatMediaType { get; set; }
        /// <summary>
        /// PrintData is a plain string alongside the printer type and media type, with no check
        /// that it fits either.
        /// </summary>
        public string PrintData { get; set; }
    }
}
