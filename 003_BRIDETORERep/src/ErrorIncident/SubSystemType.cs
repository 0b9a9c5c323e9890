namespace BRIDETOR.ERep.ErrorIncident
{
	// typ podsystemu, ve kterem incident nastal
	public enum SubSystemType
	{
		/// <summary>
		/// Values are explicit, so new members need their own numbers.
		/// </summary>
		ssApplication = 0,	// incident nastal v aplikaci
		ssDBInterface = 1,	// incident nastal v databazovem rozhrani
		ssMacro = 2
	}

}
