/*
 * Contract for a contact person: name, civility, phones, email, role and notes, with
 * IsDefaultContact marking the default contact.
 */
namespace WelveRex.Mobile.Fensatro.Dto.Interfaces
{
    public interface IContactDto
    {
        string Nom { get; set; }
        string Prenom { get; set; }
        string Civilite { get; set; }
        string Telephone { get; set; }
        string Telecopie { get; set; }
        string Mobile { get; set; }
        string Email { get; set; }
        string Fonction { get; set; }
        string Notes { get; set; }
        bool IsDefaultContact { get; set; }
        string CodeAgenceAdresse { get; set; }
    }
}
