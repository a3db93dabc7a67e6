using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using RenviTro.Models;

namespace Favorite.BeldeRix.ViewModels
{
    /// <summary>
    /// WRAPPER to allow PropertyChange even on NON-INotifyProperties
    /// </summary>
    public class ProfileSettingViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets/Sets the current value 
        /// </summary>
        public IProfileSetting Setting { get; private set; }

        #region CLIENT PROPERTIES

        /// <summary>
        /// Gets the Name of this ProfileSetting
        /// </summary>
        public string Name
        {
            get { return Setting.Name; }
        }

        /// <summary>
        /// Gets the SortOrder of this Profile Setting
        /// </summary>
        public int SortOrder
        {
            get { return Setting.SortOrder; }
        }

        /// <summary>
        /// Gets/Sets the original value so that Dirty flag can be monitored correctly
        /// </summary>
        private object OriginalValue { get; set; }

        /// <summary>
        /// Gets/Sets the value of this ProfileSetting
        /// </summary>
        public object Value
        {
            get { return Setting.Value; }
            set {
                // Uses the static object.Equals, so two nulls count as equal and boxed values
                // compare by value, not by reference. An unchanged assignment raises no events.
                if (!Equals(Setting.Value, value))
                {
                    // Store before notifying so handlers that read Value see the new one.
                    Setting.Value = value;
                    OnPropertyChanged();
                    // IsDirty is computed and has no setter of its own, so its change must be
                    // raised here or bound screens would keep a stale dirty state.
                    OnPropertyChanged(nameof(IsDirty));
                }
            }
        }

        /// <summary>
        /// Determines if this value is Dirty or unchanged
        /// </summary>
        public bool IsDirty
        {
            // Assigning the original value back makes this false again.
            get { return !Equals(OriginalValue, Value); }
        }

        /// <summary>
        /// Determines the Value Type of this Profile Setting
        /// </summary>
        public Type ValueType
        {
            get { return Setting.ValueType; }
        }
        #endregion

        /// <summary>
        /// Wires in client properties
        /// </summary>
        public ProfileSettingViewModel(IProfileSetting setting)
        {
            // default client props
            Setting = setting;
            // Captured before any edit, so IsDirty starts false.
            OriginalValue = setting.Value;
        }

        /// <summary>
        /// Call after a save to make the current value the new baseline. Value itself is unchanged,
        /// so only IsDirty is raised.
        /// </summary>
        public void ResetDirty() {
            OriginalValue = Value;
            OnPropertyChanged(nameof(IsDirty));
        }

        /// <summary>
        /// Implementation of <see cref="INotifyPropertyChanged"/>, which is used by 
        /// XAML bindings to update the UI when the property has been updated.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Handles raising the <see cref="PropertyChanged"/> event, which is used to notify
        /// XAML bindings that the UI needs updating.
        /// </summary>
        /// <param name="propertyName">Name of the property that was updated. This parameter is optional.
        /// It can be left out, because of the <see cref="CallerMemberNameAttribute"/>.</param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // usually the setter calls OnPropertyChanged,
            // which raises the PropertyChanged event. The property name gets set by the
            // compiler because of the [CallerMemberName] attribute. So you don't have to manually pass
            // the property name as a string :)            
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
