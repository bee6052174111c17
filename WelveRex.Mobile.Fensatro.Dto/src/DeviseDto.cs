/*
 * Plain record of Code, Symbole and integer DecimalePUArticle, without change notification.
 */
namespace WelveRex.Mobile.Fensatro.Dto
{
    public class DeviseDto
    {
        public string Code { get; set; }
        public int DecimalePUArticle { get; set; }
        public string Symbole { get; set; }
    }
}
