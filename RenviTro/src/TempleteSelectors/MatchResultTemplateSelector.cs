/*
 * Chooses one of three data templates for each match result row by its order type id, so per diem,
 * contract and direct hire entries can look different.
 */
using System;
using RenviTro.Models;
using Xamarin.Forms;

namespace RenviTro.TempleteSelectors
{
    public class MatchResultTemplateSelector : DataTemplateSelector
    {
        public DataTemplate PerDiem { get; set; }
        public DataTemplate DirectHire { get; set; }
        public DataTemplate Contract { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is MatchResultItem matchModel)
            {
                // Ids 2 and 3 select contract and direct hire; every other id, including 0 and 1,
                // falls back to the per diem template.
                switch (matchModel.OrderTypeId)
                {
                    case 2:
                        return Contract;
                    case 3:
                        return DirectHire;
                    default:
                        return PerDiem;
                }
            }
            else
            {
                // Any item that is not a MatchResultItem, null included, throws instead of getting
                // a default template.
                throw new ArgumentException("item must be a MatchResultViewModel", nameof(item));
            }

        }
    }
}
