/*
 * Container for the list of stored email address models.
 */
using System.Collections.Generic;

namespace HackCheck.Model.Storage
{
    public class EmailStorage
    {
        public List<MailModel> EmailAddresses { get; set; }
    }
}
