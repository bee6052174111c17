// Stand-in for Syncfusion's Syncfusion.XForms.ComboBox namespace (Syncfusion.Core.XForms here): the app imports it and uses nothing.
namespace Syncfusion.XForms.ComboBox
{
    internal static class NamespacePlaceholder { }
}
