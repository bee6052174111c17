// Stand-in for Syncfusion's SfDatePicker (Syncfusion.SfPicker.XForms), written from the app's callers.
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.XForms.Pickers
{
    public class DateChangedEventArgs : EventArgs
    {
        public object OldValue { get; internal set; }
        public object NewValue { get; internal set; }
    }

    /// <summary>
    /// A date dialog shown while IsOpen. The finger's part: PickDate(d) turns the wheels to d (kept
    /// within MinimumDate..MaximumDate), then Ok() writes it to Date (TwoWay), raises OkButtonClicked,
    /// runs OkCommand and closes; Close() (cancel or a tap outside) closes without changing Date.
    /// Closing sets IsOpen back to false (TwoWay) and raises Closed.
    /// </summary>
    public class SfDatePicker : ContentView
    {
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfDatePicker), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfDatePicker)b).OnIsOpenChanged((bool)n));
        public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(SfDatePicker), DateTime.Today, BindingMode.TwoWay);
        public static readonly BindableProperty MinimumDateProperty = BindableProperty.Create(nameof(MinimumDate), typeof(DateTime), typeof(SfDatePicker), DateTime.MinValue);
        public static readonly BindableProperty MaximumDateProperty = BindableProperty.Create(nameof(MaximumDate), typeof(DateTime), typeof(SfDatePicker), DateTime.MaxValue);
        public static readonly BindableProperty ShowHeaderProperty = BindableProperty.Create(nameof(ShowHeader), typeof(bool), typeof(SfDatePicker), true);
        public static readonly BindableProperty OkCommandProperty = BindableProperty.Create(nameof(OkCommand), typeof(ICommand), typeof(SfDatePicker), null);

        private DateTime pickedDate;

        public SfDatePicker()
        {
            IsVisible = false;
        }

        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
        public DateTime Date { get => (DateTime)GetValue(DateProperty); set => SetValue(DateProperty, value); }
        public DateTime MinimumDate { get => (DateTime)GetValue(MinimumDateProperty); set => SetValue(MinimumDateProperty, value); }
        public DateTime MaximumDate { get => (DateTime)GetValue(MaximumDateProperty); set => SetValue(MaximumDateProperty, value); }
        public bool ShowHeader { get => (bool)GetValue(ShowHeaderProperty); set => SetValue(ShowHeaderProperty, value); }
        public ICommand OkCommand { get => (ICommand)GetValue(OkCommandProperty); set => SetValue(OkCommandProperty, value); }

        public event EventHandler<DateChangedEventArgs> OkButtonClicked;
        public event EventHandler<DateChangedEventArgs> Closed;

        /// <summary>The date the wheels show while open.</summary>
        public DateTime PickedDate => pickedDate;

        /// <summary>Gesture: turn the wheels to date (the dialog must be open).</summary>
        public void PickDate(DateTime date)
        {
            EnsureOpen();
            pickedDate = date < MinimumDate ? MinimumDate : date > MaximumDate ? MaximumDate : date;
        }

        /// <summary>Gesture: tap OK.</summary>
        public void Ok()
        {
            EnsureOpen();
            var args = new DateChangedEventArgs { OldValue = Date, NewValue = pickedDate };
            Date = pickedDate;
            OkButtonClicked?.Invoke(this, args);
            var command = OkCommand;
            if (command != null && command.CanExecute(args)) command.Execute(args);
            IsOpen = false;
        }

        /// <summary>Gesture: cancel, or tap outside the dialog.</summary>
        public void Close()
        {
            EnsureOpen();
            IsOpen = false;
        }

        private void OnIsOpenChanged(bool open)
        {
            IsVisible = open;
            if (open)
            {
                pickedDate = Date;
            }
            else
            {
                Closed?.Invoke(this, new DateChangedEventArgs { OldValue = Date, NewValue = Date });
            }
        }

        private void EnsureOpen()
        {
            if (!IsOpen) throw new InvalidOperationException("The date picker is not open.");
        }
    }
}
