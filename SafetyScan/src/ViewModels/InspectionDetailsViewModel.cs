/*
 * Loads the line items of one inspection, chosen by the "id" query value from Shell navigation,
 * into a bindable collection each time the page appears. It then copies the checklist, date and
 * inspector from the first item into header properties. LoadDetails clears the list first and then
 * fetches through the REST service. If the fetch fails, the list stays empty and the header keeps
 * any values from an earlier load. For the WatchEHS app in a non-English setting, "Yes" answers in
 * three columns are replaced with the localized yes text before the items are shown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using SafetyScan.Models;
using SafetyScan.Services;
using Splat;
using SafetyScan.Utilities;

namespace SafetyScan.ViewModels
{
    /// <summary>
    /// Shell sets InspectionId from the "id" route query value, and LoadDetails passes it to the
    /// service unchanged.
    /// </summary>
    [QueryProperty(nameof(InspectionId), "id")]
    public class InspectionDetailsViewModel : BaseViewModel
    {
        private readonly IRestService _RestService;

        private readonly IVariables _Variables;

        string _InspectionId;
        public string InspectionId
        {
            get => _InspectionId;
            set => SetProperty(ref _InspectionId, value);
        }

        string _Checklist;
        public string Checklist
        {
            get => _Checklist;
            set => SetProperty(ref _Checklist, value);
        }

        string _DateAndTime;
        public string DateAndTime
        {
            get => _DateAndTime;
            set => SetProperty(ref _DateAndTime, value);
        }

        string _Inspector;
        public string Inspector
        {
            get => _Inspector;
            set => SetProperty(ref _Inspector, value);
        }

        public ObservableCollection<InspectionDetail> InspectionDetails { get; }

        public InspectionDetailsViewModel(IRoutingService routing, IRestService restService) : base(routing)
        {
            // When null is passed, which the parameterless constructor does, the REST service
            // registered with Splat's locator is used.
            _RestService = restService ?? Locator.Current.GetService<IRestService>();
            InspectionDetails = new ObservableCollection<InspectionDetail>();

            //Added Variables for helper class to translate Alerts to Spanish
            _Variables = Locator.Current.GetService<IVariables>();
        }

        public InspectionDetailsViewModel() : this(null, null)
        {
        }

        protected override async Task OnPageAppearing()
        {
            await LoadDetails();
        }

        private async Task LoadDetails()
        {
            // Clearing before the fetch means a reload whose fetch fails shows an empty list
            // rather than the old rows.
            InspectionDetails.Clear();

            var inspectionDetails = await TryGetDetailsFromService();

            // Null comes from an exception caught in TryGetDetailsFromService or from the service
            // itself.
            if (inspectionDetails == null)
            {
                return;
            }

            // Only an exact, case-sensitive "Yes" is replaced. For example, Monitor "Yes" becomes
            // the AlertBtnYes text, while Failed "No" or an empty value stays as received.
            if (_Variables.SelectedApp == (int)ApplicationSettings.ApplicationEnum.WatchEHS && _Variables.IsEnglish() == false)
            {
                //Adding in a helper class to translate Alerts to Spanish
                inspectionDetails.ForEach(p =>
                {
                    p.Monitor = p.Monitor == "Yes" ? LocalizationResources.AppResources.AlertBtnYes : p.Monitor;

                    p.Failed = p.Failed == "Yes" ? LocalizationResources.AppResources.AlertBtnYes : p.Failed;

                    p.Response = p.Response == "Yes" ? LocalizationResources.AppResources.AlertBtnYes : p.Response;
                });
            }

            inspectionDetails.ForEach(x =>
            {
                InspectionDetails.Add(x);
            });

            // An inspection with no items leaves Checklist, DateAndTime and Inspector unchanged.
            if (InspectionDetails.Count == 0)
            {
                return;
            }

            // The header fields come from the first item only, and later items are not read for
            // them.
            var detail = InspectionDetails[0];

            Checklist = detail.Checklist;
            DateAndTime = detail.InspectionDate;
            Inspector = detail.Inspector;
        }

        /// <summary>
        /// Any exception from the service becomes null, so the page shows no items instead of
        /// failing.
        /// </summary>
        private async Task<List<InspectionDetail>> TryGetDetailsFromService()
        {
            try
            {
                return await _RestService.GetInspectionDetail(InspectionId);
            }
            catch
            {
                // The task will figure out what to do in response to a null return
                return null;
            }

        }
    }
}
