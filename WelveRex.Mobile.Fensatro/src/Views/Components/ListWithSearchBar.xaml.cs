using System;
using System.Collections;
using System.Windows.Input;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views.Components
{
    /// <summary>
    /// La vue de la liste est initialisée dans le xaml, elle possède un SearchBar.
    /// Il est possible de faire un blind search sur plusieurs propriétés du type des éléments de la liste
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListWithSearchBar : ContentView
    {           
        /// <summary>
        /// Propriétés utilisées pour la recherche libre
        /// </summary>
        public static readonly BindableProperty SearchFilterParameter = BindableProperty.Create(nameof(SearchFilter), typeof(string), typeof(ListWithSearchBar), null, BindingMode.OneWay);
        /// <summary>
        /// Permet d'afficher ou non la barre de recherche
        /// </summary>
        public static readonly BindableProperty SearchBarVisibleProperty = BindableProperty.Create(nameof(SearchBarVisible), typeof(bool), typeof(ListWithSearchBar), null, BindingMode.OneWay, null, SearchBarVisibleChanged);
        /// <summary>
        /// Propriété représentant le binding vers l'etat de rafraichissement
        /// </summary>
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(ListWithSearchBar), null, BindingMode.OneWay, null, IsRefreshingChanged);
        /// <summary>
        /// Propriété représentant le binding vers la commande de rafraichissement
        /// </summary>
        public static readonly BindableProperty RefreshCommandProperty = BindableProperty.Create(nameof(RefreshCommand), typeof(ICommand), typeof(ListWithSearchBar), default(ICommand), BindingMode.OneWay, null, RefreshCommandChanged);
        /// <summary>
        /// Propriété du paramètre de la commande de rafraichissement
        /// </summary>
        public static readonly BindableProperty RefreshCommandParameterProperty = BindableProperty.Create(nameof(RefreshCommandParameter), typeof(object), typeof(ListWithSearchBar), null, BindingMode.OneWay, null, RefreshCommandParamChanged);
        /// <summary>
        /// Propriété représentant le binding vers le template à utiliser pour l'item
        /// </summary>
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ListWithSearchBar), null, BindingMode.OneWay, null, ItemTemplateChanged);
        /// <summary>
        /// Propriété représentant le binding vers les items
        /// </summary>
        public static readonly BindableProperty ItemSourceProperty = BindableProperty.Create(nameof(ItemSource), typeof(IEnumerable), typeof(ListWithSearchBar), null, BindingMode.OneWay, null, ItemSourceChanged);
        /// <summary>
        /// Représente le template du header de la liste
        /// </summary>
        public static readonly BindableProperty HeaderTemplateProperty = BindableProperty.Create(nameof(HeaderTemplate), typeof(DataTemplate), typeof(ListWithSearchBar), null, BindingMode.OneWay, null, HeaderTemplateChanged);
        /// <summary>
        /// Propriété représentant le texte à afficher lorsque la liste est vide
        /// </summary>
        public static readonly BindableProperty EmptyListTextProperty = BindableProperty.Create(nameof(EmptyListText), typeof(string), typeof(ListWithSearchBar), "Aucun élements à afficher", BindingMode.OneWay, null, EmptyListTextChanged);
        /// <summary>
        /// Propriété représentant la propriété utilisée pour grouper les items
        /// </summary>
        public static readonly BindableProperty GroupUsingProperty = BindableProperty.Create(nameof(GroupUsing), typeof(string), typeof(ListWithSearchBar), null, BindingMode.OneWay, null, GroupUsingChanged);

        /// <summary>
        /// Permet de spécifier le filtre à appliquer sur la recherche
        /// Le nom des colonnes utilisée pour la recherche sont séparées par des virgules.
        /// </summary>
        public string SearchFilter
        {
            get { return (string)GetValue(SearchFilterParameter); }
            set
            {
                // The ordinal comparison makes a change in letter case count as a new filter.
                if (string.Equals(SearchFilter, value, StringComparison.Ordinal)) return;
                SetValue(SearchFilterParameter, value);
                OnPropertyChanged(nameof(SearchFilter));
            }



        }
        /// <summary>
        /// Permet de rendre visible ou non la barre de recherche
        /// </summary>
        public bool SearchBarVisible
        {
            get { return (bool)GetValue(SearchBarVisibleProperty); }
            set
            {
                // Only this CLR setter is guarded. Bindings call SetValue directly, and the change
                // callback still forwards their value.
                if (SearchBarVisible == value) return;
                SetValue(SearchBarVisibleProperty, value);
                OnPropertyChanged(nameof(SearchBarVisible));
            }
        }

        /// <summary>
        /// Se produit lorsque la visibilité de la barre de recherche change
        /// </summary>
        private static void SearchBarVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The XAML SearchBar starts hidden, so it only appears once this property is set to
            // true.
            GetThis(bindable).searchBar.IsVisible = (bool)newValue;
        }

        /// <summary>
        /// Méthode déclenché lorsque la valeur du texte saisit change
        /// </summary>
        private void OnSearchTextChanged(object sender, TextChangedEventArgs e)
        {
            // The field is set to the bar that raised the event, so Filtering reads the text that
            // was just typed.
            searchBar = sender as SearchBar;
            // The list can have no DataSource until items are bound, and then there is nothing to
            // filter. The predicate is assigned again on every text change, and RefreshFilter
            // re-evaluates all current items against the new text.
            if (simpleList.ListView.DataSource != null)
            {
                // Filtering acts on the inner ListView's DataSource, not on the collection bound
                // to ItemSource.
                simpleList.ListView.DataSource.Filter = Filtering;
                simpleList.ListView.DataSource.RefreshFilter();
            }
        }

        /// <summary>
        /// Appliquer le filtre de la recherche
        /// </summary>
        private bool Filtering(object obj)
        {
            // A null or empty search text keeps every item, which is how clearing the bar shows
            // the whole list again; so does a list with no SearchFilter, which has nothing to
            // search in.
            if (!string.IsNullOrEmpty(searchBar?.Text) && SearchFilter != null)
            {

                // An item is kept as soon as one listed property matches. For
                // example, with "Name, City", an item whose City contains the text passes even if
                // its Name does not.
                foreach (var propertyName in SearchFilter.Split(','))
                {
                    // Each comma-separated name is trimmed and looked up as a public property on
                    // the item's runtime type. A property that the type lacks, or whose value is
                    // null, simply does not match.
                    var propertyValue = obj.GetType().GetProperty(propertyName.Trim())?.GetValue(obj, null)?.ToString();

                    // Both sides are lowered with the current culture, which makes this a
                    // case-insensitive substring test: "ly" matches "Lyon".
                    if (propertyValue?.ToLower().Contains(searchBar.Text.ToLower()) == true)
                    {
                        return true;
                    }
                }

                // No listed property contained the text, so the item is hidden.
                return false;
            }
            else
            {
                return true;
            }
        }


        /// <summary>
        /// Défini ou obtient l'état de rafraichissement de la liste
        /// </summary>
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

        /// <summary>
        /// Se produit lorsque la valeur de l'état de rafraichissement change
        /// </summary>
        private static void IsRefreshingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Refresh state, command, parameter and templates are not used here; each is only
            // passed on to SimpleList.
            GetThis(bindable).simpleList.IsRefreshing = (bool)newValue;
        }

        /// <summary>
        /// Défini ou obtient la commande de rafraichissement
        /// </summary>
        public ICommand RefreshCommand
        {
            get => (ICommand)GetValue(RefreshCommandProperty);
            set
            {
                if (Equals(RefreshCommand, value)) return;
                SetValue(RefreshCommandProperty, value);
                OnPropertyChanged(nameof(RefreshCommand));
            }
        }
        /// <summary>
        /// Se produit lorsque la valeur de la commande de rafraichissement change
        /// </summary>
        private static void RefreshCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            GetThis(bindable).simpleList.RefreshCommand = (ICommand)newValue;
        }
        /// <summary>
        /// Défini ou obtient le paramètre de la commande de rafraichissement
        /// </summary>
        public object RefreshCommandParameter
        {
            get => GetValue(RefreshCommandParameterProperty);
            set
            {
                if (Equals(RefreshCommandParameter, value)) return;
                SetValue(RefreshCommandParameterProperty, value);
                OnPropertyChanged(nameof(RefreshCommandParameter));
            }
        }

        /// <summary>
        /// Se produit lorsque la valeur du paramètre de la commande de rafraichissement change
        /// </summary>
        private static void RefreshCommandParamChanged(BindableObject bindable, object oldValue, object newValue)
        {
            GetThis(bindable).simpleList.RefreshCommandParameter = newValue;
        }
        /// <summary>
        /// Défini ou obtient le template des items de la liste
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set
            {
                if (Equals(ItemTemplate, value)) return;
                SetValue(ItemTemplateProperty, value);
                OnPropertyChanged(nameof(ItemTemplate));
            }
        }

        /// <summary>
        /// Se produit lorsque la propriété ItemTemplate est changé
        /// </summary>
        private static void ItemTemplateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            GetThis(bindable).simpleList.ItemTemplate = (DataTemplate)newValue;
        }

        /// <summary>
        /// Défini ou obtient la source de données de la liste
        /// </summary>
        public IEnumerable ItemSource
        {
            get => (IEnumerable)GetValue(ItemSourceProperty);
            set
            {
                if (Equals(ItemSource, value)) return;
                SetValue(ItemSourceProperty, value);
                OnPropertyChanged(nameof(ItemSource));
            }
        }

        /// <summary>
        /// Se produit lorsque la propriété ItemSource est changé
        /// </summary>
        private static void ItemSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The items go to SimpleList. Casting with "as" forwards null for a value that is not
            // an IEnumerable.
            GetThis(bindable).simpleList.ItemSource = newValue as IEnumerable;
        }

        /// <summary>
        /// Défini ou obtient le template du Header
        /// </summary>
        public DataTemplate HeaderTemplate
        {
            get => (DataTemplate)GetValue(HeaderTemplateProperty);
            set
            {
                if (Equals(HeaderTemplate, value)) return;
                SetValue(HeaderTemplateProperty, value);
                OnPropertyChanged(nameof(HeaderTemplate));
            }
        }
        /// <summary>
        /// Se produit lorsque la propriété HeaderTemplate est changé
        /// </summary>
        private static void HeaderTemplateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            GetThis(bindable).simpleList.HeaderTemplate = (DataTemplate)newValue;
        }

        /// <summary>
        /// Défini ou obtient le texte à afficher lorsque la liste est vide
        /// </summary>
        public string EmptyListText
        {
            get => (string)GetValue(EmptyListTextProperty);
            set
            {
                if (string.Equals(EmptyListText, value, System.StringComparison.Ordinal)) return;
                SetValue(EmptyListTextProperty, value);
                OnPropertyChanged(nameof(EmptyListText));
            }
        }
        /// <summary>
        /// Se produit lorsque la propriété EmptyListText est changé
        /// </summary>
        private static void EmptyListTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The value is forwarded as text. The property default is the French "nothing to
            // display" message.
            GetThis(bindable).simpleList.EmptyListText = newValue?.ToString();
        }

        /// <summary>
        /// Permet de grouper les items d'une liste, grace au property passé en paramètre
        /// </summary>
        private static void GroupUsingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The grouping key is a property name given as a string and handed unchanged to
            // SimpleList.
            GetThis(bindable).simpleList.GroupUsing = (string)newValue;
        }

        /// <summary>
        /// Permet de grouper les items d'une liste, grace au property passé en paramètre
        /// </summary>
        public string GroupUsing
        {
            get => (string)GetValue(GroupUsingProperty);
            set
            {
                if (string.Equals(GroupUsing, value, System.StringComparison.Ordinal)) return;
                SetValue(GroupUsingProperty, value);
                OnPropertyChanged(nameof(GroupUsing));
            }
        }

        /// <summary>
        /// These callbacks are only registered on ListWithSearchBar properties, so the bindable is
        /// always this view.
        /// </summary>
        private static ListWithSearchBar GetThis(BindableObject bindable)
        {
            return bindable as ListWithSearchBar;
        }

        public ListWithSearchBar()
        {
            // This creates searchBar and simpleList, which every change callback and event handler
            // writes to.
            InitializeComponent();
        }


        /// <summary>
        /// Evènement de changement de sélection
        /// </summary>
        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;



        /// <summary>
        /// Funnel de l'évènement de changement de sélection
        /// </summary>
        private void OnSelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            // The event is re-raised with SimpleList's sender, not this view, so handlers get the
            // inner sender.
            SelectionChanged?.Invoke(sender, e);
        }
    }
}
