// Stand-in for Syncfusion's SfAvatarView (Syncfusion.Core.XForms), written from the app's callers.
using System;
using System.Linq;
using Syncfusion.XForms.Border;
using Xamarin.Forms;

namespace Syncfusion.XForms.AvatarView
{
    public enum ContentType { Default, Initials, Custom }
    public enum AvatarShape { Square, Circle }
    public enum AvatarSize { ExtraSmall, Small, Medium, Large, ExtraLarge }
    public enum InitialsType { SingleCharacter, DoubleCharacter }

    /// <summary>Shows the initials of AvatarName (ContentType Initials) or ImageSource (Custom).</summary>
    public class SfAvatarView : SfBorder
    {
        public static readonly BindableProperty AvatarNameProperty = BindableProperty.Create(nameof(AvatarName), typeof(string), typeof(SfAvatarView), null, propertyChanged: Update);
        public static readonly BindableProperty ContentTypeProperty = BindableProperty.Create(nameof(ContentType), typeof(ContentType), typeof(SfAvatarView), ContentType.Default, propertyChanged: Update);
        public static readonly BindableProperty InitialsTypeProperty = BindableProperty.Create(nameof(InitialsType), typeof(InitialsType), typeof(SfAvatarView), InitialsType.SingleCharacter, propertyChanged: Update);
        public static readonly BindableProperty InitialsColorProperty = BindableProperty.Create(nameof(InitialsColor), typeof(Color), typeof(SfAvatarView), Color.Default, propertyChanged: Update);
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(SfAvatarView), null, propertyChanged: Update);
        /// <summary>
        /// AvatarShape and AvatarSize are stored, but nothing in this stub reads them, so the view
        /// keeps one shape and size. In Syncfusion they set the avatar's shape (square or circle)
        /// and its size.
        /// </summary>
        public static readonly BindableProperty AvatarShapeProperty = BindableProperty.Create(nameof(AvatarShape), typeof(AvatarShape), typeof(SfAvatarView), AvatarShape.Square);
        public static readonly BindableProperty AvatarSizeProperty = BindableProperty.Create(nameof(AvatarSize), typeof(AvatarSize), typeof(SfAvatarView), AvatarSize.Medium);

        private readonly Label initials = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
        private readonly Image image = new Image();

        public string AvatarName { get => (string)GetValue(AvatarNameProperty); set => SetValue(AvatarNameProperty, value); }
        public ContentType ContentType { get => (ContentType)GetValue(ContentTypeProperty); set => SetValue(ContentTypeProperty, value); }
        public InitialsType InitialsType { get => (InitialsType)GetValue(InitialsTypeProperty); set => SetValue(InitialsTypeProperty, value); }
        public Color InitialsColor { get => (Color)GetValue(InitialsColorProperty); set => SetValue(InitialsColorProperty, value); }
        public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }
        public AvatarShape AvatarShape { get => (AvatarShape)GetValue(AvatarShapeProperty); set => SetValue(AvatarShapeProperty, value); }
        public AvatarSize AvatarSize { get => (AvatarSize)GetValue(AvatarSizeProperty); set => SetValue(AvatarSizeProperty, value); }

        private static void Update(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (SfAvatarView)bindable;
            if (view.ContentType == ContentType.Custom)
            {
                view.image.Source = view.ImageSource;
                view.Content = view.image;
                return;
            }
            var words = (view.AvatarName ?? string.Empty).Split(new[] { ' ', '-', '_' }, StringSplitOptions.RemoveEmptyEntries);
            string text = words.Length == 0 ? string.Empty
                : view.InitialsType == InitialsType.SingleCharacter || words.Length == 1 && words[0].Length == 1 ? words[0].Substring(0, 1)
                : words.Length == 1 ? words[0].Substring(0, 2)
                : words[0].Substring(0, 1) + words.Last().Substring(0, 1);
            view.initials.Text = text.ToUpperInvariant();
            view.initials.TextColor = view.InitialsColor;
            view.Content = view.initials;
        }
    }
}
