/*
 * Holds a device count and an untyped device object.
 */
namespace RenviTro.Dtos
{
    public class DeviceAuthentication
    {
        public int TotalCount { get; set; }
        public object Device { get; set; }
    }
}
