/*
 * Names the app's pages; None is zero, so it is the default.
 */
namespace RenviTro.Models
{
    public enum PageType
    {
        None = 0,
        About = 1,
        Assignment = 2,
        Calendar = 3,
        Profile = 4,
        Login = 5,
        Setting = 6
    }
}
