using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.XForms.Border;
using Syncfusion.XForms.Buttons;
using WelveRex.Mobile.Fensatro.Converters;
using WelveRex.Mobile.Fensatro.Converters.Fensatro;
using WelveRex.Mobile.Fensatro.Views.Components;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace WelveRex.Mobile.Fensatro.Views
{
	public partial class SaisieDepense : FensatroContentView
	{
		/// <summary>
		/// Children are added to rootLayout in draw order, so the loading overlay goes last to
		/// cover the list and the create button.
		/// </summary>
		private void InitializeComponent()
		{
			InverseBoolConverter inverseBoolConverter = new InverseBoolConverter();
			CodeToSanitizedCodeConverter codeToSanitizedCodeConverter = new CodeToSanitizedCodeConverter();
			Resources = new ResourceDictionary();
			Resources.Add("InverseBoolConverter", inverseBoolConverter);
			Resources.Add("CodeToSanitizedCodeConverter", codeToSanitizedCodeConverter);
			this.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray-200");

			AbsoluteLayout rootLayout = new AbsoluteLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			StackLayout mainLayout = new StackLayout();
			AbsoluteLayout.SetLayoutBounds(mainLayout, new Rectangle(0d, 0d, 1d, 1d));
			AbsoluteLayout.SetLayoutFlags(mainLayout, AbsoluteLayoutFlags.All);
			mainLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusyIndicatorVisible", converter: inverseBoolConverter));

			FlexLayout typeFilters = new FlexLayout
			{
				JustifyContent = FlexJustify.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			BC = CreateTypeFilterButton("BC", "CanFilterBC");
			BL = CreateTypeFilterButton("BL", "CanFilterBL");
			FA = CreateTypeFilterButton("FA", "CanFilterFA");
			SS = CreateTypeFilterButton("SS", "CanFilterSS");
			RS = CreateTypeFilterButton("RS", "CanFilterRS");
			DA = CreateTypeFilterButton("DA", "CanFilterDA");
			DP = CreateTypeFilterButton("DP", "CanFilterDP");
			typeFilters.Children.Add(BC);
			typeFilters.Children.Add(BL);
			typeFilters.Children.Add(FA);
			typeFilters.Children.Add(SS);
			typeFilters.Children.Add(RS);
			typeFilters.Children.Add(DA);
			typeFilters.Children.Add(DP);
			mainLayout.Children.Add(typeFilters);

			FlexLayout advancedFilters = new FlexLayout
			{
				JustifyContent = FlexJustify.SpaceAround,
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			advancedFilters.SetBinding(VisualElement.IsVisibleProperty, "IsAdvancedFiltersVisible");
			FiltreIsTotalementRapproche = CreateAdvancedFilterButton("En attente de réception", "CanFilterIsTotalementRapproche");
			FiltreDateLivraison = CreateAdvancedFilterButton("En attente de réception", "CanFilterDateLivraison");
			advancedFilters.Children.Add(FiltreIsTotalementRapproche);
			advancedFilters.Children.Add(FiltreDateLivraison);
			mainLayout.Children.Add(advancedFilters);

			deliveryOrderList = new SimpleList();
			deliveryOrderList.SetValue(SimpleList.ItemSizeProperty, 0);
			deliveryOrderList.SetBinding(SimpleList.ItemSourceProperty, "ListeDeliveryOrder");
			deliveryOrderList.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray-200");
			deliveryOrderList.SetBinding(SfPullToRefresh.IsRefreshingProperty, "IsBusy");
			deliveryOrderList.SetBinding(SfPullToRefresh.RefreshCommandProperty, "RefreshListCommand");
			deliveryOrderList.SetValue(SimpleList.EmptyListTextProperty, "Aucun bon à afficher");

			fc headerTemplateLoader = new fc();
			DataTemplate headerTemplate = new DataTemplate(headerTemplateLoader.LoadDataTemplate);
			headerTemplateLoader.parentValues = new object[] { headerTemplate, deliveryOrderList, mainLayout, rootLayout, this };
			headerTemplateLoader.root = this;
			deliveryOrderList.SetValue(SimpleList.HeaderTemplateProperty, headerTemplate);

			fd itemTemplateLoader = new fd();
			DataTemplate itemTemplate = new DataTemplate(itemTemplateLoader.LoadDataTemplate);
			itemTemplateLoader.parentValues = new object[] { itemTemplate, deliveryOrderList, mainLayout, rootLayout, this };
			itemTemplateLoader.root = this;
			deliveryOrderList.SetValue(SimpleList.ItemTemplateProperty, itemTemplate);

			mainLayout.Children.Add(deliveryOrderList);
			rootLayout.Children.Add(mainLayout);

			ImageButton createButton = new ImageButton
			{
				BackgroundColor = GetApplicationResource<Color>("Secondary"),
				IsOpaque = false,
				Padding = new Thickness(15d),
				CornerRadius = 35,
				Source = new FontImageSource
				{
					Glyph = GetApplicationResource<string>("PenIcon"),
					Size = 20d,
					Color = GetApplicationResource<Color>("Gray-White"),
					FontFamily = GetApplicationResource<string>("FontIcons")
				}
			};
			createButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.CanCreate", source: deliveryOrderList));
			AbsoluteLayout.SetLayoutFlags(createButton, AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds(createButton, new Rectangle(0.95d, 0.95d, 70d, 70d));
			createButton.SetBinding(ImageButton.CommandProperty, "CreateCommand");
			rootLayout.Children.Add(createButton);

			LoadingActivity loadingActivity = new LoadingActivity();
			loadingActivity.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
			loadingActivity.SetBinding(LoadingActivity.MessageProperty, "MessageBusy");
			AbsoluteLayout.SetLayoutBounds(loadingActivity, new Rectangle(0d, 0d, 1d, 1d));
			AbsoluteLayout.SetLayoutFlags(loadingActivity, AbsoluteLayoutFlags.All);
			rootLayout.Children.Add(loadingActivity);

			InputDeliveryOrder = this;
			INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
			NameScope.SetNameScope(this, nameScope);
			RegisterElementName(nameScope, "InputDeliveryOrder", this);
			RegisterElementName(nameScope, "BC", BC);
			RegisterElementName(nameScope, "BL", BL);
			RegisterElementName(nameScope, "FA", FA);
			RegisterElementName(nameScope, "SS", SS);
			RegisterElementName(nameScope, "RS", RS);
			RegisterElementName(nameScope, "DA", DA);
			RegisterElementName(nameScope, "DP", DP);
			RegisterElementName(nameScope, "FiltreIsTotalementRapproche", FiltreIsTotalementRapproche);
			RegisterElementName(nameScope, "FiltreDateLivraison", FiltreDateLivraison);
			RegisterElementName(nameScope, "deliveryOrderList", deliveryOrderList);

			Content = rootLayout;
		}

		private SfButton CreateTypeFilterButton(string text, string visibilityPath)
		{
			SfButton button = new SfButton
			{
				TextColor = GetApplicationResource<Color>("Primary"),
				BackgroundColor = Color.Transparent,
				Text = text
			};
			button.Clicked += OnFilterButtonClicked;
			button.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
			return button;
		}

		private SfButton CreateAdvancedFilterButton(string text, string visibilityPath)
		{
			SfButton button = new SfButton
			{
				FontSize = 10d,
				TextColor = GetApplicationResource<Color>("Primary"),
				BackgroundColor = GetApplicationResource<Color>("Gray-300"),
				Text = text
			};
			// Type and advanced filter buttons share one handler, so the handler has to tell
			// buttons apart by sender.
			button.Clicked += OnFilterButtonClicked;
			button.SetValue(SfBorder.CornerRadiusProperty, new Thickness(20d));
			button.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
			return button;
		}

		private static T GetApplicationResource<T>(string key)
		{
			// Throws if Application.Current is unset, the key is missing, or the stored value is
			// not a T.
			return (T)Application.Current.Resources[key];
		}

		private static void RegisterElementName(INameScope nameScope, string name, Element element)
		{
			nameScope.RegisterName(name, element);
			// A StyleId that is already set is kept; the registered name only fills an empty one.
			if (element.StyleId == null)
			{
				element.StyleId = name;
			}
		}
	}
}
