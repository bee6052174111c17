/*
 * User object that inherits identity and change notification from ObjectDto. Its right values,
 * however, are auto-properties and raise no PropertyChanged when set.
 */
using WelveRex.Mobile.Fensatro.Dto.Interfaces;

namespace WelveRex.Mobile.Fensatro.Dto
{
    /// <summary>
    /// Application user with the numeric rights read by the rights services.
    /// </summary>
    public class UtilisateurDto : ObjectDto, IUtilisateurDto
    {
        /// <summary>
        /// Each entry screen has three rights: creation, modification and deletion.
        /// </summary>
        public int CreationCSaisieDepense { get; set; }
        public int ModificationCSaisieDepense { get; set; }
        public int SuppressionCSaisieDepense { get; set; }

        public int CreationCSaisieML { get; set; }
        public int ModificationCSaisieML { get; set; }
        public int SuppressionCSaisieML { get; set; }

        public int CreationCSaisieMO { get; set; }
        public int ModificationCSaisieMO { get; set; }
        public int SuppressionCSaisieMO { get; set; }

        /// <summary>
        /// AutorisationGED stands alone, outside the three-rights pattern.
        /// </summary>
        public int AutorisationGED { get; set; }
    }
}
