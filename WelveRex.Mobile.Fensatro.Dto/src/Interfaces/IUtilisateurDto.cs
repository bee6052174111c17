namespace WelveRex.Mobile.Fensatro.Dto.Interfaces
{
    /// <summary>
    /// The user's rights per entry screen: 0 is no right, the rights services read the others.
    /// </summary>
    public interface IUtilisateurDto
    {
        int CreationCSaisieDepense { get; set; }
        int ModificationCSaisieDepense { get; set; }
        int SuppressionCSaisieDepense { get; set; }
        int CreationCSaisieML { get; set; }
        int ModificationCSaisieML { get; set; }
        int SuppressionCSaisieML { get; set; }
        int CreationCSaisieMO { get; set; }
        int ModificationCSaisieMO { get; set; }
        int SuppressionCSaisieMO { get; set; }
        int AutorisationGED { get; set; }
    }
}
