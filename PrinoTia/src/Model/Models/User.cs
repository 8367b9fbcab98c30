/*
 * Describes a user by email and names plus an AbUserId that each new instance fills with a fresh
 * GUID string. Equality compares hash codes built from all four strings.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace PrinoTia.Model.Models
{
    public class User
    {
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        /// <summary>
        /// identification which is added by this program
        /// </summary>
        public string AbUserId { get; set; }

        public User()
        {
            // Every constructed User gets a distinct id, so two new users with the same email and
            // names still compare unequal unless the id is overwritten.
            this.AbUserId = Guid.NewGuid().ToString();
        }

        public override string ToString()
        {
            return "Email: " + this.Email +" FirstName: " + this.FirstName + " LastName: " + this.LastName+ " AbUserId: " + this.AbUserId;
        }

        public override bool Equals(object obj)
        {
            if (obj is not User data)
                return false;

            return data.GetHashCode() == this.GetHashCode();
        }

        public override int GetHashCode()
        {
            var hash = 13;

            // Null or whitespace fields add nothing, so a user whose name is null and one whose
            // name is blank hash alike.
            if (!string.IsNullOrWhiteSpace(Email))
                hash = hash * 7 + Email.GetHashCode();
            if (!string.IsNullOrWhiteSpace(FirstName))
                hash = hash * 7 + FirstName.GetHashCode();
            if (!string.IsNullOrWhiteSpace(LastName))
                hash = hash * 7 + LastName.GetHashCode();
            if (!string.IsNullOrWhiteSpace(AbUserId))
                hash = hash * 7 + AbUserId.GetHashCode();

            return hash;
        }
    }
}
