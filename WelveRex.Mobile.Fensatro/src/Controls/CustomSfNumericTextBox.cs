using Syncfusion.SfNumericTextBox.XForms;

namespace WelveRex.Mobile.Fensatro.Controls
{
    /// <summary>
    /// The numeric box of the entry popups.
    /// </summary>
    public class CustomSfNumericTextBox : SfNumericTextBox
    {
    }
}
