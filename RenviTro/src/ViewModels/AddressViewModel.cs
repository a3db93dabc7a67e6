/*
 * Wraps an address for editing with per-field validation and builds an address DTO from the
 * result. Address1, City, State and Zip are held in validated wrappers whose values are seeded
 * from the model and read back by GetModel. Address2 has no wrapper and is stored in the model
 * directly. An optional configuration decides which fields are visible and which fields have their
 * rules removed, and Validate checks visible fields only. The state selector command takes its
 * choices from the supplied locations function and writes the picked key back into State.
 */
using RenviTro.Dtos;
using RenviTro.Models;
using RenviTro.Models.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using RenviTro.Helpers;
using Prism.Commands;
using Prism.Navigation;

namespace RenviTro.ViewModels
{
    public class AddressViewModel : ExtendedBindableBase
    {
        #region properties

        /// <summary>
        /// The visibility flags read from MyConfiguration, which the constructor sets on both
        /// paths, so they never see a null configuration.
        /// </summary>
        public bool IsAddress1Visible => MyConfiguration.IsAddress1Visible;
        public bool IsAddress2Visible => MyConfiguration.IsAddress2Visible;
        public bool IsCityVisible => MyConfiguration.IsCityVisible;
        public bool IsStateVisible => MyConfiguration.IsStateVisible;
        public bool IsZipVisible => MyConfiguration.IsZipVisible;

        public ValidatableObject<string> Address1 { get; }

        /// <summary>
        /// Unlike the validated fields, edits here land in the model at once and are never
        /// validated.
        /// </summary>
        public string Address2
        {
            get => model.Address2;
            set => model.Address2 = value;
        }
        public ValidatableObject<string> City { get; }

        public ValidatableObject<string> State { get; }

        public ValidatableObject<string> Zip { get; }


        private Address model { get; }

        private ICommonNavigation CommonNavigationService { get; }

        /// <summary>
        /// This is called each time the state selector opens, and the Selected flags on the items
        /// it returns are overwritten there.
        /// </summary>
        private Func<List<SelectionItem>> locationsFunc { get; }

        #endregion


        public AddressConfig MyConfiguration { get; private set; }

        #region Constructors

        public AddressViewModel(ICommonNavigation commonNavigationService,
            Func<List<SelectionItem>> getLocations,
            AddressConfig configuration = null)
        {
            Address1 = new ValidatableObject<string>(new List<IValidationRule<string>>
            {
                new IsNotNullOrEmptyRule<string>
                {
                    ValidationMessage = "Block number/Street is required."
                }
            });
            City = new ValidatableObject<string>(new List<IValidationRule<string>>
            {
                new IsNotNullOrEmptyRule<string>
                {
                    ValidationMessage = "City is required."
                }
            });
            State = new ValidatableObject<string>(new List<IValidationRule<string>>
            {
                new IsNotNullOrEmptyRule<string>
                {
                    ValidationMessage = "Choose the state."
                }
            });
            // Zip carries two rules: a presence check and ZipCodeRule, each with its own message.
            Zip = new ValidatableObject<string>(new List<IValidationRule<string>>
            {
                new IsNotNullOrEmptyRule<string>
                {
                    ValidationMessage = "Zip code is required."
                },
                new ZipCodeRule<string>
                {
                    ValidationMessage = "Zip Code is not valid."
                }
            });
            if (configuration != null)
            {
                MyConfiguration = configuration;
                RaisePropertyChanged(nameof(IsAddress1Visible));
                RaisePropertyChanged(nameof(IsAddress2Visible));
                RaisePropertyChanged(nameof(IsCityVisible));
                RaisePropertyChanged(nameof(IsStateVisible));
                RaisePropertyChanged(nameof(IsZipVisible));
                // The array is written into the caller's configuration object, because
                // MyConfiguration is that same instance, so the loop below clears the rules of all
                // four fields.
                if (configuration.IgnoreAllValidationProperty)
                {
                    MyConfiguration.IgnoreValidationProperty = new[]
                    {
                        nameof(Address1),
                        nameof(City),
                        nameof(State),
                        nameof(Zip),
                    };
                }
                // Note that the removal of the individual rules we could be accomplished by a case statement if we cast the ValidatableObjects into the right types.
                //      However we don't want to create risk by providing input straight from the XAML as could potentially happen if we were to use reflection.
                if (configuration.IgnoreValidationProperty != null)
                {
                    foreach (var ignored in configuration.IgnoreValidationProperty)
                    {
                        // Names are matched case-insensitively, so "zip" and "ZIP" both match.
                        // Names other than the four wrapped fields, such as Address2, are skipped.
                        if (ignored.ToLower() == nameof(Address1).ToLower())
                        {
                            Address1.ClearValidationRules();
                        }
                        else if (ignored.ToLower() == nameof(City).ToLower())
                        {
                            City.ClearValidationRules();
                        }
                        else if (ignored.ToLower() == nameof(State).ToLower())
                        {
                            State.ClearValidationRules();
                        }
                        else if (ignored.ToLower() == nameof(Zip).ToLower())
                        {
                            Zip.ClearValidationRules();
                        }
                    }
                }
            }
            else
            {
                // With no configuration, every field is visible and keeps its rules.
                MyConfiguration = new AddressConfig();
            }

            CommonNavigationService = commonNavigationService;
            locationsFunc = getLocations;

            // This blank model is replaced when the Address overload chains here.
            model = new Address();
        }

