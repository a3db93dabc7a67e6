/*
 * Message severities with fixed values: Error 0, Info 1, Warning 2.
 */
namespace RenviTro.Models
{
    public enum ErrorType
    {
        Error = 0,
        Info = 1,
        Warning = 2
        
    }

}
