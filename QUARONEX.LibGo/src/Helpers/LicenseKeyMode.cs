/*
 * Lists the scopes a license key can be bound to, or none.
 */
namespace QUARONEX.LibGo.Helpers
{
    public enum LicenseKeyMode
    {
        NotRequired,
        PerDomainUser,
        PerMachine,
        PerMachineAndUser
    }
}
