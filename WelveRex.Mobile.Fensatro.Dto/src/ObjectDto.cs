/*
 * Base business object whose seven properties each raise PropertyChanged under their own name, and
 * only when the new value differs from the stored one. Strings compare ordinally and booleans
 * directly. Setting a property to its current value does nothing, which keeps two-way bindings
 * from notifying in a loop.
 */
using System;

namespace WelveRex.Mobile.Fensatro.Dto
{
    /// <summary>
    /// Common base of the business objects: identity (dossier, code, guid), description, and the
    /// rights the current user has on the object.
    /// </summary>
    public class ObjectDto : NotifyObject
    {
        private string _dossier;
        public string Dossier
        {
            get => _dossier;
            set
            {
                // The comparison is ordinal: null equals null, but null and "" differ, and so do
                // strings that differ only in case, so each of these switches notifies.
                if (string.Equals(_dossier, value, StringComparison.Ordinal))
                    return;

                _dossier = value;
                // The name is a literal string, so renaming the property means renaming it here
                // too; otherwise bindings on the new name never update.
                RaisePropertyChanged("Dossier");
            }
        }

        private string _code;
        public string Code
        {
            get => _code;
            set
            {
                if (string.Equals(_code, value, StringComparison.Ordinal))
                    return;

                _code = value;
                RaisePropertyChanged("Code");
            }
        }

        private string _description;
        public string Description
        {
            get => _description;
            set
            {
                if (string.Equals(_description, value, StringComparison.Ordinal))
                    return;

                _description = value;
                RaisePropertyChanged("Description");
            }
        }

        private string _guid;
        public string Guid
        {
            get => _guid;
            set
            {
                if (string.Equals(_guid, value, StringComparison.Ordinal))
                    return;

                _guid = value;
                RaisePropertyChanged("Guid");
            }
        }

        private bool _canBeRead;
        public bool CanBeRead
        {
            get => _canBeRead;
            set
            {
                // The field is stored only after this check, so an unchanged value raises no
                // event.
                if (_canBeRead == value)
                    return;

                _canBeRead = value;
                RaisePropertyChanged("CanBeRead");
            }
        }

        private bool _canBeUpdated;
        public bool CanBeUpdated
        {
            get => _canBeUpdated;
            set
            {
                if (_canBeUpdated == value)
                    return;

                _canBeUpdated = value;
                RaisePropertyChanged("CanBeUpdated");
            }
        }

        private bool _canBeDeleted;
        public bool CanBeDeleted
        {
            get => _canBeDeleted;
            set
            {
                if (_canBeDeleted == value)
                    return;

                _canBeDeleted = value;
                RaisePropertyChanged("CanBeDeleted");
            }
        }
    }
}
