// Stands in for Rg.Plugins.Popup.Enums.MoveAnimationOptions (only the value the app uses).
namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Center
    }
}
