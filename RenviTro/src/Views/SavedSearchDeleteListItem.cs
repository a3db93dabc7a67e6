/*
 * Pairs one saved search with a bindable selection flag whose changes raise property-change
 * notifications through SetProperty.
 */
using RenviTro.Models;
using RenviTro.ViewModels;

namespace RenviTro.Views
{
    public class SavedSearchDeleteListItem : ExtendedBindableBase
    {
        public SavedSearchItem SavedSearchItem { get; set; }
        private bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
    }
}
