/*
 * Contract for a postal address plus its web, email, phone and fax fields and free notes; every
 * member is a plain read-write string.
 */
namespace WelveRex.Mobile.Fensatro.Dto.Interfaces
{
    public interface IAdresseDto
    {
        string Ligne1 { get; set; }
        string Ligne2 { get; set; }
        string Ligne3 { get; set; }
        string CodePostal { get; set; }
        string Ville { get; set; }
        string Pays { get; set; }
        string Region { get; set; }
        string Web { get; set; }
        string Notes { get; set; }
        string Email { get; set; }
        string Telephone { get; set; }
        string Telecopie { get; set; }
    }
}
