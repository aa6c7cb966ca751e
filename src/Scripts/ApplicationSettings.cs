// Settings of the services that have no LUFConfig. The host sets them before use (the code validation address is read once,
// when ValidateCode is first used; ValidateCode.ServiceUrl changes it later).
public static class ApplicationSettings
{
	#region -variables
	public static bool DO_DEBUG = false;

	// the code to validate is appended to it
	public static string CODE_VALIDATION_URL = string.Empty;
	#endregion
}
