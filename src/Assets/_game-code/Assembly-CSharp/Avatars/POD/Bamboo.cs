/// <summary>
/// Only exposes five public string constants; it has no fields, methods or behavior.
/// </summary>
public class Bamboo
{
	public const string VERSION = "84";

	public const string DATE = "2013-05-03T17:12:36.120+01:00";

	public const string PLAN = "DORRELIA Web";

	public const string PROJECT = "PelraNex Legends of Chima Speedorz";

	public const string JOB = "Default Job";
}
