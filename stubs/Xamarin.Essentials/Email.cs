// Stands in for Xamarin.Essentials.Email, EmailMessage and EmailAttachment: composing a mail is recorded (EssentialsStandIn.SentEmails).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class EmailAttachment : FileBase
    {
        public EmailAttachment(string fullPath) : base(fullPath)
        {
        }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; } = new List<string>();

        public List<EmailAttachment> Attachments { get; set; } = new List<EmailAttachment>();
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));
            foreach (EmailAttachment attachment in message.Attachments ?? new List<EmailAttachment>())
            {
                if (!File.Exists(attachment.FullPath))
                    throw new FileNotFoundException("An attachment does not exist.", attachment.FullPath);
            }

            // Only records the message, whereas Xamarin.Essentials opens the platform's mail
            // composer.
            EssentialsStandIn.Record(message);
            return Task.CompletedTask;
        }
    }
}
