/*
 * Supplies current local and UTC time behind a replaceable interface.
 */
using System;

namespace PrinoTia.Model.Providers.Interfaces
{
    public interface IRegistrationTimeProvider
    {
        DateTime Now();
        DateTime UtcNow();
    }
}
