/*
 * Picks a tree-view row template by node depth: root nodes at Level 0 get the delivery-order
 * template, and every deeper node gets the order-line template.
 */
using Syncfusion.TreeView.Engine;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.Views.Template.RapprochementBonLivraison
{
    public class TemplateClearingInputSelector : DataTemplateSelector
    {
        private readonly DataTemplate _treeViewTemplateOrder;
        private readonly DataTemplate _treeViewTemplateLine;

        /// <summary>
        /// Both templates are built once and reused, so every selection returns a shared instance.
        /// </summary>
        public TemplateClearingInputSelector()
        {
            _treeViewTemplateOrder = new DataTemplate(typeof(TreeViewTemplateDeliveryOrder));
            _treeViewTemplateLine = new DataTemplate(typeof(TreeViewTemplateLineOrder));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Items that are not tree nodes get null.
            if (!(item is TreeViewNode node))
                return null;
            if (node.Level == 0)
                return _treeViewTemplateOrder;

            return _treeViewTemplateLine;
        }
    }
}
