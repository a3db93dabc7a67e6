/*
 * Builds the header template for a grouped list. Each header is a label inside a ViewCell, and
 * data triggers on the group's Count and Key control its visibility, colour and text. Colours come
 * from FindStaticResource. Texts bind to messages on the BindingContext of the element named
 * "MatchResultsPage".
 */
namespace RenviTro.Views {
    public partial class MatchingResultsPage : global::Xamarin.Forms.ContentPage {
        
        private global::Xamarin.Forms.DataTemplate CreateMatchHeaderTemplate() {
            // The lambda runs once per header cell, so the resource lookups and the name-scope
            // search happen when a cell is created. A missing colour key throws then, not when the
            // template is built.
            return new global::Xamarin.Forms.DataTemplate(() => {
                global::Xamarin.Forms.Label headingLabel = new global::Xamarin.Forms.Label();
                headingLabel.StyleId = "HeadingLabel2";
                headingLabel.Margin = new global::Xamarin.Forms.Thickness(0, 10);

                // Hides the header when the group's Count binding matches "0", so empty groups
                // show no heading.
                global::Xamarin.Forms.DataTrigger emptyTrigger = new global::Xamarin.Forms.DataTrigger(typeof(global::Xamarin.Forms.Label));
                emptyTrigger.Binding = new global::Xamarin.Forms.Binding("Count");
                emptyTrigger.Value = "0";
                emptyTrigger.Setters.Add(new global::Xamarin.Forms.Setter {
                    Property = global::Xamarin.Forms.VisualElement.IsVisibleProperty,
                    Value = false
                });
                headingLabel.Triggers.Add(emptyTrigger);

                // A Key of "False" or "True" picks failure or success styling. A Key matching
                // neither leaves the label's colour and text unset.
                global::Xamarin.Forms.DataTrigger failureTrigger = new global::Xamarin.Forms.DataTrigger(typeof(global::Xamarin.Forms.Label));
                failureTrigger.Binding = new global::Xamarin.Forms.Binding("Key");
                failureTrigger.Value = "False";
                failureTrigger.Setters.Add(new global::Xamarin.Forms.Setter {
                    Property = global::Xamarin.Forms.Label.TextColorProperty,
                    Value = FindStaticResource("AlertOrange")
                });
                // The text's binding source is the element named "MatchResultsPage" in this page's
                // name scope, so it reads that element's BindingContext rather than the group's.
                failureTrigger.Setters.Add(new global::Xamarin.Forms.Setter {
                    Property = global::Xamarin.Forms.Label.TextProperty,
                    Value = new global::Xamarin.Forms.Binding("BindingContext.MatchFailureMessage", source: global::Xamarin.Forms.NameScopeExtensions.FindByName<object>(this, "MatchResultsPage"))
                });
                headingLabel.Triggers.Add(failureTrigger);

                global::Xamarin.Forms.DataTrigger successTrigger = new global::Xamarin.Forms.DataTrigger(typeof(global::Xamarin.Forms.Label));
                successTrigger.Binding = new global::Xamarin.Forms.Binding("Key");
                successTrigger.Value = "True";
                successTrigger.Setters.Add(new global::Xamarin.Forms.Setter {
                    Property = global::Xamarin.Forms.Label.TextColorProperty,
                    Value = FindStaticResource("ColoredText")
                });
                successTrigger.Setters.Add(new global::Xamarin.Forms.Setter {
                    Property = global::Xamarin.Forms.Label.TextProperty,
                    Value = new global::Xamarin.Forms.Binding("BindingContext.MatchSuccessMessage", source: global::Xamarin.Forms.NameScopeExtensions.FindByName<object>(this, "MatchResultsPage"))
                });
                headingLabel.Triggers.Add(successTrigger);

                global::Xamarin.Forms.ViewCell cell = new global::Xamarin.Forms.ViewCell();
                cell.View = headingLabel;
                return cell;
            });
        }

        /// <summary>
        /// Checks the page's own Resources before the current application's, so a page-level entry
        /// shadows an application entry with the same key.
        /// </summary>
        private object FindStaticResource(string key) {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value)) {
                return value;
            }
            if (global::Xamarin.Forms.Application.Current != null && global::Xamarin.Forms.Application.Current.Resources != null
                && global::Xamarin.Forms.Application.Current.Resources.TryGetValue(key, out value)) {
                return value;
            }
            // Reached when neither dictionary is present or holds the key; the exception message
            // is the key itself.
            throw new global::System.Collections.Generic.KeyNotFoundException(key);
        }
    }
}
