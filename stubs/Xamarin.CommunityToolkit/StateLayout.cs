// Stands in for the toolkit's StateLayout, StateView and LayoutState: a layout shows the StateView whose key matches its current state.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public enum LayoutState
    {
        None,
        Loading,
        Success,
        Error
    }

    /// <summary>The view a StateLayout shows while its current state equals StateKey.</summary>
    public class StateView : ContentView
    {
        public static readonly BindableProperty StateKeyProperty =
            BindableProperty.Create(nameof(StateKey), typeof(LayoutState), typeof(StateView), LayoutState.None);

        public LayoutState StateKey
        {
            get => (LayoutState)GetValue(StateKeyProperty);
            set => SetValue(StateKeyProperty, value);
        }
    }

    /// <summary>
    /// Attached to a layout: while CurrentState is None, or no StateView has its key, the layout
    /// shows its own children; otherwise it shows only the matching StateView.
    /// </summary>
    public static class StateLayout
    {
        public static readonly BindableProperty CurrentStateProperty =
            BindableProperty.CreateAttached("CurrentState", typeof(LayoutState), typeof(StateLayout), LayoutState.None,
                propertyChanged: (b, o, n) => Update(b));

        public static readonly BindableProperty StateViewsProperty =
            BindableProperty.CreateAttached("StateViews", typeof(IList<StateView>), typeof(StateLayout), null,
                defaultValueCreator: b =>
                {
                    var views = new ObservableCollection<StateView>();
                    views.CollectionChanged += (s, e) => Update(b);
                    return views;
                });

        // The layout's own children, kept aside while a StateView is shown.
        static readonly BindableProperty OwnChildrenProperty =
            BindableProperty.CreateAttached("OwnChildren", typeof(List<View>), typeof(StateLayout), null);

        public static LayoutState GetCurrentState(BindableObject b) => (LayoutState)b.GetValue(CurrentStateProperty);

        public static void SetCurrentState(BindableObject b, LayoutState value) => b.SetValue(CurrentStateProperty, value);

        public static IList<StateView> GetStateViews(BindableObject b) => (IList<StateView>)b.GetValue(StateViewsProperty);

        public static void SetStateViews(BindableObject b, IList<StateView> value) => b.SetValue(StateViewsProperty, value);

        static void Update(BindableObject b)
        {
            if (!(b is Layout<View> layout))
                return;

            LayoutState state = GetCurrentState(layout);
            StateView shown = state == LayoutState.None
                ? null
                : GetStateViews(layout).FirstOrDefault(v => v.StateKey == state);

            var own = (List<View>)layout.GetValue(OwnChildrenProperty);
            if (own == null)
            {
                if (shown == null)
                    return;
                own = layout.Children.ToList();
                layout.SetValue(OwnChildrenProperty, own);
            }

            layout.Children.Clear();
            if (shown != null)
            {
                layout.Children.Add(shown);
            }
            else
            {
                foreach (View child in own)
                    layout.Children.Add(child);
                layout.ClearValue(OwnChildrenProperty);
            }
        }
    }
}
