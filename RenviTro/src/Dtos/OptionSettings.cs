/*
 * Holds two scheduling and contract flags, both false by default.
 */
namespace RenviTro.Dtos
{
    public class OptionSettings
    {
        public bool IsActiveInScheduling { get; set; }

        public bool IsOnContract { get; set; }
    }
}
