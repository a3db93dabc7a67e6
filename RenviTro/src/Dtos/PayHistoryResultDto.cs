/*
 * Holds one pay history entry. It has header values such as dates, names, addresses, allowances
 * and totals, plus lists of nested DTOs for payments, gross and net lines, employee taxes, taxable
 * wages, earnings per worksite, earnings and sick time. Nothing is initialized, so any list may be
 * null after construction.
 */
namespace RenviTro.Dtos
{
    using System.Collections.Generic;
    public class PayHistoryResultDto
    {
        /// <summary>
        /// Every scalar value is a string, including amounts, hours, dates and fields named as
        /// indicators, so nothing here enforces a format and callers parse them themselves.
        /// </summary>
        public string WorkStateAllowance { get; set; }
	      public string PostTaxDeductionGroupExcludeFromTotals { get; set; }
	      public string PayslipEmployeeAddress { get; set; }
	      public string FederalAllowance { get; set; }
	      public string ProfileEmployeeId { get; set; }
	      public string NetPay { get; set; }
	      public string FederalAdditionalAllowance { get; set; }
	      public string YearToDateTotalHoursWorked { get; set; }
        public string Name { get; set; }
	      public string PeriodStartDate { get; set; }
	      public string EmployeeTaxesGroupName { get; set; }
	      public string PaymentDate { get; set; }
	      public string PayslipAddressIndicator { get; set; }
	      public string WorkStateAdditionalAmount { get; set; }
	      public string PeriodEndDate { get; set; }
	      public string PostTaxDeductionGroupName { get; set; }
	      public string PreTaxDeductionGroupName { get; set; }
	      public string DisplayYearToDateHoursByEarningIndicator { get; set; }
	      public string DepartmentName { get; set; }
	      public string TotalHoursWorkedIndicator { get; set; }
	      public string SupervisoryOrganization { get; set; }
	      public string FederalMaritalStatus { get; set; }
	      public string TotalHoursWorked { get; set; }
	      public string EnableOverflowOnPayslip { get; set; }
	      public string PreTaxDeductionGroupExcludeFromTotals { get; set; }
	      public string WorkStateMaritalStatus { get; set; }
	      public string PayslipDistributionSortingCriteria { get; set; }
	      /// <summary>
	      /// Each entry is a PaymentDto, which is also made only of strings.
	      /// </summary>
	      public List<PaymentDto> Payment { get; set; }
	      public string EmployeeTaxesGroupExcludeFromTotals { get; set; }
	      public string ManagerName { get; set; }
	      public string CompanyName { get; set; }
	      public string CompanyAddress { get; set; }
	      /// <summary>
	      /// Each entry is a GrossAndNetDto with amount, year-to-date and type strings.
	      /// </summary>
	      public List<GrossAndNetDto> GrossAndNet { get; set; }
	      public string Location { get; set; }
	      public string GrossPay { get; set; }
	      public List<EmployeeTaxDto> EmployeeTaxes { get; set; }
	      public List<TaxableWageDto> TaxableWages { get; set; }
	      public List<EarningsPerWorkSiteDto> EarningsPerWorkSites { get; set; }
	      public List<EarningDto> Earnings { get; set; }
	      public List<SickTimeDto> SickTime { get; set; }
  }
}
