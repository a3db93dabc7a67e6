/*
 * Turns a list of MatchToAdd models into a list of MatchToAddDto objects, keeping their order.
 */
namespace RenviTro.Dtos
{
    using RenviTro.Models;
    using System.Collections.Generic;
    public class MatchAddDto
    {
        public List<MatchToAddDto> MatchesToAdd { get; } = new List<MatchToAddDto>();


        public MatchAddDto()
        {
        }

        /// <summary>
        /// A null list leaves MatchesToAdd empty. A null element throws inside the MatchToAddDto
        /// constructor.
        /// </summary>
        public MatchAddDto(List<MatchToAdd> matches)
        {
            if (matches == null)
            {
                MatchesToAdd = new List<MatchToAddDto>();
                return;
            }
            foreach (MatchToAdd match in matches)
            {
                MatchesToAdd.Add(new MatchToAddDto(match));
            }
        }
    }
}
