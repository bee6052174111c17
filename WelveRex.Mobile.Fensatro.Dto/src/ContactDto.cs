/*
 * Plain contact record whose string fields, IsDefaultContact flag and CodeAgenceAdresse are
 * auto-properties stored as given, with no change notification; IsDefaultContact is false unless
 * set.
 */
using WelveRex.Mobile.Fensatro.Dto.Interfaces;

namespace WelveRex.Mobile.Fensatro.Dto
{
    public class ContactDto :  IContactDto
    {
        public string Nom { get; set; }
        public string Prenom { get; set; }
        public string Civilite { get; set; }
        public string Telephone { get; set; }
        public string Telecopie { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public string Fonction { get; set; }
        public string Notes { get; set; }

        public bool IsDefaultContact { get; set; }

        public string CodeAgenceAdresse { get; set; }
    }
}
