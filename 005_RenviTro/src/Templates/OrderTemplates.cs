#pragma warning disable 1591

namespace RenviTro.Templates {
    
    
    public partial class OrderTemplates : global::Xamarin.Forms.ResourceDictionary {

        private sealed partial class ld
        {
            /// <summary>
            /// Values passed down from parent elements while the templates are built.
            /// </summary>
            internal object[] parentValues;
            /// <summary>
            /// The OrderTemplates dictionary that owns these templates.
            /// </summary>
            internal OrderTemplates root;
        }
    }
}
