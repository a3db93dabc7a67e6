/*
 * Describes one payment on a pay history entry, with bank, account, currency and method details.
 * Every value, including the amount, is a string.
 */
namespace RenviTro.Dtos
{
    public class PaymentDto
    {
        public string FromBankIdNumber { get; set; }
        public string FromBankAccountNumber { get; set; }
        public string Bank { get; set; }
        /// <summary>
        /// Besides PaymentAmount, the amount is also carried as split integer and decimal portions,
        /// some as words. All of them are independent strings, and nothing keeps them consistent
        /// with each other.
        /// </summary>
        public string DecimalPortionInFractionalNotationOfPaymentAmount { get; set; }
        public string CurrencyId { get; set; }
        public string PaymentMethod { get; set; }
        public string CurrencyDescriptionTranslation { get; set; }
        public string CheckOrAdviceNumberFromPaymentAsNumericForSorting { get; set; }
        public string IntegerPortionOfAmountAsTextUsingPayeeLanguage { get; set; }
        public string CurrencyMinorUnitTranslation { get; set; }
        public string PaymentAmount { get; set; }
        public string Country { get; set; }
        public string AccountName { get; set; }
        public string AccountNumber { get; set; }
        public string DecimalPortionOfAmountAsTextUsingPayeeLanguage { get; set; }
        public string DecimalPortionOfPaymentAmount { get; set; }
   }
}
