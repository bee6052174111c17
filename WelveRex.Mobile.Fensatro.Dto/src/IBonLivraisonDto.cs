using System;

namespace WelveRex.Mobile.Fensatro.Dto
{
    /// <summary>
    /// What a delivery order and its header have in common, and the rights set on them.
    /// </summary>
    public interface IBonLivraisonDto
    {
        string Code { get; set; }
        int TypeDeBon { get; set; }
        string NiveauSd { get; set; }
        string CodeChantier { get; set; }
        string CodeFournisseur { get; set; }
        string CodeExterne { get; set; }
        string TypeDeBonLitteral { get; set; }
        DateTime DateBon { get; set; }
        DateTime DateLivraisonPrevue { get; set; }
        int StatutTransport { get; set; }
        string CodeReceptionneur { get; set; }
        int Etat { get; set; }
        bool CanBeRead { get; set; }
        bool CanBeUpdated { get; set; }
        bool CanBeDeleted { get; set; }
    }
}
