/*
 * Numbers four selectable tabs from 0 to 3: BBase, Chantier, BU and Budget.
 */
namespace WelveRex.Mobile.Fensatro.ViewModels
{
    /// <summary>
    /// Onglet sélectionné
    /// </summary>
    internal enum TabSelected
    {
        BBase = 0,
        Chantier = 1,
        BU = 2,
        Budget = 3,
    }
}
