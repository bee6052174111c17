/*
 * Plain record of AddressTo, MailObject, MailBody and FileName strings, stored as given.
 */
namespace WelveRex.Mobile.Fensatro.Dto
{
    public class InfosMailEditionDto
    {
        public string AddressTo { get; set; }
        public string MailObject { get; set; }
        public string MailBody { get; set; }
        public string FileName { get; set; }
    }
}
