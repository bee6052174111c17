/*
 * Holds the per-row display state that ties a TreeViewNode to its RecyclerView view holder, its
 * node view and its item element. Setting the selection flag writes it through to the node and
 * recolors the row background layers. Setting the index refreshes the expander's accessibility
 * description. Height measurement wraps the content to the width left after indentation and the
 * expander. Dispose releases the holder, node view and element and drops the node and tree view
 * references.
 */
using AndroidX.RecyclerView.Widget;
using System;
using System.Diagnostics.CodeAnalysis;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Util;
using Android.Graphics.Drawables;
using Java.Interop;
using Syncfusion.TreeView.Engine;
using Android.Graphics;

namespace Syncfusion.Android.TreeView
{
    [global::Android.Runtime.Preserve(AllMembers = true)]
    public class TreeViewItemInfoBase : IDisposable
    {
        private bool isSelectedItem;

        /// <summary>
        /// -1 marks that no index has been assigned yet, so setting any other value runs
        /// UpdateAutomation.
        /// </summary>
        private int itemIndex = -1;

        /// <summary>
        /// Gets or sets the boolean value which identify the node was selected or not.
        /// </summary>
        public bool IsSelectedItem
        {
            get { return isSelectedItem; }
            internal set
            {
                // Returning early on an unchanged value skips both the write to the node and the
                // background repaint.
                if (value == this.isSelectedItem)
                    return;
                // The chained assignment keeps the field and Node.IsSelected equal, so Node must
                // already be set before selection changes.
                this.Node.IsSelected = this.isSelectedItem = value;

                this.InvalidateSelectedItemView();
            }
        }

        /// <summary>
        /// Get the instance of <see cref="TreeViewNode"/>
        /// </summary>
        public TreeViewNode Node { get; internal set; }

        /// <summary>
        /// Get the instance of <see cref="SfTreeView"/>
        /// </summary>
        public SfTreeView TreeView { get; internal set; }

        /// <summary>
        /// Returns the <see cref="TreeViewItem"></see>
        /// </summary>
        public TreeViewItem Element { get; internal set; }

        internal bool NeedToReloadNodeView { get; set; }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Verified. Suppression is  OK here.")]
        internal bool NeedToReloadExpanderView { get; set; }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Verified. Suppression is  OK here.")]
        internal bool NeedToReloadContentView { get; set; }

        internal RecyclerView.ViewHolder ViewHolder { get; set; }

        internal int ViewType { get; set; }

        internal bool IsDirty { get; set; }

        internal bool IsEnsured { get; set; }

        internal ItemType ItemType { get; set; }

        internal int ItemIndex
        {
            get
            {
                return itemIndex;
            }
            set
            {
                if (value == itemIndex)
                    return;
                itemIndex = value;
                // UpdateAutomation reads TreeNodeView and TreeView without null checks, so both
                // must be assigned before ItemIndex changes.
                this.UpdateAutomation();
            }
        }

        internal TreeNodeView TreeNodeView { get; set; }

        internal AnimationType AnimationType { get; set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        internal double CalculateHeight()
        {
            // Always uses the autofit measurement; there is no other height path here.
            return GetAutoFitNodeHeight();
        }

        internal double GetAutoFitNodeHeight()
        {
            double height = 0.0d;
            // Returns 0 when the node view, its content view or the tree view is missing.
            if (TreeNodeView == null || this.TreeNodeView.ContentView == null || TreeView == null)
            {
                return height;
            }
            var treeView = this.TreeView;
            // For example, Level 2, Indentation 40 and ExpanderWidth 40 give 2*40+40 = 120
            // reserved; with a tree width of 500 the content is measured at most 380 wide.
            double reservedWidth = (Node.Level * treeView.Indentation) + treeView.ExpanderWidth;
            System.Drawing.Size treeViewSize = treeView.TreeNodeContainer.TreeViewSize;
            var layout = this.TreeNodeView.ContentView.GetChildAt(0);
            TreeNodeView.Measure(0, 0);
            // Height is left unspecified, so MeasuredHeight is whatever the first child of the
            // content view needs once it wraps to the limited width.
            layout.Measure(View.MeasureSpec.MakeMeasureSpec((int)(treeViewSize.Width - reservedWidth), MeasureSpecMode.AtMost), View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
            height = layout.MeasuredHeight;
            return height;
        }

        internal void UpdateAutomation()
        {
            // For example, an AutomationId of "tree" and index 3 give "treeItem3 Expander".
            TreeNodeView.ExpanderView.ContentDescription = TreeView.AutomationId + "Item" + ItemIndex.ToString() + " Expander";
        }

        internal void InvalidateSelectedItemView()
        {
            if (TreeNodeView == null)
                return;
            var selectedColor = IsSelectedItem ? this.TreeView.SelectionBackgroundColor : Color.Transparent;
            var view = TreeNodeView.ContentView.Background as LayerDrawable;
            var itemView = Element.Background as LayerDrawable;
            // Nothing is recolored unless both the content view and the element have LayerDrawable
            // backgrounds.
            if (itemView == null || view == null)
                return;
            // Only one of the two BorderView layers shows the selection color and the other is
            // cleared: the content layer without FullRowSelect, the whole item layer with it.
            if (!this.TreeView.FullRowSelect)
            {
                (view.FindDrawableByLayerId(Resource.Id.BorderView) as GradientDrawable).SetColor((int)selectedColor);
                (itemView.FindDrawableByLayerId(Resource.Id.BorderView) as GradientDrawable).SetColor((int)Color.Transparent);
            }
            else
            {
                (itemView.FindDrawableByLayerId(Resource.Id.BorderView) as GradientDrawable).SetColor((int)selectedColor);
                (view.FindDrawableByLayerId(Resource.Id.BorderView) as GradientDrawable).SetColor((int)Color.Transparent);
            }

            // The text color is switched only when ItemsSource is null.
            if (this.TreeView.ItemsSource == null)
                this.TreeNodeView.UpdateTextColor(IsSelectedItem);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            // Nulling each reference after disposing it means a second Dispose call skips those
            // objects. Node and TreeView are only cleared and are not disposed.
            if (isDisposing)
            {
                if (ViewHolder != null)
                {
                    ViewHolder.Dispose();
                    ViewHolder = null;
                }

                if (TreeNodeView != null)
                {
                    TreeNodeView.Dispose();
                    TreeNodeView = null;
                }

                this.Node = null;
                this.TreeView = null;

                if (Element != null)
                {
                    Element.Dispose();
                    this.Element = null;
                }
            }
        }
    }
}