        public AddressViewModel(Address address,
            ICommonNavigation commonNavigationService,
            Func<List<SelectionItem>> getLocations,
            AddressConfig configuration = null)
            : this(commonNavigationService, getLocations, configuration)
        {

            // The chained constructor has already applied the configuration, so rule clearing
            // happens before these values are copied into the wrappers.
            model = address;
            Address1.Value = model.Address1;
            City.Value = model.City;
            State.Value = model.State;
            Zip.Value = model.Zip;

        }


        #endregion


        #region Commands

        /// <summary>
        /// Each read of this property creates a new command.
        /// </summary>
        public ICommand OpenStateSelectorDialogCommand => new DelegateCommand(async () =>
        {
            var states = locationsFunc();

            // Each item is touched by a single iteration, so only the item whose StringKey equals
            // the current state ends up pre-selected.
            Parallel.ForEach(states, f =>
            {
                f.Selected = false;
                if (f.StringKey == State.Value)
                {
                    f.Selected = true;
                }
            });

            var config = new SelectionListPageConfig
            {
                PageTitle = "Choose your license state",
                EnableMultiSelect = false,
                EnableFiltering = true,
                ListItems = states,
                HandleModalClosing = (obj) =>
                {
                    // With multi-select off, the page hands back the selected item, and its
                    // StringKey becomes the state code. Validate runs again so any earlier "Choose
                    // the state." message updates.
                    State.Value = obj.First().StringKey;
                    State.Validate();
                },
                HandleModalCancelled = null
            };
            // The key must match the one SelectionListPageViewModel.OnNavigatedTo reads, because
            // that page throws when the key is missing.
            await CommonNavigationService.NavigateToSelectionListPage(new NavigationParameters
            {
                {"SelectionListPageConfigKey", config}
            }, true);
        });

        #endregion

        #region Methods

        /// <summary>
        /// Address1, Address2 and City are trimmed, for example "  12 Main St " becomes "12 Main
        /// St". Zip and State are passed through as entered.
        /// </summary>
        public StaffingDTO.Common.Address GetModel()
        {
            return new StaffingDTO.Common.Address()
            {
                Id = model?.Id,
                Address1 = this.Address1.Value?.Trim(),
                Address2 = this.Address2?.Trim(),
                City = this.City.Value?.Trim(),
                PostalCode = this.Zip.Value,
                StateCode = this.State.Value
            };
        }

        /// <summary>
        /// Checks if all fields pass validation.
        /// </summary>
        public bool Validate()
        {
            // A hidden field counts as valid without being checked. For example, with IsZipVisible
            // false, zipValid is true whatever Zip holds. All four checks run before they are
            // combined, so every visible error shows at once.
            bool address1Valid = IsAddress1Visible ? Address1.Validate() : !IsAddress1Visible;
            bool cityValid = IsCityVisible ? City.Validate() : !IsCityVisible;
            bool stateValid = IsStateVisible ? State.Validate() : !IsStateVisible;
            bool zipValid = IsZipVisible ? Zip.Validate() : !IsZipVisible;

            // true if all field would be validate. Shows all validation errors, if any.
            return address1Valid && zipValid && cityValid && stateValid;
        }
        #endregion

    }

    /// <summary>
    /// By default every field is visible and validated.
    /// </summary>
    public class AddressConfig
    {
        public static AddressViewModel PropName { get; private set; }

        public bool IsAddress1Visible = true;
        public bool IsAddress2Visible = true;
        public bool IsCityVisible = true;
        public bool IsStateVisible = true;
        public bool IsZipVisible = true;

        /// <summary>
        /// Names listed here are matched case-insensitively against Address1, City, State and Zip.
        /// </summary>
        public string[] IgnoreValidationProperty = null;
        /// <summary>
        /// When true, the view model constructor replaces IgnoreValidationProperty with all four
        /// field names.
        /// </summary>
        public bool IgnoreAllValidationProperty = false;
    }
}
