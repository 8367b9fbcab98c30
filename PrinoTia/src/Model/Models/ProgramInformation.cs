/*
 * Holds one program build's id, name, version and promo tag, copied from an AppInformation and
 * written to JSON through private setters marked JsonInclude. All four values feed equality,
 * hashing and ToString.
 */
using System;
using System.Globalization;
using System.Text.Json.Serialization;
using AlbeLix.Models;

namespace PrinoTia.Model.Models;

public class ProgramInformation
{
    [JsonInclude]
    public int AppId { get; private set; }

    [JsonInclude]
    public string AppName { get; private set; }

    [JsonInclude]
    public double Version { get; private set; }

    [JsonInclude]
    public string PromoTag { get; private set; }

    [JsonConstructor]
    public ProgramInformation() { }

    public ProgramInformation(AppInformation appInformation)
    {
        if (appInformation is null) throw new ArgumentNullException(nameof(appInformation));

        this.AppId = appInformation.AppId;
        this.AppName = appInformation.AppName;
        this.Version = appInformation.Version;
        this.PromoTag = appInformation.PromoTag;
    }

    public override string ToString()
    {
        // Invariant culture keeps a dot in the version, e.g. version 2.5, name App, id 7 and tag X
        // give "2.5-App-(7)-X".
        return string.Format(
            CultureInfo.InvariantCulture, "{0}-{1}-({2})-{3}", this.Version, this.AppName, this.AppId, this.PromoTag
        );
    }

    /// <summary>
    /// Two instances count as equal whenever their hash codes match, so equality follows exactly
    /// what GetHashCode mixes in.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj is not ProgramInformation data)
            return false;

        // equals attribute is defined by 
        // the program AppId
        // Appname
        // PromoTag
        // Version

        return (data.GetHashCode() == this.GetHashCode());
    }

    public override int GetHashCode()
    {
        var hash = 13;
        hash = hash * 7 + AppId.GetHashCode();

        // A null or whitespace name or promo tag adds nothing to the hash, so those cases hash and
        // compare alike.
        if (!string.IsNullOrWhiteSpace(AppName))
            hash = hash * 7 + AppName.GetHashCode();
        hash = hash * 7 + Version.GetHashCode();

        if (!string.IsNullOrWhiteSpace(PromoTag))
            hash = hash * 7 + PromoTag.GetHashCode();

        return hash;
    }
}
