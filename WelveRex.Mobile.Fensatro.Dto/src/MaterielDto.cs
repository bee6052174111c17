/*
 * Holds an optional photo as raw bytes and an integer NatureML on an ObjectDto, raising
 * RaisePropertyChanged on changes. HasPhoto is derived from Photo, so the Photo setter raises
 * HasPhoto too.
 */
namespace WelveRex.Mobile.Fensatro.Dto
{
    public class MaterielDto : ObjectDto
    {
        private byte[] _photo;
        public byte[] Photo
        {
            get => _photo;
            set
            {
                // Arrays compare by reference, so assigning a new array with identical bytes still
                // raises both notifications.
                if (Equals(_photo, value))
                    return;

                _photo = value;
                RaisePropertyChanged("HasPhoto");
                RaisePropertyChanged("Photo");
            }
        }

        private int _natureML;

        public int NatureML
        {
            get => _natureML;
            set
            {
                if (_natureML == value)
                    return;

                _natureML = value;
                RaisePropertyChanged("NatureML");
            }
        }

        /// <summary>
        /// True for any non-null array, including an empty one.
        /// </summary>
        public bool HasPhoto => Photo != null;
    }
}
