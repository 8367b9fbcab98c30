/*
 * Exposes the system's current local and UTC time behind IRegistrationTimeProvider, so the
 * registration code takes its clock as a dependency.
 */
using PrinoTia.Model.Providers.Interfaces;
using System;

namespace PrinoTia.Model.Providers;

public class RegistrationTimeProvider : IRegistrationTimeProvider
{
    /// <inheritdoc cref="IRegistrationTimeProvider.Now()"/>
    public DateTime Now() => DateTime.Now;

    /// <inheritdoc  cref="IRegistrationTimeProvider.UtcNow()"/>
    public DateTime UtcNow() => DateTime.UtcNow;
}
