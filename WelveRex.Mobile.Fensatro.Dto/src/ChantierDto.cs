/*
 * Site record on ObjectDto with two addresses, a contact list and start and end dates. Each setter
 * calls RaisePropertyChanged with its property's name only when the value changes. Addresses and
 * the contact list compare with object.Equals, which is reference identity for types that do not
 * override it. The dates are stored exactly as given, with no time-zone conversion, and default to
 * DateTime.MinValue and DateTime.MaxValue.
 */
using System;
using System.Collections.Generic;
using WelveRex.Mobile.Fensatro.Dto.Interfaces;

namespace WelveRex.Mobile.Fensatro.Dto
{
    public class ChantierDto : ObjectDto, IChantierDto
    {
        private IAdresseDto _adresse;
        public IAdresseDto Adresse
        {
            get => _adresse;
            set
            {
                // Equals(object, object) returns early when both are null. AdresseDto does not
                // override Equals, so a new AdresseDto with identical fields still counts as a
                // change.
                if (Equals(_adresse, value))
                    return;

                _adresse = value;
                RaisePropertyChanged("Adresse");
            }
        }

        private IAdresseDto _adresseChantier;

        public IAdresseDto AdresseChantier
        {
            get => _adresseChantier;
            set
            {
                if (Equals(_adresseChantier, value))
                    return;
                _adresseChantier = value;
                RaisePropertyChanged("AdresseChantier");
            }
        }

        /// <summary>
        /// Starts as an empty List rather than null; contacts added through the getter bypass the
        /// setter and raise nothing.
        /// </summary>
        private IList<IContactDto> _listeContact = new List<IContactDto>();
        public IList<IContactDto> ListeContact
        {
            get => _listeContact;
            set
            {
                if (Equals(_listeContact, value))
                    return;
                _listeContact = value;
                RaisePropertyChanged("ListeContact");
            }
        }

        private DateTime _dateDebutChantier = DateTime.MinValue;
        public DateTime DateDebutChantier
        {
            get => _dateDebutChantier;
            set
            {
                if (DateTime.Equals(_dateDebutChantier, value))
                    return;

                _dateDebutChantier = value;
                RaisePropertyChanged("DateDebutChantier");
            }
        }

        private DateTime _dateFinChantier = DateTime.MaxValue;

        public DateTime DateFinChantier
        {
            get => _dateFinChantier;
            set
            {
                if (DateTime.Equals(_dateFinChantier, value))
                    return;

                _dateFinChantier = value;
                RaisePropertyChanged("DateFinChantier");
            }
        }
    }
}
