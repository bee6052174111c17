/*
 * Part of the equipment-line search behaviour: on attach it takes the view model from the parent
 * view's binding context, then listens for binding-context changes.
 */
using WelveRex.Mobile.Fensatro.ViewModels;
using WelveRex.Mobile.Fensatro.ViewModels.Components;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.Behavior
{
    public partial class InputEquipmentLineSearchBehavior : Xamarin.Forms.Behavior<ContentView>
    {
        private Label nameLabel;
        private InputEquipmentViewModel viewModel;

        protected override void OnAttachedTo(ContentView bindable)
        {
            // Null when the view has no parent yet or its context is another type, because the as
            // cast does not throw.
            viewModel = bindable.Parent?.BindingContext as InputEquipmentViewModel;

            // The handler is subscribed here and never removed.
            bindable.BindingContextChanged += OnBindingContextChanged;
            base.OnAttachedTo(bindable);
        }

    }

}
