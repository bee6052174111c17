// Stand-in for Syncfusion's SfPullToRefresh (Syncfusion.SfPullToRefresh.XForms), written from the app's callers.
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.SfPullToRefresh.XForms
{
    /// <summary>
    /// Shows PullableContent. Pull() is what a finger pulling the content down does: IsRefreshing
    /// becomes true, Refreshing is raised and RefreshCommand runs with RefreshCommandParameter; the
    /// caller sets IsRefreshing back to false when done (it is TwoWay by default).
    /// </summary>
    public class SfPullToRefresh : ContentView
    {
        public static readonly BindableProperty PullableContentProperty = BindableProperty.Create(nameof(PullableContent), typeof(View), typeof(SfPullToRefresh), null, propertyChanged: (b, o, n) => ((SfPullToRefresh)b).Content = (View)n);
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(SfPullToRefresh), false, BindingMode.TwoWay);
        public static readonly BindableProperty RefreshCommandProperty = BindableProperty.Create(nameof(RefreshCommand), typeof(ICommand), typeof(SfPullToRefresh), null);
        public static readonly BindableProperty RefreshCommandParameterProperty = BindableProperty.Create(nameof(RefreshCommandParameter), typeof(object), typeof(SfPullToRefresh), null);
        public static readonly BindableProperty ProgressStrokeColorProperty = BindableProperty.Create(nameof(ProgressStrokeColor), typeof(Color), typeof(SfPullToRefresh), Color.Default);

        public View PullableContent { get => (View)GetValue(PullableContentProperty); set => SetValue(PullableContentProperty, value); }
        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public ICommand RefreshCommand { get => (ICommand)GetValue(RefreshCommandProperty); set => SetValue(RefreshCommandProperty, value); }
        public object RefreshCommandParameter { get => GetValue(RefreshCommandParameterProperty); set => SetValue(RefreshCommandParameterProperty, value); }
        public Color ProgressStrokeColor { get => (Color)GetValue(ProgressStrokeColorProperty); set => SetValue(ProgressStrokeColorProperty, value); }

        public event EventHandler Refreshing;

        /// <summary>Gesture: a finger pulls the content down and lets go. Does nothing while refreshing.</summary>
        public void Pull()
        {
            if (IsRefreshing || !IsEnabled) return;
            IsRefreshing = true;
            Refreshing?.Invoke(this, EventArgs.Empty);
            var command = RefreshCommand;
            var parameter = RefreshCommandParameter;
            if (command != null && command.CanExecute(parameter)) command.Execute(parameter);
        }
    }
}
