/*
 * A Xamarin.Forms view that shows two labels, each mirroring a bindable string property. When
 * either property's stored value changes, its callback copies the new value into the matching
 * label. This happens whether the value arrives by binding or through the property setter, which
 * first skips values equal under an ordinal comparison.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views.Components
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ElementListGed : ContentView
  {
    /// <summary>
    /// Both properties default to null and bind two-way unless a binding states otherwise.
    /// </summary>
    public static readonly BindableProperty PrimaryTextProperty = BindableProperty.Create(nameof(PrimaryText), typeof(string), typeof(ElementListGed), null, BindingMode.TwoWay, null, PrimaryTextChanged);
    public static readonly BindableProperty SecondaryTextProperty = BindableProperty.Create(nameof(SecondaryText), typeof(string), typeof(ElementListGed), null, BindingMode.TwoWay, null, SecondaryTextChanged);

    /// <summary>
    /// Writes straight into the label defined in XAML, and a null value leaves the label text null.
    /// </summary>
    private static void PrimaryTextChanged(BindableObject bindable, object? oldValue, object? newValue) => (bindable as ElementListGed)!.PrimaryTextLabel.Text = newValue?.ToString();
    public string? PrimaryText
    {
      get => GetValue(PrimaryTextProperty)?.ToString();
      set
      {
        // The ordinal comparison is case-sensitive, so "a" replacing "A" is stored and shown.
        if (string.Equals(PrimaryText, value, StringComparison.Ordinal))
          return;

        SetValue(PrimaryTextProperty, value);
        // With no argument, the notification carries the caller's name, here PrimaryText.
        OnPropertyChanged();
      }
    }

    private static void SecondaryTextChanged(BindableObject bindable, object? oldValue, object? newValue) => (bindable as ElementListGed)!.SecondaryTextLabel.Text = newValue?.ToString();
    public string? SecondaryText
    {
      get => GetValue(SecondaryTextProperty)?.ToString();
      set
      {
        if (string.Equals(SecondaryText, value, StringComparison.Ordinal))
          return;

        SetValue(SecondaryTextProperty, value);
        OnPropertyChanged();
      }
    }


    /// <summary>
    /// InitializeComponent creates the labels that both change callbacks write to.
    /// </summary>
    public ElementListGed() => InitializeComponent();
  }
}
