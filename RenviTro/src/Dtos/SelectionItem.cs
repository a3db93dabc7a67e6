using System.ComponentModel;

namespace RenviTro.Dtos
{
    /// <summary>
    /// One row of a selection list, keyed by a number or a text; Selected raises PropertyChanged
    /// so the row's check mark follows it.
    /// </summary>
    public class SelectionItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool selected;

        public string Text { get; set; }
        public int? IntKey { get; set; }
        public string StringKey { get; set; }
        public string Detail { get; set; }
        public bool ShowDetail { get; set; }

        public bool Selected
        {
            get => selected;
            set
            {
                if (selected == value)
                {
                    return;
                }
                selected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Selected)));
            }
        }
    }

    /// <summary>
    /// A selection row for a document type or class, with what that document requires.
    /// </summary>
    public class SelectionDocumentItem : SelectionItem
    {
        public string Code { get; set; }
        public int TranslationCodeId { get; set; }
        public int CategoryId { get; set; }
        public int CategoryTypeId { get; set; }
        public string CategoryName { get; set; }
        public bool RequiresClass { get; set; }
        public bool RequiresLicense { get; set; }
        public bool RequiresCertification { get; set; }
        public bool RequiresCompletionDate { get; set; }
        public bool RequiresExpirationDate { get; set; }
    }
}
