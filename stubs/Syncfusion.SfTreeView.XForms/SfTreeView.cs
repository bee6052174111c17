// Stand-in for Syncfusion's SfTreeView (Syncfusion.SfTreeView.XForms), written from the app's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Syncfusion.TreeView.Engine;
using Xamarin.Forms;

namespace Syncfusion.XForms.TreeView
{
    public enum SelectionMode { None, Single, Multiple }
    public enum NodeSizeMode { Fixed, Dynamic }
    public enum CheckBoxMode { None, Individual, Recursive }
    public enum TreeNodePopulationMode { Instant, OnDemand }
    public enum TemplateContextType { Item, Node }

    public class ItemSelectionChangedEventArgs : EventArgs
    {
        public IList<object> AddedItems { get; internal set; }
        public IList<object> RemovedItems { get; internal set; }
    }

    public class NodeCheckedEventArgs : EventArgs
    {
        public TreeViewNode Node { get; internal set; }
    }

    public class QueryNodeSizeEventArgs : EventArgs
    {
        private readonly View view;
        private readonly double defaultHeight;
        internal QueryNodeSizeEventArgs(TreeViewNode node, View view, double defaultHeight)
        {
            Node = node;
            this.view = view;
            Height = this.defaultHeight = defaultHeight;
        }

        public TreeViewNode Node { get; }
        /// <summary>Row height to use when Handled is set.</summary>
        public double Height { get; set; }
        public bool Handled { get; set; }

        /// <summary>The height the row's view asks for (its HeightRequest), else the tree's ItemHeight.</summary>
        public double GetActualNodeHeight() => view.HeightRequest > 0 ? view.HeightRequest : defaultHeight;
    }

