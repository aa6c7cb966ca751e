/*
 * Checks a code with a validation service. The constructor adds a PlainUrlRequest on a new game
 * object, points it at ServiceUrl plus the code, and subscribes to its events. The caller then
 * runs setListeners and execute. On success, the reply's ValidationResult is parsed into an int
 * and the event data is passed to the caller's listener. Failures are passed on unchanged.
 */
using UnityEngine;

namespace LUFAPI.net.stateservice 
{
	public class ValidateCode
	{
        /// <summary>
        /// Keeps this initial value unless a successful reply carries a ValidationResult that
        /// parses as an integer.
        /// </summary>
        public int ValidationResult = -77;
		public string Code = string.Empty;
		
		protected UnityUrlRequest request;
		protected StateServiceEvent responseSuccessEvent;
		protected StateServiceEvent responseFailureEvent;
		
		/// <summary>
		/// Static, so setting ServiceUrl changes the address for every ValidateCode created
		/// afterwards.
		/// </summary>
		protected static string serviceUrl = ApplicationSettings.CODE_VALIDATION_URL;
		
		public ValidateCode(string code)
		{
			Code = code;
			GameObject go = new GameObject();
			request = go.AddComponent<PlainUrlRequest>();
			request.Url = ValidateCode.ServiceUrl + code;
			request.IsEncrypted = false;
			request.CallSuccess += new StateServiceEvent(this.ResponseSuccess);
			request.CallFailed += new StateServiceEvent(ResponseFailure);		
		}
		/// <summary>
		/// Sets the listeners to be called after the service returns.
		/// </summary>
		/// <param name="successEvent"> Method of the form void MethodName(IEventData data). </param>
		/// <param name="failureEvent"> Method of the form void MethodName(IEventData data). </param>
		public void setListeners(StateServiceEvent successEvent, StateServiceEvent failureEvent)
		{
			responseSuccessEvent = successEvent;
			responseFailureEvent = failureEvent;
		}
			
		public void execute()
		{
			if (ApplicationSettings.DO_DEBUG) UnityEngine.Debug.Log("executing...");
			request.startRequest(ValidateCode.ServiceUrl + Code);
		}
		
		protected void ResponseSuccess(DeepThought.Neuron eData)
		{
			int val = 0;
			// The cast assumes the event data is a StateServiceEventData. A non-integer result
			// leaves ValidationResult unchanged.
			if (int.TryParse((eData as StateServiceEventData).ValidationResult, out val))
			{
				ValidationResult = val;
			}
			
			if (responseSuccessEvent != null)
			{
				responseSuccessEvent(eData);
			}
		}
		
		protected void ResponseFailure(DeepThought.Neuron eData)
		{
			if (responseFailureEvent != null)
			{
				responseFailureEvent(eData);
			}
			
		}
		
		protected void clean()
		{
			request = null;
		}
		
		public static string ServiceUrl
		{
			get { return ValidateCode.serviceUrl; }
			set { ValidateCode.serviceUrl = value; }
		}
			
	}
}
