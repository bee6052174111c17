/*
 * A popup content view that forwards its settings to an inner search list (`listSearchBox`) and a
 * title label (`labelName`). Each bindable property has a static change callback that copies the
 * new value onto the matching child, so values from XAML bindings and from the CLR setters both
 * reach it. The back button pops the current popup through the Rg popup navigation extension.
 * Selection changes from the inner list are passed on to subscribers through `SelectionChanged`.
 * The callbacks use the named children, which exist only after `InitializeComponent` in the
 * constructor has run.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.ListView.XForms;
using WelveRex.Mobile.Fensatro.Views.Components;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views.Components {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StandardPopupList : ContentView, INotifyPropertyChanged {
        #region Bindable Properties
        /// <summary>
        /// Two-way title property; each change writes the new text into `labelName` through
        /// `PopupNameChanged`.
        /// </summary>
        public static readonly BindableProperty PopupNameProperty =
            BindableProperty.Create(nameof(PopupName), typeof(string), typeof(StandardPopupList), default(string), defaultBindingMode: BindingMode.TwoWay, propertyChanged: PopupNameChanged);
        /// <summary>
        /// Backing bindable field for `SearchFilter`; its changes go to
        /// `listSearchBox.SearchFilter`.
        /// </summary>
        public static readonly BindableProperty SearchFilterParameter =
            BindableProperty.Create(nameof(SearchFilter), typeof(string), typeof(StandardPopupList), default(string),
                defaultBindingMode: BindingMode.TwoWay, propertyChanged: SearchFilterChanged);
        public static readonly BindableProperty SearchBarVisibleProperty =
            BindableProperty.Create(nameof(SearchBarVisible), typeof(bool), typeof(StandardPopupList), default(bool),
                defaultBindingMode: BindingMode.TwoWay, propertyChanged: SearchBarVisibleChanged);
        public static readonly BindableProperty IsRefreshingProperty =
            BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(StandardPopupList), default(bool), defaultBindingMode: BindingMode.TwoWay, propertyChanged: IsRefreshingChanged);
        public static readonly BindableProperty RefreshCommandProperty =
            BindableProperty.Create(nameof(RefreshCommand), typeof(System.Windows.Input.ICommand), typeof(StandardPopupList), default(System.Windows.Input.ICommand), defaultBindingMode: BindingMode.TwoWay, propertyChanged: RefreshCommandChanged);
        /// <summary>
        /// No default value is passed, so the parameter starts as null until a caller sets it.
        /// </summary>
        public static readonly BindableProperty RefreshCommandParameterProperty =
            BindableProperty.Create(nameof(RefreshCommandParameter), typeof(object), typeof(StandardPopupList),
                defaultBindingMode: BindingMode.TwoWay, propertyChanged: RefreshCommandParamChanged);
        /// <summary>
        /// Positional arguments after `defaultValue` are the binding mode, no validation delegate,
        /// then the change callback.
        /// </summary>
        public static readonly BindableProperty HeaderTemplateProperty =
            BindableProperty.Create(nameof(HeaderTemplate), typeof(DataTemplate), typeof(StandardPopupList),
                defaultValue: null, BindingMode.TwoWay, null, HeaderTemplateChanged);
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(StandardPopupList),
                defaultValue: null, BindingMode.TwoWay, null, ItemTemplateChanged);
        public static readonly BindableProperty ItemSourceProperty =
            BindableProperty.Create(nameof(ItemSource), typeof(IEnumerable), typeof(StandardPopupList),
                defaultValue: null, BindingMode.TwoWay, null, ItemSourceChanged);
        /// <summary>
        /// Change callbacks do not run for a property's default value, so this text reaches
        /// `listSearchBox` only once `EmptyListText` is set to something different.
        /// </summary>
        public static readonly BindableProperty EmptyListTextProperty =
            BindableProperty.Create(nameof(EmptyListText), typeof(string), typeof(StandardPopupList),
                defaultValue: "Aucun élements à afficher", BindingMode.TwoWay, null, EmptyListTextChanged);
        public static readonly BindableProperty GroupUsingProperty =
            BindableProperty.Create(nameof(GroupUsing), typeof(string), typeof(StandardPopupList),
                defaultValue: null, BindingMode.TwoWay, null, GroupUsingChanged);
        #endregion

        #region Fields
        public string PopupName
        {
            get { return (string) GetValue(PopupNameProperty); }
            set
            {
                // The ordinal comparison returns early on an equal string, so repeating a value
                // does not run `PopupNameChanged` or raise the notification again.
                if (string.Equals(PopupName, value, StringComparison.Ordinal)) return;
                SetValue(PopupNameProperty, value);
                OnPropertyChanged(nameof(PopupName));
            }
        }
        private static void PopupNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A null value leaves the label with null text instead of throwing.
            GetThis(bindable).labelName.Text = newValue?.ToString();
        }
        public string SearchFilter
        {
            get { return (string)GetValue(SearchFilterParameter); }
            set
            {
                if (string.Equals(SearchFilter, value, StringComparison.Ordinal)) return;
                SetValue(SearchFilterParameter, value);
                // The setter also writes the filter directly to the child. Values arriving through
                // a binding skip this setter and rely on `SearchFilterChanged` instead.
                listSearchBox.SearchFilter = value;
                OnPropertyChanged(nameof(SearchFilter));
            }
        }
        private static void SearchFilterChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The cast is safe for string or null, because the bindable property only accepts
            // strings.
            GetThis(bindable).listSearchBox.SearchFilter = (string)newValue;
        }
        public bool SearchBarVisible
        {
            get => (bool)GetValue(SearchBarVisibleProperty);
            set
            {
                // Comparing before `SetValue` keeps repeated assignments of the same flag from
                // re-notifying the child.
                if (SearchBarVisible == value) return;
                SetValue(SearchBarVisibleProperty, value);
                OnPropertyChanged(nameof(SearchBarVisible));
            }
        }

        private static void SearchBarVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The boxed bool is unboxed here; a null cannot arrive, because the property type is a
            // value type with a default of false.
            GetThis(bindable).listSearchBox.SearchBarVisible = (bool)newValue;
        }

        public bool IsRefreshing
        {
            get => (bool)GetValue(IsRefreshingProperty);
            set
            {
                if (IsRefreshing == value) return;
                SetValue(IsRefreshingProperty, value);
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }
        private static void IsRefreshingChanged(BindableObject bindable, object oldValue, object newValue) {
            // Mirrors the refresh indicator onto the inner list. With two-way binding, a refresh
            // that the list finishes can be reflected back here only if the list raises its own
            // change.
            GetThis(bindable).listSearchBox.IsRefreshing = (bool)newValue;
        }
        /// <summary>
        /// Pops the topmost popup page from this view's navigation. The returned task is not
        /// awaited, so the handler returns before the popup has closed.
        /// </summary>
        public void BtnBack_Clicked(object sender, EventArgs eventArgs) {
            Navigation.PopPopupAsync();
        }
        public System.Windows.Input.ICommand RefreshCommand {
            get { return (System.Windows.Input.ICommand)GetValue(RefreshCommandProperty); }
            set {
                // `Equals` on commands is reference equality unless the command type overrides it,
                // so a new command instance always counts as a change.
                if (Equals(RefreshCommand, value)) return;
                SetValue(RefreshCommandProperty, value);
                OnPropertyChanged(nameof(RefreshCommand));
            }
        }
        private static void RefreshCommandChanged(BindableObject bindable, object oldValue, object newValue) {
            GetThis(bindable).listSearchBox.RefreshCommand = (System.Windows.Input.ICommand)newValue;
        }
        public object RefreshCommandParameter {
            get => GetValue(RefreshCommandParameterProperty);
            set {
                if (Equals(RefreshCommandParameter, value)) return;
                SetValue(RefreshCommandParameterProperty, value);
                OnPropertyChanged(nameof(RefreshCommandParameter));
            }
        }
        private static void RefreshCommandParamChanged(BindableObject bindable, object oldValue, object newValue) {
            // The parameter is handed over untyped; how it is used depends on
            // `listSearchBox.RefreshCommandParameter`.
            GetThis(bindable).listSearchBox.RefreshCommandParameter = newValue;
        }
        public DataTemplate HeaderTemplate {
            get => (DataTemplate)GetValue(HeaderTemplateProperty);
            set
            {
                if (Equals(HeaderTemplate, value)) return;
                SetValue(HeaderTemplateProperty, value);
                OnPropertyChanged(nameof(HeaderTemplate));
            }
        }

        private static void HeaderTemplateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A null template is passed through, which clears the child's header template.
            GetThis(bindable).listSearchBox.HeaderTemplate = (DataTemplate)newValue;
        }
        public DataTemplate ItemTemplate {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set
            {
                if (Equals(ItemTemplate, value)) return;
                SetValue(ItemTemplateProperty, value);
                OnPropertyChanged(nameof(ItemTemplate));
            }
        }

        private static void ItemTemplateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Item template assignments go straight to the child without any check of their own;
            // the equality check happens in the CLR setter.
            GetThis(bindable).listSearchBox.ItemTemplate = (DataTemplate)newValue;
        }
        public IEnumerable ItemSource {
            get => (IEnumerable)GetValue(ItemSourceProperty);
            set
            {
                // Reference comparison, so replacing the source with a different collection that
                // has the same items still updates the child.
                if (Equals(ItemSource, value)) return;
                SetValue(ItemSourceProperty, value);
                OnPropertyChanged(nameof(ItemSource));
            }
        }

        private static void ItemSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // `as` yields null rather than throwing, which clears the child's source when
            // `ItemSource` is set to null.
            GetThis(bindable).listSearchBox.ItemSource = newValue as IEnumerable;
        }
        public string EmptyListText {
            get { return (string)GetValue(EmptyListTextProperty); }
            set {
                // Same ordinal early-return pattern as the other string properties. Case-only
                // differences count as changes.
                if (string.Equals(EmptyListText, value, StringComparison.Ordinal)) return;
                SetValue(EmptyListTextProperty, value);
                OnPropertyChanged(nameof(EmptyListText));
            }
        }

        private static void EmptyListTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The `?.ToString()` keeps a null value from throwing and forwards it as null.
            GetThis(bindable).listSearchBox.EmptyListText = newValue?.ToString();
        }
        public string GroupUsing {
            get {
                return (string)GetValue(GroupUsingProperty);
            }
            set {
                if (string.Equals(GroupUsing, value, StringComparison.Ordinal)) return;
                SetValue(GroupUsingProperty, value);
                OnPropertyChanged(nameof(GroupUsing));
            }
        }

        private static void GroupUsingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The grouping string is forwarded unchanged; how it is interpreted is decided by
            // `listSearchBox.GroupUsing`.
            GetThis(bindable).listSearchBox.GroupUsing = (string)newValue;
        }
        #endregion

        /// <summary>
        /// Returns null for any other bindable type. Every callback here is registered with
        /// `StandardPopupList` as its owner, so they receive an instance of this class.
        /// </summary>
        private static StandardPopupList GetThis(BindableObject bindable) {
            return bindable as StandardPopupList;
        }

        /// <summary>
        /// Raised with the inner list's sender and event args, not with this view as sender.
        /// </summary>
        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;

        /// <summary>
        /// `InitializeComponent` builds the XAML tree and assigns `labelName` and `listSearchBox`,
        /// which every change callback dereferences.
        /// </summary>
        public StandardPopupList() {
            InitializeComponent();
        }

        /// <summary>
        /// Passes the event on only when there is at least one subscriber; the null-conditional
        /// call avoids a null reference when there are none.
        /// </summary>
        private void OnSelectionChanged(object sender, ItemSelectionChangedEventArgs e) {
            SelectionChanged?.Invoke(sender, e);
        }
    }
}
