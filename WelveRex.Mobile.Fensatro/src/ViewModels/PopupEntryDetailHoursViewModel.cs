/*
 * Lets a popup edit the day and night hours of one IWebJour. Edits are written straight to that
 * object. Each value is kept within 0 to 24, and their sum is kept at most 24 by trimming the
 * other value.
 */
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Models;
using Xamarin.Forms.Internals;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    public class PopupEntryDetailHoursViewModel : BaseViewModel
    {
        /// <summary>
        /// Edits go into this same instance, so whoever passed it in sees the new hours without
        /// copying anything back.
        /// </summary>
        public readonly IWebJour TargetDay;

        public double HourDay
        {
            get => TargetDay.HeuresJour;
            set
            {
                if (HourDay == value) return;

                // The equality check above uses the raw value, but the stored value is clamped, so
                // an input of 30 is stored as 24.
                TargetDay.HeuresJour = value.Clamp(0, 24);
                if (HourDay + HourNight > 24)
                {
                    // The excess is removed through the other property's setter: with night at 10,
                    // setting day to 20 gives an excess of 6, so night becomes 4. That setter then
                    // sees a sum of 24 and makes no further change.
                    HourNight -= HourDay + HourNight - 24;
                }
                // Both values are announced, since either one may have changed.
                OnPropertyChanged(nameof(HourNight));
                OnPropertyChanged(nameof(HourDay));

            }
        }
        public double HourNight
        {
            get => TargetDay.HeuresNuit;
            set
            {
                if (HourNight == value) return;
                TargetDay.HeuresNuit = value.Clamp(0, 24);
                if (HourDay + HourNight > 24)
                {
                    HourDay -= HourDay + HourNight - 24;
                }
                OnPropertyChanged(nameof(HourDay));
                OnPropertyChanged(nameof(HourNight));
            }
        }
        public PopupEntryDetailHoursViewModel() : this(new WebJour())
        {

        }
        public PopupEntryDetailHoursViewModel(IWebJour TargetDay)
        {
            this.TargetDay = TargetDay;
        }
    }
}
