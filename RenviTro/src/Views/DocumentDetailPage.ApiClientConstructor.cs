/*
 * Wires the upload button so that one tap registers a credential for the current profile on the
 * server and then updates the page. When a connection is available, the handler checks ownership
 * against sourceUXUserID and builds a CanditateCertificateDOM to collect the values to send. It
 * then calls ApiClient.InsertOrUpdateCredentialAsync. On success it records the owner, marks the
 * data as modified and hides the controls for adding more files. When offline it only raises
 * needToSyncWithServer.
 */
using System;
using System.Collections.ObjectModel;
using System.Net;
using Acr.UserDialogs;
using Favorite.Framework.ApiServices;
using Favorite.Framework.Helpers;
using RenviTro.Helpers;
using RenviTro.Models;
using RenviTro.ViewModels;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;




namespace RenviTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentDetailPage : ContentPage
    {
        /// <summary>
        /// Set to true only after the server accepts a credential.
        /// </summary>
        bool isDataModified = false;
        /// <summary>
        /// Cleared at the start of every tap and set again only when that tap finds no connection.
        /// </summary>
        bool needToSyncWithServer = false;
        ObservableCollection<MetaTableItemDetailsDOM> listVesselCategories;
        /// <summary>
        /// While this is null the ownership check is skipped. After the first successful upload it
        /// holds the profile's user ID.
        /// </summary>
        string sourceUXUserID = null;

        public DocumentDetailPage()
        {
            // Must run before the handler is attached, because uploadDocButton and the other
            // controls come from the XAML loaded here.
            InitializeComponent();


            uploadDocButton.Clicked += async (s, e) =>
            {

                needToSyncWithServer = false;

                // Dismisses any HUD still on screen. Errors are swallowed so the tap always goes
                // on.
                try
                {
                    if (UserDialogs.Instance.IsHudShowing)
                    {
                        UserDialogs.Instance.HideHud();
                    }

                }
                catch { }

                if (ConnectionHelper.IsConnected)
                {

                    if (sourceUXUserID != null)
                    {
                        // A tap from a profile other than the one that first uploaded is refused
                        // with a toast and nothing is sent.
                        if (profileInfo.UxUserId != sourceUXUserID)
                        {
                            UserDialogs.Instance.Toast("You can only manage own certificate(s)");
                            return;
                        }
                    }


                    // Every path through the try below hides this loading indicator.
                    UserDialogs.Instance.ShowLoading("Preparing...");
                    try
                    {


                        var editCandidateCertificateDOM = new CanditateCertificateDOM();
                        editCandidateCertificateDOM.EntityGuid = entityGuid;
                        editCandidateCertificateDOM.ProfileDocument = new ProfileDocumentDOM();
                        editCandidateCertificateDOM.ProfileDocument.AuxCategoryType = auxCategoryType;
                        editCandidateCertificateDOM.ProfileDocument.UxIdStr = entityGuid.ToString();
                        editCandidateCertificateDOM.CandidateProfileInfo = new CandidateProfileInfoDOM();
                        editCandidateCertificateDOM.CandidateProfileInfo.UxUserId = profileInfo.UxUserId;

                        var apiClient = new ApiClient(ApiConstants.ProfileApi.Info);
                        // Guid.Parse throws a FormatException if UxUserId or CurrentUserID is not
                        // a GUID. The general catch then logs it and shows the network error
                        // alert.
                        var result = await apiClient.InsertOrUpdateCredentialAsync(editCandidateCertificateDOM.ProfileDocument.UxIdStr, editCandidateCertificateDOM.ProfileDocument.AuxCategoryType, Guid.Parse(editCandidateCertificateDOM.CandidateProfileInfo.UxUserId), null, Guid.Parse(Helpers.Settings.CurrentUserID),SessionHelper.CurrentSessionId);
                        // A null result is treated as a failed insert.
                        if (result != null)
                        {
                            // Records the uploader so that later taps by a different profile are
                            // rejected.
                            sourceUXUserID = profileInfo.UxUserId;
                            isDataModified = true;
                            if (Device.RuntimePlatform == Device.Android)
                            {
                                AndroidOptionsView.IsVisible = false;
                                AddFileBtn.IsVisible = false;
                            }
                            else
                            {
                                AddFileBtn.IsVisible = false;
                                // sourceUXUserID was just set to profileInfo.UxUserId, so this is
                                // always true here and the header stays visible.
                                frmHeaderOption.IsVisible = (profileInfo.UxUserId == sourceUXUserID);
                                GetCompulsoryListVisibility(Guid.Parse(editCandidateCertificateDOM.CandidateProfileInfo.UxUserId));
                            }

                            UserDialogs.Instance.HideLoading();
                            UserDialogs.Instance.Toast("Credentials added");
                        }
                        else
                        {
                            UserDialogs.Instance.HideLoading();
                            UserDialogs.Instance.Toast("Something wrong, Please retry.");
                        }

                    }
                    catch (WebException webEx)
                    {
                        // Only the loading indicator is cleared for web errors. No message is
                        // shown.
                        UserDialogs.Instance.HideLoading();
                        var resp = webEx.Response as HttpWebResponse;
                        if (resp != null && resp.StatusCode == HttpStatusCode.Unauthorized)
                        {
                        }
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.HideLoading();
                        Favorite.Framework.Helpers.LogTransaction.LogError(ex);
                        UserDialogs.Instance.Alert(PopUpHelper.NetworkErrorMessage);
                    }
                }
                else
                {
                    // Offline taps show nothing and only set the flag for a later sync.
                    needToSyncWithServer = true;
                }

            };
        }






    }
}
