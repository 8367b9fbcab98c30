using System;
using System.Linq;
using System.Threading.Tasks;
using AbLog.Commons.Interfaces;
using PrinoTia.Model.Providers.Interfaces;
using DnsClient;

namespace PrinoTia.Model.Providers
{
    public class EmailValidationProvider : IEmailValidationProvider
    {
        readonly IAbLog _log;

        /// <remarks>
        /// If the client cannot be created, then the client is null,
        /// a warning is printed in the log and the DNS check is skipped.
        /// </remarks>
        readonly LookupClient _client;

        public EmailValidationProvider(IAbLog log)
        {
            _log = log;

            try
            {
                _client = new LookupClient(new LookupClientOptions
                {
                    ThrowDnsErrors = false,
                    ContinueOnDnsError = true,
                    ContinueOnEmptyResponse = true
                });
            }
            catch(Exception e)
            {
                log?.Warn("Client could not be created. Will skip DNS check", e);
                _client = null;
            }
        }

        /// <inheritdoc cref="IEmailValidationProvider.IsEmailValid(string, bool)"/>
        public async Task<bool> IsEmailValid(string email, bool fastCheck = false)
        {
            if(string.IsNullOrWhiteSpace(email))
            {
                return false;
            }
            if(!email.Contains("@") || !email.Contains("."))
            {
                return false;
            }

            email = email.Trim();

            string invertedEmail = Reverse(email);

            int atIndex = invertedEmail.IndexOf('@');
            int dotIndex = invertedEmail.IndexOf('.');

            if(dotIndex < 2 || dotIndex + 2 >= atIndex
                || atIndex == invertedEmail.Length - 1)
            {
                return false;
            }

            try
            {
                string[] splitted = email.Split('@');

                if (splitted is null || splitted.Length != 2)
                {
                    return false;
                }

                if (fastCheck)
                {
                    return true;
                }

                return await AreDnsRecordsAvailable(splitted[1]);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Check if a DNS records is available.
        /// </summary>
        /// <remarks>
        /// If the client fails to check DNS, this method will return true.
        /// Several exceptions will be caught and logged.
        /// </remarks>
        /// <param name="domain">Domain to check</param>
        /// <returns>True if the DNS check succeeded (or was skipped), otherwise false.</returns>
        private async Task<bool> AreDnsRecordsAvailable(string domain)
        {
            if (_client is null)
            {
                _log?.Info("Skipping DNS check...");
                return true;
            }

            try
            {
                IDnsQueryResponse result = await _client.QueryAsync(domain, QueryType.MX);

                // The client doesn't throw on DNS errors; a server that fails to answer is a failed
                // check, while an unknown domain is an answer.
                if (result.HasError && result.Header.ResponseCode != DnsHeaderResponseCode.NotExistentDomain)
                    return true;

                var records = result.Answers.MxRecords();
                return records is not null && records.Count() > 0;
            }
            catch (Exception exc)
            {
                _log?.Error("Something went wrong during DNS lookup:", exc);
                return true;
            }
        }

        /// <summary>
        /// Reverse the input.
        /// </summary>
        /// <param name="s">Input string</param>
        /// <returns>Reversed version of the input string.</returns>
        private static string Reverse(string s)
        {
            char[] charArray = s.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }
    }
}
