/*
 * Holds a nurse's name parts as plain settable strings, filled either by hand or from a NameDto.
 */
using System;

using RenviTro.Dtos;

namespace RenviTro.Models
{
    public class NurseName
    {
        public String NickName { get; set; }

        public String First { get; set; }

        public String Last { get; set; }

        public String Middle { get; set; }

        public String Title { get; set; }

        public NurseName() { }

        /// <summary>
        /// Copies all five name fields from the DTO unchanged; a null name throws
        /// NullReferenceException.
        /// </summary>
        public NurseName(NameDto name)
        {
            NickName = name.NickName;
            First = name.First;
            Last = name.Last;
            Middle = name.Middle;
            Title = name.Title;
        }
    }
}
