/*
 * Reads and writes two password-protected zipped JSON files in one folder: registration data in
 * ".programData" and license data in ".licenseData", each stored as a zip entry named like its
 * file. Reads return null when the folder or file is missing or deserialization throws, so callers
 * cannot tell a missing file from a damaged one. Writes create the folder first and swallow any
 * exception, so a failed save is silent.
 */
using System;
using System.IO;
using AlbeLix.Helper;
using PrinoTia.Model.Registration.Local.Interfaces;
using PrinoTia.Model.Registration.Local.Models;

namespace PrinoTia.Model.Registration.Local;

public class LocalRegistrationEndpoint : ILocalRegistrationEndpoint
{
    private readonly string _sourceFolder;

    /// <summary>
    /// Used for both files on every read and write; with a different value, existing files fail to
    /// open and the reads report null.
    /// </summary>
    private readonly string _password = "ZIP_PASSWORD_PLACEHOLDER";
    private readonly string _registrationFile = ".programData";
    private readonly string _licenseFile = ".licenseData";

    public LocalRegistrationEndpoint(string sourceFolder)
    {
        Guard.ThrowIfNullOrWhitespace(sourceFolder);
        _sourceFolder = sourceFolder;
    }

    public LocalLicenseData ReadLicenseData() {
        if (!Directory.Exists(_sourceFolder)) return null;
        
        string licenseFilePath = Path.Combine(_sourceFolder, _licenseFile);
        if (!File.Exists(licenseFilePath)) return null;

        try
        {
            return ZippedJsonSerializationHelper.DeserializeFromFileInZip<LocalLicenseData>(
                _licenseFile, licenseFilePath, _password);
        }
        catch (Exception)
        {
            return null;
        }
    }

    public LocalRegistrationData ReadRegistrationData()
    {
        if (!Directory.Exists(_sourceFolder)) return null;

        string registrationFilePath = Path.Combine(_sourceFolder, _registrationFile);
        if (!File.Exists(registrationFilePath)) return null;

        try
        {
            return ZippedJsonSerializationHelper.DeserializeFromFileInZip<LocalRegistrationData>(
                _registrationFile, registrationFilePath, _password);
        }
        catch (Exception)
        {
            return null;
        }
    }

    public void Write(LocalRegistrationData data)
    {
        Guard.ThrowIfNull(data);

        // CreateDirectory does nothing when the folder exists, and it runs outside the try, so an
        // unusable folder path still throws.
        Directory.CreateDirectory(_sourceFolder);
        string filePath = Path.Combine(_sourceFolder, _registrationFile);

        try
        {
            ZippedJsonSerializationHelper.SerializeToFileInZip(data, _registrationFile, filePath, _password);
        }
        catch (Exception)
        {
            // ignore
        }
    }

    public void Write(LocalLicenseData data)
    {
        Guard.ThrowIfNull(data);

        Directory.CreateDirectory(_sourceFolder);
        string filePath = Path.Combine(_sourceFolder, _licenseFile);

        try
        {
            ZippedJsonSerializationHelper.SerializeToFileInZip(data, _licenseFile, filePath, _password);
        }
        catch (Exception)
        {
            // ignore
        }
    }
}
