using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace WelveRex.Mobile.Fensatro.Dto
{
    /// <summary>
    /// Base of the objects that notify bindings when a property changes.
    /// </summary>
    public abstract class NotifyObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stores the value and notifies under the caller's name, only when it really changes.
        /// </summary>
        protected bool SetProperty<T>(ref T store, T value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(store, value))
                return false;

            store = value;
            RaisePropertyChanged(propertyName);
            return true;
        }
    }
}
