/*
 * Lists scheduled tasks from the REST service, filtered by a frequency chosen from radio buttons.
 * On the first appearance the frequency list is built with "All" selected, and on every appearance
 * the tasks are refetched with the current filter. Choosing another frequency later refetches
 * through OnPropertyChanged. A failed fetch shows an empty list. For the WatchEHS app in a
 * language other than English, the frequency and status names are replaced through resource
 * lookups. The scan command opens asset lookup with no route schedule.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SafetyScan.LocalizationResources;
using SafetyScan.Models;
using SafetyScan.Services;
using SafetyScan.Utilities;
using Splat;
using Sri.Xamarin.Models;
using Sri.Xamarin.Models.Enums;
using Xamarin.CommunityToolkit.ObjectModel;

namespace SafetyScan.ViewModels
{
    public class TasksViewModel : BaseViewModel
    {
        private readonly IRestService _RestService;
        private readonly IVariables _Variables;
        private readonly ResourceManagerUtility _ResourceManagerUtility;

        private RadioButtonListItem _SelectedFrequency;

        public ObservableCollection<RadioButtonListItem> Frequencies { get; }
        public RadioButtonListItem SelectedFrequency { get => _SelectedFrequency; set => SetProperty(ref _SelectedFrequency, value); }

        public ObservableCollection<ScheduledTask> Tasks { get; set; }

        public IAsyncCommand ScanCommand { get; }

        public TasksViewModel(IRoutingService routing, IRestService restService)
            : base(routing)
        {
            _RestService = restService ?? Locator.Current.GetService<IRestService>();
            Frequencies = new ObservableCollection<RadioButtonListItem>();
            Tasks = new ObservableCollection<ScheduledTask>();
            ScanCommand = new AsyncCommand(Scan);
            _Variables = Locator.Current.GetService<IVariables>();
            _ResourceManagerUtility = Locator.Current.GetService<ResourceManagerUtility>() ?? new ResourceManagerUtility();
        }

        public TasksViewModel()
            : this(null, null)
        {
        }

        /// <summary>
        /// async void: a selection change starts the reload, and the setter returns before it ends,
        /// so a quick second change can start an overlapping load.
        /// </summary>
        protected override async void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(SelectedFrequency))
            { await OnSelectedFrequencyChanged(); }
        }

        protected override async Task OnPageAppearing()
        {
            IsBusy = true;

            // Loading the frequencies selects "All" the first time without a load of its own, so
            // the tasks are fetched once, here.
            LoadFrequencies();

            await LoadTasks();

            IsBusy = false;
        }

        /// <summary>
        /// Passes schedule id 0 and an empty frequency, where the route pages pass their own
        /// schedule's values.
        /// </summary>
        private Task Scan()
        { return Routing.FindAsset(0, ""); }

        private async Task OnSelectedFrequencyChanged()
        {
            // A null selection keeps the current list instead of refetching.
            if (SelectedFrequency is null)
            { return; }

            IsBusy = true;

            // With overlapping loads, IsBusy is set back to false by whichever load finishes
            // first.
            await LoadTasks();

            IsBusy = false;
        }

        private async Task LoadTasks()
        {
            List<ScheduledTask> tasks = await TryToGetTasksFromService();
            // Cleared after the fetch so an error or an empty result shows an empty list, and two
            // overlapping loads do not both add their tasks.
            Tasks.Clear();
            if (tasks?.Count > 0)
            {
                if ((_Variables.SelectedApp == (int)ApplicationSettings.ApplicationEnum.WatchEHS) && !_Variables.IsEnglish())
                {
                    tasks.ForEach(task =>
                    {
                        // Both names are rewritten on the fetched objects before they are added.
                        task.TaskFrequencyName = _ResourceManagerUtility.GetRouteValueFromResource(task.TaskFrequencyName);
                        task.StatusName = _ResourceManagerUtility.GetRouteValueFromResource(task.StatusName);
                    });
                }
                tasks.ForEach(x => Tasks.Add(x));
            }
        }

        private async Task<List<ScheduledTask>> TryToGetTasksFromService()
        {
            // Sends the selected item's Value: an empty string for "All", otherwise one of the
            // letters set in LoadFrequencies. A null SelectedFrequency throws inside the try and
            // so returns null.
            try { return await _RestService.GetTasks(SelectedFrequency.Value); }
            catch { return null; }
        }

        private void LoadFrequencies()
        {
            // Built only once per instance, so later appearances keep the frequency the user chose
            // and reload with it.
            if (Frequencies.Count > 0)
            { return; }

            // All seven items share one colour, picked from the IsValvoToEHS setting.
            RadioButtonColor rbColor = _Variables.IsValvoToEHS ? RadioButtonColor.Blue : RadioButtonColor.Green;
            // A missing resource string gives an empty label instead of null.
            RadioButtonListItem allFrequencies = new RadioButtonListItem { Value = string.Empty, Label = AppResources.LblFrequencyAll ?? "", Color = rbColor };
            Frequencies.Add(allFrequencies);
            Frequencies.Add(new RadioButtonListItem { Value = "D", Label = AppResources.LblFrequencyDaily ?? "", Color = rbColor });
            Frequencies.Add(new RadioButtonListItem { Value = "W", Label = AppResources.LblFrequencyWeekly ?? "", Color = rbColor });
            Frequencies.Add(new RadioButtonListItem { Value = "M", Label = AppResources.LblFrequencyMonthly ?? "", Color = rbColor });
            Frequencies.Add(new RadioButtonListItem { Value = "Q", Label = AppResources.LblFrequencyQuarterly ?? "", Color = rbColor });
            Frequencies.Add(new RadioButtonListItem { Value = "B", Label = AppResources.LblFrequencyBiannually ?? "", Color = rbColor });
            Frequencies.Add(new RadioButtonListItem { Value = "A", Label = AppResources.LblFrequencyAnnually ?? "", Color = rbColor });
            // Shown as selected without OnPropertyChanged's reload; OnPageAppearing loads the tasks.
            _SelectedFrequency = allFrequencies;
            base.OnPropertyChanged(nameof(SelectedFrequency));
        }
    }
}
