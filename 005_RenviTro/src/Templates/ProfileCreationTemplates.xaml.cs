using RenviTro.Converters;
using RenviTro.Themes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileCreationTemplates : ResourceDictionary
    {
        public ProfileCreationTemplates()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each DataTemplate calls its loader's method for every item, so each item gets fresh
        /// views.
        /// </summary>
        private void InitializeComponent()
        {
            MergedDictionaries.Add(new SelectionListItemTemplates());
            MergedDictionaries.Add(new StandardTheme());
            MergedDictionaries.Add(new ProfileCreationTheme());

            Add("booleanInverseConverter", new BooleanInverseConverter());

            Add("typeOfWorkTemplate", new DataTemplate(new TypeOfWorkTemplateLoader { root = this }.LoadDataTemplate));
            Add("classAndAreaTemplate", new DataTemplate(new ClassAndAreaTemplateLoader { root = this }.LoadDataTemplate));
            Add("preferredLocationTemplate", new DataTemplate(new PreferredLocationTemplateLoader { root = this }.LoadDataTemplate));
            Add("preferredShiftTemplate", new DataTemplate(new PreferredShiftTemplateLoader { root = this }.LoadDataTemplate));
            Add("preferredStartDateTemplate", new DataTemplate(new PreferredStartDateTemplateLoader { root = this }.LoadDataTemplate));
        }

        private sealed partial class TypeOfWorkTemplateLoader
        {
            internal ProfileCreationTemplates root;
        }
    }
}
