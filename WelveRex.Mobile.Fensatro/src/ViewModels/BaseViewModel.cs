using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MethodBoundaryAspect.Fody.Attributes;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    /// <summary>
    /// Base of the view models: change notification, the busy and refreshing states that the
    /// LoadingIndicator and RefreshList aspects drive, the search bar and the last error.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetProperty<T>(ref T store, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(store, value))
                return false;

            store = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        private string _messageBusy = string.Empty;
        public string MessageBusy
        {
            get => _messageBusy;
            set => SetProperty(ref _messageBusy, value);
        }

        private bool _isBusyIndicatorVisible;
        /// <summary>
        /// True while the busy overlay hides the page's content.
        /// </summary>
        public bool IsBusyIndicatorVisible
        {
            get => _isBusyIndicatorVisible;
            set => SetProperty(ref _isBusyIndicatorVisible, value);
        }

        public void LoadingIndicatorVisibility(bool visible)
        {
            IsBusy = visible;
            IsBusyIndicatorVisible = visible;
        }

        private bool _refreshingList;
        public bool RefreshingList
        {
            get => _refreshingList;
            set => SetProperty(ref _refreshingList, value);
        }

        private bool _isSearchVisible;
        public bool IsSearchVisible
        {
            get => _isSearchVisible;
            set => SetProperty(ref _isSearchVisible, value);
        }

        public Task ToggleSearchBar()
        {
            IsSearchVisible = !IsSearchVisible;
            return Task.CompletedTask;
        }

        private string _title = string.Empty;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        private Exception _lastException;
        /// <summary>
        /// Keeps only the latest error; the page or tab bound to it shows its message to the user.
        /// </summary>
        public Exception LastException
        {
            get => _lastException;
            set => SetProperty(ref _lastException, value);
        }

        private static bool tokenExpired;
        /// <summary>
        /// Shared by every view model: the session's token has passed its end.
        /// </summary>
        public bool TokenExpired
        {
            get => tokenExpired;
            set
            {
                tokenExpired = value;
                OnPropertyChanged();
            }
        }

        protected Task ShowSimpleMessageAsync(string title, string message)
        {
            return Device.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert(title, message, "OK"));
        }

        /// <summary>
        /// Shows the busy overlay with its message until the method, or the task it returns, ends.
        /// </summary>
        [AttributeUsage(AttributeTargets.Method)]
        public class LoadingIndicatorAttribute : OnMethodBoundaryAspect
        {
            private readonly string message;

            public LoadingIndicatorAttribute(string message = "")
            {
                this.message = message;
            }

            public override void OnEntry(MethodExecutionArgs args)
            {
                if (args.Instance is BaseViewModel viewModel)
                {
                    viewModel.MessageBusy = message;
                    viewModel.LoadingIndicatorVisibility(true);
                }
            }

            public override void OnExit(MethodExecutionArgs args)
            {
                WhenEnded(args, viewModel => viewModel.LoadingIndicatorVisibility(false));
            }

            public override void OnException(MethodExecutionArgs args)
            {
                (args.Instance as BaseViewModel)?.LoadingIndicatorVisibility(false);
            }
        }

        /// <summary>
        /// Marks the list as refreshing until the method, or the task it returns, ends.
        /// </summary>
        [AttributeUsage(AttributeTargets.Method)]
        public class RefreshListAttribute : OnMethodBoundaryAspect
        {
            public override void OnEntry(MethodExecutionArgs args)
            {
                if (args.Instance is BaseViewModel viewModel)
                    viewModel.RefreshingList = true;
            }

            public override void OnExit(MethodExecutionArgs args)
            {
                WhenEnded(args, viewModel => viewModel.RefreshingList = false);
            }

            public override void OnException(MethodExecutionArgs args)
            {
                if (args.Instance is BaseViewModel viewModel)
                    viewModel.RefreshingList = false;
            }
        }

        /// <summary>
        /// Runs the end of an aspect at once for a method that returned no task, else on the UI
        /// thread once its task has ended.
        /// </summary>
        private static void WhenEnded(MethodExecutionArgs args, Action<BaseViewModel> end)
        {
            if (!(args.Instance is BaseViewModel viewModel))
                return;

            if (args.ReturnValue is Task task && !task.IsCompleted)
                task.ContinueWith(_ => Device.BeginInvokeOnMainThread(() => end(viewModel)), TaskScheduler.Default);
            else
                end(viewModel);
        }
    }
}
