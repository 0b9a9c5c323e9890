/*
 * Selects which terminal variant and user class a person maps to.
 */
namespace BRIDETOR.BiometricCom.Biometric
{
    public enum TerminalType
    {
        ttZkemKeeper = 0,
        ttAcpPull = 1
    }
}
