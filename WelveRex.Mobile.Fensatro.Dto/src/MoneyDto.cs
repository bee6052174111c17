/*
 * Pairs a double Value with a short Devise on NotifyObject rather than ObjectDto. Each setter
 * returns early on an equal value and otherwise stores it and calls RaisePropertyChanged with the
 * property's name.
 */
using WelveRex.Mobile.Fensatro.Dto.Interfaces;

namespace WelveRex.Mobile.Fensatro.Dto
{
    public class MoneyDto : NotifyObject, IMoneyDto
    {
        private double _value;

        public double Value
        {
            get => _value;
            set
            {
                if (_value == value)
                    return;

                _value = value;
                RaisePropertyChanged("Value");
            }
        }

        /// <summary>
        /// Starts at 978 rather than 0, so a new MoneyDto carries that Devise until another is
        /// assigned; assigning 978 first raises nothing.
        /// </summary>
        private short _devise = 978;

        public short Devise
        {
            get => _devise;
            set
            {
                if (_devise == value)
                    return;

                _devise = value;
                RaisePropertyChanged("Devise");
            }
        }

    }
}
