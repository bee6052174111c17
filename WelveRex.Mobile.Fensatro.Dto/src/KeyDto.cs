/*
 * Plain pair of Code and Description strings, with no change notification.
 */
namespace WelveRex.Mobile.Fensatro.Dto
{
    public class KeyDto
    {
        public string Code { get; set; }
        public string Description { get; set; }
    }
}
