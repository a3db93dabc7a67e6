namespace RenviTro.Dtos
{
    /// <summary>
    /// Payroll settings of the employee.
    /// </summary>
    public class EmployeeSettings
    {
        public bool IsPriorityPay { get; set; }
        public int DaysBackToSearchForPayslips { get; set; }
        public bool ProfileEmployeeManagementFlag { get; set; }
    }
}
