/*
 * Maps each submittal item to a per diem, contract or direct hire template through the
 * OrderTypeEnum members, returning null for anything else.
 */
using Xamarin.Forms;
using RenviTro.Models;

namespace RenviTro.TempleteSelectors
{
    public class SubmittalItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate PerDiemTemplate { get; set; }

        public DataTemplate ContractTemplate { get; set; }

        public DataTemplate DirectHireTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var match = item as SubmittalItem;
            // An item of another type, or null, yields no template rather than an exception.
            if (match == null)
                return null;

            // The int id is cast to the enum without a range check, so an id with no matching
            // member skips every case.
            switch ((OrderTypeEnum)match.OrderTypeId)
            {
                case OrderTypeEnum.PerDiem:
                    return PerDiemTemplate;
                case OrderTypeEnum.Contract:
                    return ContractTemplate;
                case OrderTypeEnum.DirectHire:
                    return DirectHireTemplate;
            }

            // Reached for unmatched ids, which leaves the item without a template.
            return null;
        }
    }
}
