/*
 * Value kinds a SOAP value can carry, from void to Base64 binary.
 */
namespace BRIDETOR.InetLib.Protocols.Soap
{
	public enum SoapValueType
	{
		/// <summary>
		/// svtVoid is fixed at zero, so it is the default value of an unassigned field of this
		/// type.
		/// </summary>
		svtVoid = 0, svtBoolean, svtByte, svtInt, svtString, svtDateTime, svtBase64Binary}
}
