using System.Net.Mail;
using Microsoft.Extensions.Configuration;

namespace PharmaCommon.Services
{
    public class EmailService
    {
        private readonly IConfiguration Configuration;

        public EmailService(IConfiguration Configuration)
        {
            this.Configuration = Configuration;
        }

        public bool SendEmail(string to, string subject, string message)
        {
            try
            {
                using var client = new SmtpClient(Configuration["Email:Host"], Configuration.GetValue<int>("Email:Port"));
                client.Send(Configuration["Email:From"]!, to, subject, message);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error occurred: " + ex.Message);
                return false;
            }
        }
    }
}
