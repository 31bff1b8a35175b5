/*
 * Name order choice; FirstNameFirst equals GivenFamilyName, value 1.
 */
namespace ZALRELIN.Device
{
    public enum NameOrder
    {
        Auto,
        GivenFamilyName,
        FamilyGivenName,

        FirstNameFirst = GivenFamilyName,
    }
}
