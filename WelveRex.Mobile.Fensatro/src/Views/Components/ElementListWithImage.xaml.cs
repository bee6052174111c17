/*
 * A reusable list row that shows a primary text, a secondary text and an avatar image. Each
 * bindable property has a change callback that copies the new value into a named child control
 * built from the XAML: two labels and an avatar view. The CLR setters skip equal values, store
 * through SetValue and then raise a property-changed notification.
 */
using System.Runtime.CompilerServices;
using Syncfusion.XForms.AvatarView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ElementListWithImage : ContentView
    {
        /// <summary>
        /// The default is null. The label is filled only by the change callback, so it stays as the
        /// XAML defines it until a different value is set.
        /// </summary>
        public static readonly BindableProperty PrimaryTextProperty =
            BindableProperty.Create(nameof(PrimaryText), typeof(string), typeof(ElementListWithImage), default(string),
                propertyChanged: PrimaryTextChanged);
        private static void PrimaryTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as ElementListWithImage).PrimaryTextLabel.Text = newValue?.ToString();
        }
        public string PrimaryText
        {
            get => GetValue(PrimaryTextProperty)?.ToString();
            set
            {
                // String equality is by value, so assigning the same text again returns early and
                // raises no notification.
                if (Equals(PrimaryText, value))
                {
                    return;
                }
                SetValue(PrimaryTextProperty, value);
                // With no argument, the caller member name supplies "PrimaryText" as the property
                // name.
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty SecondaryTextProperty =
            BindableProperty.Create(nameof(SecondaryText), typeof(string), typeof(ElementListWithImage), default(string),
                propertyChanged: SecondaryTextChanged);
        private static void SecondaryTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as ElementListWithImage).SecondaryTextLabel.Text = newValue?.ToString();
        }
        public string SecondaryText
        {
            get => GetValue(SecondaryTextProperty)?.ToString();
            set
            {
                if (Equals(SecondaryText, value))
                {
                    return;
                }
                SetValue(SecondaryTextProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty MainImageProperty =
            BindableProperty.Create(nameof(MainImage), typeof(ImageSource), typeof(ElementListWithImage), default(ImageSource),
                propertyChanged: MainImageChanged);

        private static void MainImageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as ElementListWithImage;

            // A null value, or an ImageSource whose IsEmpty is true, falls to the initials branch.
            // A loaded source, for example a file path, switches the avatar to Custom content.
            if (newValue is ImageSource imageSource && !imageSource.IsEmpty)
            {
                view.Image.ContentType = ContentType.Custom;
                view.Image.ImageSource = imageSource;
            }
            else
            {
                // The previous ImageSource stays assigned to the avatar; only the content type
                // changes.
                view.Image.ContentType = ContentType.Initials;
            }
        }

        public ImageSource MainImage
        {
            get => GetValue(MainImageProperty) as ImageSource;
            set
            {
                if (Equals(MainImage, value))
                {
                    return;
                }
                SetValue(MainImageProperty, value);
                OnPropertyChanged();
            }
        }

        public ElementListWithImage()
        {
            // This creates the named labels and avatar that the change callbacks write to.
            InitializeComponent();
        }
    }
}
