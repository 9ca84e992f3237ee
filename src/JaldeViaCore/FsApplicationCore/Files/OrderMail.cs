using System.IO;

using MimeKit;

namespace JaldeVia.FsApplicationCore.Files
{
    /// <summary>
    /// Writes an order e-mail for the user's mail program: an unsent message file (.eml, with
    /// the header <c>X-Unsent: 1</c>), which the mail program opens as a message to send.
    /// </summary>
    public static class OrderMail
    {
        #region Methods

        /// <summary>
        /// Writes the message with its attachment beside the attachment, named after it.
        /// </summary>
        /// <param name="to">The recipient's address; empty for none.</param>
        /// <param name="subject">The subject.</param>
        /// <param name="body">The text.</param>
        /// <param name="attachmentPath">The file attached.</param>
        /// <returns>The message file.</returns>
        public static string WriteUnsentMail(string to, string subject, string body, string attachmentPath)
        {
            MimeMessage message = new MimeMessage();
            message.Headers.Add("X-Unsent", "1");
            if (!string.IsNullOrWhiteSpace(to))
            {
                message.To.Add(MailboxAddress.Parse(to));
            }
            message.Subject = subject;

            BodyBuilder builder = new BodyBuilder();
            builder.TextBody = body;
            builder.Attachments.Add(attachmentPath);
            message.Body = builder.ToMessageBody();

            string fileName = Path.ChangeExtension(attachmentPath, ".eml");
            message.WriteTo(fileName);
            return fileName;
        }

        #endregion
    }
}
