/*
 * Resolves a requested class type through Xamarin.Forms DependencyService, always asking for the
 * shared global instance rather than a new one per call.
 */
using WelveRex.Mobile.Fensatro.Interfaces;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.Services
{
    internal class DependencyWrapper : IDependencyServiceWrapper
    {
        public T Get<T>() where T : class
        {
            return DependencyService.Get<T>(DependencyFetchTarget.GlobalInstance);
        }
    }
}
