/*
 * Lists two scroll options, Visible and Start.
 */
namespace RenviTro.Controls
{
public enum ScrollMode
    {
        Visible,
        Start,

    }
}
