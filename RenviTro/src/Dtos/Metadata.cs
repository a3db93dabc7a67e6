/*
 * Holds client description strings sent with a request. Every property starts with a fixed
 * default, so an instance no one changes always carries those values.
 */
using System;

namespace RenviTro.Dtos
{
    public class Metadata
    {
        public string ApplicationToken { get; set; } = "Favorite";
        public string ApplicationVersion { get; set; } = "4.0";
        public string CallDescription { get; set; } = "AddTimeCard";
        public string OperatingSystem { get; set; } = "Android 9.3.5";
        public string Hardware { get; set; } = "Samsung Edge 7";

    }
}
