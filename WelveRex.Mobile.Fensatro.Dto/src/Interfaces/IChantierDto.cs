/*
 * Contract for a worksite: its address and site address, its contacts, and its start and end
 * dates.
 */
using System;
using System.Collections.Generic;

namespace WelveRex.Mobile.Fensatro.Dto.Interfaces
{
    public interface IChantierDto
    {
        IAdresseDto Adresse { get; set; }
        IAdresseDto AdresseChantier { get; set; }
        IList<IContactDto> ListeContact { get; set; }
        DateTime DateDebutChantier { get; set; }
        DateTime DateFinChantier { get; set; }
    }
}
