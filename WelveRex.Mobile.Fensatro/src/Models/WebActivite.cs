/*
 * Adds a usage count to WebObject that raises a change notification only when a different value is
 * assigned.
 */
namespace WelveRex.Mobile.Fensatro.Models
{
    public class WebActivite : WebObject
    {
        private int _utilisation;
        public int Utilisation
        {

            get => _utilisation;
            set
            {
                if (_utilisation == value) return;
                _utilisation = value;
                RaisePropertyChanged(nameof(Utilisation));
            }
        }
    }
}
