using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using SafetyScan.Services;
using Splat;
using Xamarin.Forms;

namespace SafetyScan.ViewModels
{
    /// <summary>
    /// Base of the view models: property change notification, the routing service and the page
    /// lifecycle commands that every page binds.
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        bool _IsBusy;

        /// <summary>
        /// A null routing service is taken from the Splat locator.
        /// </summary>
        protected BaseViewModel(IRoutingService routing = null)
        {
            Routing = routing ?? Locator.Current.GetService<IRoutingService>();
            PageAppearingCommand = new Command(async () => await OnPageAppearing());
            PageDisappearingCommand = new Command(async () => await OnPageDisappearing());
            BackButtonCommand = new Command(async source => await OnBackButton(source as BackNavigationSource?));
        }

        protected IRoutingService Routing { get; }

        public bool IsBusy
        {
            get => _IsBusy;
            set => SetProperty(ref _IsBusy, value);
        }

        public ICommand PageAppearingCommand { get; }
        public ICommand PageDisappearingCommand { get; }
        public ICommand BackButtonCommand { get; }

        protected virtual Task OnPageAppearing() => Task.CompletedTask;

        protected virtual Task OnPageDisappearing() => Task.CompletedTask;

        /// <summary>
        /// Goes back one page, as the back button would without a command; on the first page of
        /// the stack there is nothing to go back to.
        /// </summary>
        protected virtual Task OnBackButton(BackNavigationSource? source) =>
            Shell.Current?.Navigation.NavigationStack.Count > 1 ? Routing.GoBack() : Task.CompletedTask;

        /// <summary>
        /// Stores the value and raises PropertyChanged; an equal value changes nothing and gives
        /// false. onChanged runs before the notification.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
            {
                return false;
            }

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Where a back navigation came from; pages pass it to BackButtonCommand.
    /// </summary>
    public enum BackNavigationSource
    {
        ShellNavigation
    }
}
