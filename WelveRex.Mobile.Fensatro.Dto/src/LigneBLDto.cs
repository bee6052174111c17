/*
 * Line item of the kind held in BonLivraisonDto.LignesDetail: price, quantity, two reconciliation
 * quantities, link strings, a unit and free text. Each setter returns early on an equal value and
 * otherwise stores it and calls RaisePropertyChanged with the property's name. MontantTotal has no
 * field of its own and is computed from PrixU and Quantite on every read. Those two setters
 * therefore also raise MontantTotal, so listeners bound to it learn of the change.
 */
using System;

namespace WelveRex.Mobile.Fensatro.Dto
{
    public class LigneBLDto : ObjectDto
    {
        private double _prixUnitaire;

        public double PrixU
        {
            get => _prixUnitaire;
            set
            {
                if (_prixUnitaire == value)
                    return;

                _prixUnitaire = value;
                // MontantTotal is raised before PrixU, but the field is already stored, so a
                // listener reading MontantTotal on either notification sees the new product.
                RaisePropertyChanged("MontantTotal");
                RaisePropertyChanged("PrixU");

            }
        }

        private string _clefFamille;
        public string ClefFamille
        {
            get => _clefFamille;
            set
            {
                if (string.Equals(_clefFamille, value, StringComparison.Ordinal))
                    return;

                _clefFamille = value;
                RaisePropertyChanged("ClefFamille");
            }
        }

        private double _quantite;

        public double Quantite
        {
            get => _quantite;
            set
            {
                // Exact double comparison; NaN never equals itself, so assigning NaN raises both
                // notifications every time.
                if (_quantite == value)
                    return;

                _quantite = value;
                // Raised because MontantTotal depends on Quantite: with PrixU 12.5, changing
                // Quantite from 4 to 6 moves MontantTotal from 50 to 75.
                RaisePropertyChanged("MontantTotal");
                RaisePropertyChanged("Quantite");
            }
        }

        private double _quantiteRapprochee;

        public double QuantiteRapprochee
        {
            get => _quantiteRapprochee;
            set
            {
                // Neither reconciliation quantity feeds MontantTotal, so these setters raise only
                // their own names.
                if (_quantiteRapprochee == value)
                    return;

                _quantiteRapprochee = value;
                RaisePropertyChanged("QuantiteRapprochee");
            }
        }

        private double _quantiteRapproSaisie;
        public double QuantiteRapproSaisie
        {
            get => _quantiteRapproSaisie;
            set
            {
                if (_quantiteRapproSaisie == value)
                    return;

                _quantiteRapproSaisie = value;
                RaisePropertyChanged("QuantiteRapproSaisie");
            }
        }

        /// <summary>
        /// Computed on each read, never stored. With the default PrixU and Quantite of 0 it is 0,
        /// and very large operands yield double infinity rather than an exception.
        /// </summary>
        public double MontantTotal => PrixU * Quantite;

        private string _guidBon;
        public string GuidBon
        {
            get => _guidBon;
            set
            {
                if (string.Equals(_guidBon, value, StringComparison.Ordinal))
                    return;

                _guidBon = value;
                RaisePropertyChanged("GuidBon");
            }
        }

        private string _niveauSd;
        public string NiveauSd
        {
            get => _niveauSd;
            set
            {
                if (string.Equals(_niveauSd, value, StringComparison.Ordinal))
                    return;

                _niveauSd = value;
                RaisePropertyChanged("NiveauSd");
            }
        }

        private string _guidLigneARapprocher;
        public string GuidLigneARapprocher
        {
            get => _guidLigneARapprocher;
            set
            {
                if (string.Equals(_guidLigneARapprocher, value, StringComparison.Ordinal))
                    return;

                _guidLigneARapprocher = value;
                RaisePropertyChanged("GuidLigneARapprocher");
            }
        }

        private string _guidLigneDeRapprochement;
        public string GuidLigneDeRapprochement
        {
            get => _guidLigneDeRapprochement;
            set
            {
                if (string.Equals(_guidLigneDeRapprochement, value, StringComparison.Ordinal))
                    return;

                _guidLigneDeRapprochement = value;
                RaisePropertyChanged("GuidLigneDeRapprochement");
            }
        }

        private bool _isLigneTotalementRapprochee;
        /// <summary>
        /// Backed by _isLigneTotalementRapprochee; the notification uses the property name, not the
        /// field name.
        /// </summary>
        public bool IsTotalementRapprochee
        {
            get => _isLigneTotalementRapprochee;
            set
            {
                if (_isLigneTotalementRapprochee == value)
                    return;

                _isLigneTotalementRapprochee = value;
                RaisePropertyChanged("IsTotalementRapprochee");
            }
        }

        private UniteDto _unite;
        public UniteDto Unite
        {
            get => _unite;
            set
            {
                // Equals(object, object) returns early when both are null and otherwise defers to
                // UniteDto's Equals.
                if (Equals(_unite, value))
                    return;

                _unite = value;
                RaisePropertyChanged("Unite");
            }
        }

        private string _infosDivers;

        public string InfosDivers
        {
            get => _infosDivers;
            set
            {
                if (string.Equals(_infosDivers, value, StringComparison.Ordinal))
                    return;

                _infosDivers = value;
                RaisePropertyChanged("InfosDivers");
            }
        }
    }
}
