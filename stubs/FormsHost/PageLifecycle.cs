// Stands in for the renderer's page lifecycle: Appearing and Disappearing when the main page changes, a NavigationPage pushes or pops, or a modal page is pushed or popped.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace FormsHost
{
    internal static class PageLifecycle
    {
        static readonly ConditionalWeakTable<Page, object> hooked = new ConditionalWeakTable<Page, object>();
        static Application app;
        static Page shownRoot;
        static Page shownLeaf;
        static bool refreshing;
        static bool again;

        /// <summary>The page the user sees under any popups (the innermost current page).</summary>
        public static Page ShownPage => shownLeaf;

        public static void Attach(Application application)
        {
            Detach();
            app = application;
            app.PropertyChanged += OnAppPropertyChanged;
            app.ModalPushed += OnModal;
            app.ModalPopped += OnModal;
            app.PageAppearing += OnPageAppearing;
        }

        public static void Detach()
        {
            if (app == null)
                return;
            app.PropertyChanged -= OnAppPropertyChanged;
            app.ModalPushed -= OnModal;
            app.ModalPopped -= OnModal;
            app.PageAppearing -= OnPageAppearing;
            shownRoot?.SendDisappearing();
            app = null;
            shownRoot = null;
            shownLeaf = null;
        }

        static void OnAppPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
                Refresh();
        }

        static void OnModal(object sender, System.EventArgs e) => Refresh();

        // Any page that appears is live on the platform, so its dialogs are shown (popups too).
        static void OnPageAppearing(object sender, Page page) => page.IsPlatformEnabled = true;

        static void OnContainerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentPage")
                Refresh();
        }

        /// <summary>
        /// Finds the page shown (top modal page, else the main page, then down the current pages)
        /// and, when it changed, sends Disappearing to the old one and Appearing to the new one.
        /// </summary>
        public static void Refresh()
        {
            if (refreshing)
            {
                again = true;
                return;
            }
            refreshing = true;
            try
            {
                do
                {
                    again = false;
                    RefreshOnce();
                }
                while (again);
            }
            finally
            {
                refreshing = false;
            }
        }

        static void RefreshOnce()
        {
            if (app == null)
                return;
            Page root = app.NavigationProxy.ModalStack.LastOrDefault() ?? app.MainPage;
            Page leaf = root;
            var chain = new List<Page>();
            while (leaf != null)
            {
                chain.Add(leaf);
                Hook(leaf);
                Page next = (leaf as IPageContainer<Page>)?.CurrentPage;
                if (next == null || next == leaf)
                    break;
                leaf = next;
            }
            foreach (Page page in chain)
                page.IsPlatformEnabled = true;

            if (root != shownRoot)
            {
                Page oldRoot = shownRoot;
                shownRoot = root;
                shownLeaf = leaf;
                oldRoot?.SendDisappearing();
                root?.SendAppearing();
                Host.Trace?.Invoke($"[page] {Describe(leaf)}");
            }
            else if (leaf != shownLeaf)
            {
                Page oldLeaf = shownLeaf;
                shownLeaf = leaf;
                oldLeaf?.SendDisappearing();
                leaf?.SendAppearing();
                Host.Trace?.Invoke($"[page] {Describe(leaf)}");
            }
        }

        static void Hook(Page page)
        {
            if (!(page is IPageContainer<Page>) || hooked.TryGetValue(page, out _))
                return;
            hooked.Add(page, null);
            page.PropertyChanged += OnContainerPropertyChanged;
        }

        static string Describe(Page page) => page == null ? "(none)" : $"{page.GetType().FullName} \"{page.Title}\"";
    }
}
