/*
 * Chooses a data template for each search result by its order type id, with a separate Empty
 * template for ids outside 1 to 3.
 */
using RenviTro.Models;
using Xamarin.Forms;

namespace RenviTro.TempleteSelectors
{
    public class SearchResultTemplateSelector : DataTemplateSelector
    {
        public DataTemplate PerDiem { get; set; }
        public DataTemplate DirectHire { get; set; }
        public DataTemplate Contract { get; set; }
        public DataTemplate Empty { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var x = item as Match;
            // Id 1 is matched explicitly here, so 0 or any unknown id gets Empty rather than per
            // diem.
            switch (x.OrderTypeId)
            {
                case 1:
                    return PerDiem;
                case 2:
                    return Contract;
                case 3:
                    return DirectHire;
                default:
                    return Empty;
            }
        }
    }
}
