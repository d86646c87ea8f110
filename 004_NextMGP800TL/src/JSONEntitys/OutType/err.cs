namespace NextMGP800TL.JSONEntitys.OutType
{
	/// <summary>
	/// Error texts of one language, one property per error code: the property name is the code
	/// ("e" in a printer error reply) and the JSON key; Localization.GetErrorMessage finds it by name.
	/// The device's list of codes is not in the project; these are the codes its example sends.
	/// </summary>
	public class err
	{
		public string NoPaper { get; set; }
		public string CoverOpen { get; set; }
		public string ShiftExpired { get; set; }
	}
}
