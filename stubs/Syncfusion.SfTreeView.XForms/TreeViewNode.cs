// Stand-in for Syncfusion's TreeViewNode and HierarchyPropertyDescriptor (Syncfusion.SfTreeView.XForms), written from the app's callers.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Syncfusion.TreeView.Engine
{
    /// <summary>Says which property of items of TargetType holds their children.</summary>
    public class HierarchyPropertyDescriptor
    {
        public Type TargetType { get; set; }
        public string ChildPropertyName { get; set; }
    }

    /// <summary>A node of an SfTreeView: the data item (Content), its place and its state.</summary>
    public class TreeViewNode : INotifyPropertyChanged
    {
        private object content;
        private bool isExpanded, hasChildNodes, showExpanderAnimation;
        private bool? isChecked = false;

        public object Content { get => content; set => Set(ref content, value); }
        public int Level { get; internal set; }
        public TreeViewNode ParentNode { get; internal set; }
        public ObservableCollection<TreeViewNode> ChildNodes { get; } = new ObservableCollection<TreeViewNode>();
        public bool IsExpanded { get => isExpanded; set => Set(ref isExpanded, value); }
        /// <summary>Whether the node shows an expander (on demand: what LoadOnDemandCommand.CanExecute said).</summary>
        public bool HasChildNodes { get => hasChildNodes; set => Set(ref hasChildNodes, value); }
        public bool ShowExpanderAnimation { get => showExpanderAnimation; set => Set(ref showExpanderAnimation, value); }
        /// <summary>Checked state; null is the indeterminate state of a parent with some children checked.</summary>
        public bool? IsChecked { get => isChecked; set => Set(ref isChecked, value); }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Adds a child node for each item, one level below this one.</summary>
        public void PopulateChildNodes(IEnumerable items)
        {
            foreach (var item in items ?? new object[0])
                ChildNodes.Add(new TreeViewNode { Content = item, Level = Level + 1, ParentNode = this });
        }

        public override string ToString() => Content?.ToString() ?? base.ToString();

        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (Equals(field, value)) return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
