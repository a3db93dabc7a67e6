/*
 * Backs a page for editing one payment banking election. On arrival it reads the numeric profile
 * id from the local API identity and takes the election passed under the "BankingElection"
 * navigation parameter. It copies that election's fields into validated inputs and builds a
 * one-entry account type list. Saving validates the three inputs, sends a new resource to the
 * profile repository, and then either shows the returned error or toasts and moves to the election
 * page. OnNavigatedTo must run before Save, because Save uses the profile id that OnNavigatedTo
 * sets.
 */
using RenviTro.Dtos;
using RenviTro.Models.Validation;
using RenviTro.Properties;
using RenviTro.Repositories;
using RenviTro.Services;
using RenviTro.ViewModels;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace RenviTro.Views
{
    public class PaymentBankingElectionEditPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Filled by the TryParse in OnNavigatedTo and stays 0 until then.
        /// </summary>
        private int profileId;
        private PaymentElectionResource selectedItem;
        private bool isValid;
        private ObservableCollection<SelectionItem> accountTypes;

        public string Title => "Payment Election";
        public string BankNamePlaceHolder => "Bank Name";
        public string DirectDeposit => "Direct Deposit";
        /// <summary>
        /// Key of the only account type offered; an election whose Type equals it starts out
        /// selected.
        /// </summary>
        public int DirectDepositId => 1;

        public PaymentElectionResource SelectedItem
        {
            get => selectedItem;
            set => SetProperty(ref selectedItem, value);
        }

        public bool IsValid
        {
            get => isValid;
            set => SetProperty(ref isValid, value);
        }
        public ValidatableObject<string> BankName { get; }
        public ValidatableObject<string> RoutingNumber { get; }
        public ValidatableObject<string> AccountNumber { get; }
        /// <summary>
        /// Copied from the incoming election and sent back unchanged on save, since nothing in this
        /// class changes it.
        /// </summary>
        public int DepositType { get; set; }

        public ObservableCollection<SelectionItem> AccountTypes
        {
            get => accountTypes;
            set => SetProperty(ref accountTypes, value);
        }

        public DelegateCommand SaveCommand { get; }
        public DelegateCommand CancelCommand { get; }

        private IProfileRepository ProfileRepository { get; }
        private ICommonNavigation NavigationService { get; }
        private ILocalProfileService LocalProfileService { get; }

        public PaymentBankingElectionEditPageViewModel(
            IDialogService dialogService,
            IConnectivityService connectivityService,
            IProfileRepository profileRepository,
            ICommonNavigation navigationService,
            ILocalProfileService localProfileService) : base(dialogService, connectivityService)
        {
            ProfileRepository = profileRepository;
            NavigationService = navigationService;
            LocalProfileService = localProfileService;
            // Bank name only has to be non-empty, while routing and account numbers must also be
            // numeric.
            BankName = new ValidatableObject<string>();
            BankName.AddValidationRule(new IsNotNullOrEmptyRule<string> { ValidationMessage = "required" });

            RoutingNumber = new ValidatableObject<string>();
            RoutingNumber.AddValidationRule(new IsNotNullOrEmptyRule<string> { ValidationMessage = "required" });
            RoutingNumber.AddValidationRule(new IsNumericValue<string> { ValidationMessage = "Must be numeric value" });

            AccountNumber = new ValidatableObject<string>();
            AccountNumber.AddValidationRule(new IsNotNullOrEmptyRule<string> { ValidationMessage = "required" });
            AccountNumber.AddValidationRule(new IsNumericValue<string> { ValidationMessage = "Must be numeric value" });

            SaveCommand = new DelegateCommand(async () => await Save());
            CancelCommand = new DelegateCommand(async () => await Cancel());
        }

        public override Task OnNavigatedTo(INavigationParameters parameters)
        {
            // A nameid that is not an integer, such as "abc", throws here and stops the page from
            // loading.
            if (!Int32.TryParse(LocalProfileService.GetApiIdentity().nameid, out profileId))
            {
                throw new KeyNotFoundException("Profile Id is not found.");
            }
            // Callers must pass a PaymentElectionResource under this key, because its fields seed
            // every input below.
            SelectedItem = (PaymentElectionResource)parameters["BankingElection"];
            BankName.Value = SelectedItem.BankName;
            RoutingNumber.Value = SelectedItem.RoutingNumber;
            AccountNumber.Value = SelectedItem.AccountNumber;
            DepositType = SelectedItem.Type;
            var accountTypes = new List<SelectionItem>
            {
                new SelectionItem
                {
                    Text = DirectDeposit,
                    IntKey= DirectDepositId,
                    Selected = DirectDepositId == DepositType
                }
            };
            AccountTypes = new ObservableCollection<SelectionItem>(accountTypes);
            return base.OnNavigatedTo(parameters);
        }

        private async Task Save()
        {
            // The && stops at the first failing check, so a field is validated only when the
            // fields before it pass.
            if (BankName.Validate() && AccountNumber.Validate() && RoutingNumber.Validate())
            {
                // Sends a fresh resource built from the inputs rather than changing SelectedItem.
                var result = await ProfileRepository.PutPaymentElection(profileId, new PaymentElectionResource
                {
                    BankName = BankName.Value,
                    RoutingNumber = RoutingNumber.Value,
                    AccountNumber = AccountNumber.Value,
                    Type = DepositType
                });
                // A non-null ErrorMsg means the save failed, so the alert shows it and the page
                // stays open for another try.
                if (result.ErrorMsg != null)
                {
                    await DialogService.AlertAsync(result.ErrorMsg, "Save Bank Election Error", Resource.OK);
                    return;
                }
                DialogService.Toast("Banking Election Saved", TimeSpan.FromSeconds(2));
                // Passes isRemoveInBackStack as true when moving to the election page after a
                // successful save.
                await NavigationService.NavigateToThisPage("PaymentBankingElectionPage", isRemoveInBackStack: true);
            }
            else
            {
                // Messages are joined with "; "; for example, an invalid bank name and account
                // number give "Bank Name must have value; Account Number must have valid number".
                var error = string.Empty;
                if (!BankName.IsValid)
                {
                    error += "Bank Name must have value";
                }
                if (!RoutingNumber.IsValid)
                {
                    if (error.Length > 0)
                    {
                        error += "; ";
                    }
                    error += "Routing Number must have valid number";
                }
                if (!AccountNumber.IsValid)
                {
                    if (error.Length > 0)
                    {
                        error += "; ";
                    }
                    error += "Account Number must have valid number";
                }
                await DialogService.AlertAsync(error, "Invalid Account Number", Resource.OK);
            }
        }
        public async Task Cancel()
        {
            // Goes back through the Prism navigation service held by the common navigation
            // wrapper, without saving anything.
            await NavigationService.NavigationService.GoBackAsync();
        }
    }
}
