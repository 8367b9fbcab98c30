/*
 * Pairs a program's ProgramInformation with its activation flag and first-launch time. Equality
 * and hashing use the program information and IsActivated but not FirstLaunchDateTime.
 */
using System;
using System.Text.Json.Serialization;
using AlbeLix.Models;

namespace PrinoTia.Model.Models;

public class ProgramRegistration
{
    [JsonInclude]
    public ProgramInformation ProgramInformation { get; private set; }
    public bool IsActivated { get; set; }
    public DateTime FirstLaunchDateTime { get; set; }

    [JsonConstructor]
    public ProgramRegistration() { }
    
    /// <summary>
    /// A new registration starts unactivated, and FirstLaunchDateTime stays at DateTime.MinValue
    /// until a caller sets it.
    /// </summary>
    public ProgramRegistration(AppInformation appInformation)
    {
        this.ProgramInformation = new ProgramInformation(appInformation);
        this.IsActivated = false;
    }

    public override bool Equals(object obj)
    {
        if (obj is not ProgramRegistration data) return false;

        var programInfoEquals = false;
        var isActivatedEquals = false;
        // When both sides have program information, ProgramInformation.Equals decides; otherwise
        // the result is true only when both are null.
        if (data.ProgramInformation != null && this.ProgramInformation != null) { 
            programInfoEquals = object.Equals(data.ProgramInformation, this.ProgramInformation);
        }
        else
        {
            if (data.ProgramInformation == null) programInfoEquals = false;
            if (this.ProgramInformation == null) programInfoEquals = false;
            if (this.ProgramInformation == null && data.ProgramInformation == null) programInfoEquals = true;
        }

        isActivatedEquals = data.IsActivated == this.IsActivated;

        return programInfoEquals && isActivatedEquals;
    }

    public override int GetHashCode()
    {
        var hash = 13;
        // A null ProgramInformation is skipped here, which matches Equals treating two null values
        // as equal.
        if((this.ProgramInformation != null))
            hash = hash * 7 + this.ProgramInformation.GetHashCode();
        hash = hash * 7 + this.IsActivated.GetHashCode();
        return hash;
    }
}
