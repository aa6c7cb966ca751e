// A UnityUrlRequest with no service config: a plain call to its Url, whose reply is read as it comes (ValidateCode uses it).
public class PlainUrlRequest : UnityUrlRequest
{
	#region -events
	protected override StateServiceEventData CreateServiceEventData(string error, string response)
	{
		return new StateServiceEventData(null, error, response);
	}
	#endregion
}
