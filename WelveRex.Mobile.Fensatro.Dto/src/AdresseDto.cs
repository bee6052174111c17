/*
 * Plain data holder for address lines, postal and location fields plus web, email, phone, fax and
 * notes strings. Its auto-properties store values as given and raise no change notification.
 */
using WelveRex.Mobile.Fensatro.Dto.Interfaces;

namespace WelveRex.Mobile.Fensatro.Dto
{
  public class AdresseDto : IAdresseDto
  {
    public string Ligne1 { get; set; }
    public string Ligne2 { get; set; }
    public string Ligne3 { get; set; }
    public string CodePostal { get; set; }
    public string Ville { get; set; }
    public string Pays { get; set; }
    public string Region { get; set; }

    public string Web { get; set; }
    public string Notes { get; set; }
    public string Email { get; set; }
    public string Telephone { get; set; }
    public string Telecopie { get; set; }
  }
}
