/*
 * How two versions differ: not at all, in major, or in minor number.
 */
namespace PrinoTia.Model.Registration.Remote.Enums
{
    public enum VersionDifferenceEnums
    {
        None,
        DifferentMajorVersion,
        DifferentMinorVersion
    }
}