    /// <summary>
    /// A column of rows, one per shown node (the roots from ItemsSource and the children of expanded
    /// nodes), each made from ItemTemplate (a selector is asked per node) with the node
    /// (ItemTemplateContextType Node) or its Content (Item) as BindingContext, indented by Level.
    /// On demand, LoadOnDemandCommand.CanExecute(node) says whether a node can expand and Execute(node)
    /// runs when it expands; Instant mode takes children from HierarchyPropertyDescriptors. Checking a
    /// node (Recursive) checks its subtree, sets its ancestors to true/null/false, keeps the Content of
    /// every checked node in CheckedItems and raises NodeChecked. Tap, Expand and Check are a finger's.
    /// </summary>
    public class SfTreeView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfTreeView), null, propertyChanged: OnItemsSourceChanged);
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfTreeView), null, propertyChanged: Rerealise);
        public static readonly BindableProperty ItemTemplateContextTypeProperty = BindableProperty.Create(nameof(ItemTemplateContextType), typeof(TemplateContextType), typeof(SfTreeView), TemplateContextType.Item, propertyChanged: Rerealise);
        public static readonly BindableProperty NodePopulationModeProperty = BindableProperty.Create(nameof(NodePopulationMode), typeof(TreeNodePopulationMode), typeof(SfTreeView), TreeNodePopulationMode.Instant, propertyChanged: (b, o, n) => ((SfTreeView)b).UpdateExpanders());
        public static readonly BindableProperty LoadOnDemandCommandProperty = BindableProperty.Create(nameof(LoadOnDemandCommand), typeof(ICommand), typeof(SfTreeView), null, propertyChanged: (b, o, n) => ((SfTreeView)b).UpdateExpanders());
        public static readonly BindableProperty CheckBoxModeProperty = BindableProperty.Create(nameof(CheckBoxMode), typeof(CheckBoxMode), typeof(SfTreeView), CheckBoxMode.None);
        public static readonly BindableProperty CheckedItemsProperty = BindableProperty.Create(nameof(CheckedItems), typeof(IList<object>), typeof(SfTreeView), null, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfTreeView)b).ReadCheckedItems(), defaultValueCreator: b => new ObservableCollection<object>());
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SfTreeView), SelectionMode.Single);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfTreeView), null, BindingMode.TwoWay);
        public static readonly BindableProperty IndentationProperty = BindableProperty.Create(nameof(Indentation), typeof(double), typeof(SfTreeView), 40d, propertyChanged: Rerealise);
        public static readonly BindableProperty ItemHeightProperty = BindableProperty.Create(nameof(ItemHeight), typeof(double), typeof(SfTreeView), 40d, propertyChanged: Rerealise);
        public static readonly BindableProperty NodeSizeModeProperty = BindableProperty.Create(nameof(NodeSizeMode), typeof(NodeSizeMode), typeof(SfTreeView), NodeSizeMode.Fixed, propertyChanged: Rerealise);
        /// <summary>
        /// IsAnimationEnabled is stored but never read in this stub, whereas the real control
        /// animates expanding and collapsing nodes when it is true.
        /// </summary>
        public static readonly BindableProperty IsAnimationEnabledProperty = BindableProperty.Create(nameof(IsAnimationEnabled), typeof(bool), typeof(SfTreeView), false);

        /// <summary>
        /// Every shown node gets its own row in a plain StackLayout inside a ScrollView, with no
        /// reuse of rows, unlike the real control, which virtualizes its rows.
        /// </summary>
        private readonly StackLayout rows = new StackLayout { Spacing = 0 };
        private readonly Dictionary<TreeViewNode, View> views = new Dictionary<TreeViewNode, View>();
        private bool syncing;

        public SfTreeView()
        {
            Content = new ScrollView { Content = rows };
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public TemplateContextType ItemTemplateContextType { get => (TemplateContextType)GetValue(ItemTemplateContextTypeProperty); set => SetValue(ItemTemplateContextTypeProperty, value); }
        public TreeNodePopulationMode NodePopulationMode { get => (TreeNodePopulationMode)GetValue(NodePopulationModeProperty); set => SetValue(NodePopulationModeProperty, value); }
        public ICommand LoadOnDemandCommand { get => (ICommand)GetValue(LoadOnDemandCommandProperty); set => SetValue(LoadOnDemandCommandProperty, value); }
        public CheckBoxMode CheckBoxMode { get => (CheckBoxMode)GetValue(CheckBoxModeProperty); set => SetValue(CheckBoxModeProperty, value); }
        /// <summary>The Content of every checked node; a bound list is kept up to date in place.</summary>
        public IList<object> CheckedItems { get => (IList<object>)GetValue(CheckedItemsProperty); set => SetValue(CheckedItemsProperty, value); }
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public double Indentation { get => (double)GetValue(IndentationProperty); set => SetValue(IndentationProperty, value); }
        public double ItemHeight { get => (double)GetValue(ItemHeightProperty); set => SetValue(ItemHeightProperty, value); }
        public NodeSizeMode NodeSizeMode { get => (NodeSizeMode)GetValue(NodeSizeModeProperty); set => SetValue(NodeSizeModeProperty, value); }
        public bool IsAnimationEnabled { get => (bool)GetValue(IsAnimationEnabledProperty); set => SetValue(IsAnimationEnabledProperty, value); }
        public ObservableCollection<HierarchyPropertyDescriptor> HierarchyPropertyDescriptors { get; } = new ObservableCollection<HierarchyPropertyDescriptor>();

        /// <summary>The root nodes, one per item of ItemsSource.</summary>
        public ObservableCollection<TreeViewNode> Nodes { get; } = new ObservableCollection<TreeViewNode>();

        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;
        public event EventHandler<NodeCheckedEventArgs> NodeChecked;
        public event EventHandler<QueryNodeSizeEventArgs> QueryNodeSize;

        /// <summary>Gesture: a finger taps the row of node (selects its Content unless SelectionMode is None).</summary>
        public void Tap(TreeViewNode node)
        {
            // Tap, Expand and Check exist only in this stub, to play a finger's gestures; the real
            // SfTreeView has no such public methods, so the ArgumentException for a node without a
            // row comes from the stub alone.
            EnsureShown(node);
            // SelectionMode.Multiple is handled like Single here, so a tap replaces SelectedItem;
            // the real control adds the item to its SelectedItems in Multiple mode.
            if (SelectionMode == SelectionMode.None) return;
            var old = SelectedItem;
            if (Equals(old, node.Content)) return;
            SelectedItem = node.Content;
            SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs
            {
                AddedItems = new List<object> { node.Content },
                RemovedItems = old == null ? new List<object>() : new List<object> { old },
            });
        }

        /// <summary>Gesture: a finger taps the expander of node (nothing happens where there is none).</summary>
        public void Expand(TreeViewNode node)
        {
            EnsureShown(node);
            // A tap on the expander of an expanded node does nothing in this stub, since it has no
            // collapse path, whereas the real control collapses the node.
            if (node.IsExpanded) return;
            if (NodePopulationMode == TreeNodePopulationMode.OnDemand)
            {
                var command = LoadOnDemandCommand;
                if (command != null && command.CanExecute(node)) command.Execute(node);
                else if (node.ChildNodes.Count > 0) node.IsExpanded = true;
            }
            else
            {
                if (node.ChildNodes.Count == 0) node.PopulateChildNodes(ChildItems(node.Content));
                if (node.ChildNodes.Count > 0) node.IsExpanded = true;
            }
        }

        /// <summary>Gesture: a finger ticks (true) or unticks (false) the check box of node.</summary>
        public void Check(TreeViewNode node, bool isChecked)
        {
            EnsureShown(node);
            node.IsChecked = isChecked;
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var tree = (SfTreeView)bindable;
            if (oldValue is INotifyCollectionChanged oldItems) oldItems.CollectionChanged -= tree.OnItemsChanged;
            if (newValue is INotifyCollectionChanged newItems) newItems.CollectionChanged += tree.OnItemsChanged;
            tree.BuildNodes();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => BuildNodes();

        /// <summary>Changes made off the UI thread (a view model loading in the background) are shown on it.</summary>
        private void BuildNodes()
        {
            if (Device.IsInvokeRequired)
            {
                Device.BeginInvokeOnMainThread(BuildNodes);
                return;
            }
            Nodes.Clear();
            views.Clear();
            foreach (var item in ItemsSource?.Cast<object>().ToList() ?? new List<object>())
            {
                var node = new TreeViewNode { Content = item };
                Attach(node);
                Nodes.Add(node);
            }
            ShowRows();
        }

        private void Attach(TreeViewNode node)
        {
            node.PropertyChanged += OnNodePropertyChanged;
            node.ChildNodes.CollectionChanged += OnChildNodesChanged;
            var wasSyncing = syncing;
            syncing = true;
            node.IsChecked = CheckBoxMode == CheckBoxMode.Recursive && node.ParentNode?.IsChecked == true || CheckedItems?.Contains(node.Content) == true;
            syncing = wasSyncing;
            UpdateExpander(node);
        }

        private void OnChildNodesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var child in e.NewItems?.Cast<TreeViewNode>() ?? Enumerable.Empty<TreeViewNode>()) Attach(child);
            WriteCheckedItems();
            ShowRows();
        }

        private void OnNodePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var node = (TreeViewNode)sender;
            if (e.PropertyName == nameof(TreeViewNode.IsExpanded)) ShowRows();
            else if (e.PropertyName == nameof(TreeViewNode.IsChecked) && !syncing) OnChecked(node);
        }

        private void OnChecked(TreeViewNode node)
        {
            syncing = true;
            try
            {
                if (CheckBoxMode == CheckBoxMode.Recursive)
                {
                    if (node.IsChecked.HasValue) foreach (var child in Descendants(node.ChildNodes)) child.IsChecked = node.IsChecked;
                    for (var parent = node.ParentNode; parent != null; parent = parent.ParentNode)
                    {
                        var states = parent.ChildNodes.Select(c => c.IsChecked).Distinct().ToList();
                        parent.IsChecked = states.Count == 1 ? states[0] : null;
                    }
                }
                WriteCheckedItems();
            }
            finally
            {
                syncing = false;
            }
            NodeChecked?.Invoke(this, new NodeCheckedEventArgs { Node = node });
        }

        private void WriteCheckedItems()
        {
            var list = CheckedItems;
            if (list == null) return;
            foreach (var node in Descendants(Nodes))
            {
                bool listed = list.Contains(node.Content);
                if (node.IsChecked == true && !listed) list.Add(node.Content);
                else if (node.IsChecked != true && listed) list.Remove(node.Content);
            }
        }

        private void ReadCheckedItems()
        {
            var wasSyncing = syncing;
            syncing = true;
            foreach (var node in Descendants(Nodes)) node.IsChecked = CheckedItems?.Contains(node.Content) == true;
            syncing = wasSyncing;
        }

        private void UpdateExpanders()
        {
            foreach (var node in Descendants(Nodes)) UpdateExpander(node);
        }

        private void UpdateExpander(TreeViewNode node)
        {
            if (node.ChildNodes.Count > 0) return;
            node.HasChildNodes = NodePopulationMode == TreeNodePopulationMode.OnDemand
                ? LoadOnDemandCommand?.CanExecute(node) == true
                : ChildItems(node.Content).Cast<object>().Any();
        }

        private IEnumerable ChildItems(object item)
        {
            var descriptor = HierarchyPropertyDescriptors.FirstOrDefault(d => d.TargetType?.IsInstanceOfType(item) == true);
            return descriptor == null ? new object[0] : item.GetType().GetProperty(descriptor.ChildPropertyName)?.GetValue(item) as IEnumerable ?? new object[0];
        }

        private static IEnumerable<TreeViewNode> Descendants(IEnumerable<TreeViewNode> nodes) =>
            nodes.SelectMany(n => new[] { n }.Concat(Descendants(n.ChildNodes))).ToList();

        private static IEnumerable<TreeViewNode> Shown(IEnumerable<TreeViewNode> nodes) =>
            nodes.SelectMany(n => n.IsExpanded ? new[] { n }.Concat(Shown(n.ChildNodes)) : new[] { n });

        private void EnsureShown(TreeViewNode node)
        {
            if (!Shown(Nodes).Contains(node)) throw new ArgumentException("The tree shows no row for this node.", nameof(node));
        }

        private static void Rerealise(BindableObject bindable, object oldValue, object newValue)
        {
            var tree = (SfTreeView)bindable;
            tree.views.Clear();
            tree.ShowRows();
        }

        private void ShowRows()
        {
            if (Device.IsInvokeRequired)
            {
                Device.BeginInvokeOnMainThread(ShowRows);
                return;
            }
            rows.Children.Clear();
            foreach (var node in Shown(Nodes).ToList()) rows.Children.Add(RowFor(node));
        }

        private View RowFor(TreeViewNode node)
        {
            if (views.TryGetValue(node, out var row)) return row;
            object context = ItemTemplateContextType == TemplateContextType.Node ? node : node.Content;
            var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(context, this) : ItemTemplate;
            var content = template?.CreateContent();
            if (content is ViewCell cell)
            {
                cell.BindingContext = context;
                content = cell.View;
            }
            var view = content as View ?? new Label { Text = node.Content?.ToString() };
            view.BindingContext = context;
            row = new ContentView { Content = view, Padding = new Thickness(node.Level * Indentation, 0, 0, 0), BindingContext = context };
            var args = new QueryNodeSizeEventArgs(node, view, ItemHeight);
            QueryNodeSize?.Invoke(this, args);
            row.HeightRequest = args.Handled ? args.Height : NodeSizeMode == NodeSizeMode.Fixed ? ItemHeight : -1;
            return views[node] = row;
        }
    }
}
