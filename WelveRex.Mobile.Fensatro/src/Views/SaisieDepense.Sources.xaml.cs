/*
 * Adds two public settable properties to the partial view class, each holding an empty instance
 * from construction until a caller replaces it.
 */
using WelveRex.Mobile.Fensatro.Exceptions;
using WelveRex.Mobile.Fensatro.Dto;
using System.Collections.Generic;
using WelveRex.Mobile.Fensatro.Views.Components.UserControl;
using Xamarin.Essentials;
using WelveRex.Mobile.Fensatro.Tools;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaisieDepense
    {
        /// <summary>
        /// Starting as an empty list means callers can enumerate or add before anything is
        /// assigned.
        /// </summary>
        public List<BaseDto> DepensesSource { get; set; } = new List<BaseDto>();
        public DeliveryOrderDto Vouchers { get; set; } = new DeliveryOrderDto();
    }
}
