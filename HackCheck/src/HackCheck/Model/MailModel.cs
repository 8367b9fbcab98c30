/*
 * Stores one monitored email address together with the integer hashes of breaches the user ignored
 * or marked resolved. The add methods keep each list free of repeated hashes, and the remove
 * methods drop every matching entry.
 */
using System.Collections.Generic;

namespace HackCheck.Model
{
    public class MailModel
    {
        /// <summary>
        /// Set only through the constructor, which also starts both hash lists empty.
        /// </summary>
        public string Email { get; private set; }
        public List<int> IgnoredBreaches { get; set; }
        public List<int> ResolvedBreaches { get; set; }

        public MailModel(string email)
        {
            this.Email = email;
            this.IgnoredBreaches = new List<int>();
            this.ResolvedBreaches = new List<int>();
        }

        public void AddBreachIgnore(int hash)
        {
            if (!this.IgnoredBreaches.Exists(x => x == hash))
            {
                this.IgnoredBreaches.Add(hash);
            }

        }

        /// <summary>
        /// Removing a hash that is not present does nothing.
        /// </summary>
        public void RemoveBreachIgnore(int hash)
        {
            this.IgnoredBreaches.RemoveAll(x => x == hash);
        }
        
        public void AddBreachResolve(int hash)
        {
            if (!this.ResolvedBreaches.Exists(x => x == hash))
            {
                this.ResolvedBreaches.Add(hash);
            }

        }

        public void RemoveBreachResolve(int hash)
        {
            this.ResolvedBreaches.RemoveAll(x => x == hash);
        }
    }
}
