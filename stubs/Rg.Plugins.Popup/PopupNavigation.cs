// Stands in for Rg.Plugins.Popup.Services.PopupNavigation: one stack of popups shown over the app.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupStackNavigation();
    }

    internal sealed class PopupStackNavigation : IPopupNavigation
    {
        readonly object _gate = new object();
        readonly List<PopupPage> _stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get { lock (_gate) return _stack.ToArray(); }
        }

        // Pushing shows the popup over whatever is shown (the page or popups beneath get no
        // Disappearing) and sends it Appearing.
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));

            return OnUiThread(() =>
            {
                lock (_gate)
                {
                    if (_stack.Contains(page))
                        throw new InvalidOperationException("This popup is already on the stack.");
                    _stack.Add(page);
                }

                // What the renderer does on a phone: the popup joins the app (so that app-level
                // resources reach it) and is live on the platform (so that its alerts are shown).
                if (page.Parent == null && Application.Current != null)
                    page.Parent = Application.Current;
                page.IsPlatformEnabled = true;
                page.SendAppearing();
            });
        }

        // Popping removes only the popup on top and sends it Disappearing.
        public Task PopAsync(bool animate = true)
        {
            return OnUiThread(() =>
            {
                PopupPage page;
                lock (_gate)
                {
                    if (_stack.Count == 0)
                        throw new InvalidOperationException("There is no popup to pop.");
                    page = _stack[_stack.Count - 1];
                    _stack.RemoveAt(_stack.Count - 1);
                }
                Close(page);
            });
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));

            return OnUiThread(() =>
            {
                lock (_gate)
                {
                    if (!_stack.Remove(page))
                        throw new InvalidOperationException("This popup is not on the stack.");
                }
                Close(page);
            });
        }

        static void Close(PopupPage page)
        {
            page.SendDisappearing();
            if (page.Parent is Application)
                page.Parent = null;
        }

        // Appearing and Disappearing run on the UI thread when the host has one.
        static Task OnUiThread(Action action)
        {
            bool hasUiThread;
            try
            {
                hasUiThread = Device.PlatformServices != null;
            }
            catch (InvalidOperationException)
            {
                hasUiThread = false;
            }

            if (!hasUiThread || !Device.IsInvokeRequired)
            {
                try
                {
                    action();
                    return Task.CompletedTask;
                }
                catch (Exception e)
                {
                    return Task.FromException(e);
                }
            }
            return Device.InvokeOnMainThreadAsync(action);
        }
    }
}
