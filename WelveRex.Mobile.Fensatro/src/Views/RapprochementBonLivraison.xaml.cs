/*
 * Binds the view to a RapprochementViewModel taken from the service provider, sets the tree view's
 * height from the screen size, sizes non-root tree nodes to their content, and passes node-check
 * and source-type changes on to the view model.
 */
using System;
using WelveRex.Mobile.Fensatro.ViewModels;
using WelveRex.Mobile.Fensatro.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.TreeView;
using Xamarin.Essentials;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class RapprochementBonLivraison : ContentView
    {
        private readonly RapprochementViewModel viewModel;
        public RapprochementBonLivraison()
        {
            InitializeComponent();
            // The field and the BindingContext hold the same instance, and it must be set before
            // SetTreeViewSize reads it.
            BindingContext = viewModel = Dependencies.ServiceProvider.GetService<RapprochementViewModel>();
            sfTreeViewLigne.QueryNodeSize += OnQueryNodeSize;
            SetTreeViewSize();
        }

        private void SetTreeViewSize()
        {
            Device.BeginInvokeOnMainThread( async () => {
                // Converts pixels to device-independent units, then subtracts 370; for example,
                // 2400 px at density 3 gives 800 − 370 = 430.
                viewModel.TreeViewHeight = (int)(Math.Round(DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density, 0) - 370);
            });
        }

        void OnQueryNodeSize(object sender, QueryNodeSizeEventArgs e)
        {
            // Level-0 nodes keep their default height; setting Handled makes the tree use the
            // measured height.
            if (e.Node.Level != 0)
            {
                e.Height = e.GetActualNodeHeight();
                e.Handled = true;
            }
        }
        private void OnNodeChecked(object sender, NodeCheckedEventArgs e)
        {
            viewModel.UpdatePropertyBonCanBeCreated();
        }

        private void TypeBonSourceChanged(object sender, EventArgs e)
        {
            viewModel.GetListTypeBonTarget();
            viewModel.ResetSelectedFournisseur();
        }
    }
}
