/*
 * Lookup model with a name, numeric id and code, copied from the DTO's AreaName, AreaId and
 * AreaCode.
 */
using RenviTro.Dtos;

namespace RenviTro.Models
{
    public class Area
    {
        public Area() { }
        public Area(AreaDto area)
        {
            Name = area.AreaName;
            Id = area.AreaId;
            Code = area.AreaCode;
        }

        public string Name { get; set; }
        public int Id { get; set; }
        public string Code { get; set; }
    }
}
