/*
 * Backs a XAML-compiled resource dictionary whose entries are defined in markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Themes {
  [XamlCompilation (XamlCompilationOptions.Compile)]
  public partial class PageHeaderTheme : ResourceDictionary {
    public PageHeaderTheme () {
      // Loads the markup's resources; without this call the dictionary stays empty.
      InitializeComponent ();
    }
  }
}
