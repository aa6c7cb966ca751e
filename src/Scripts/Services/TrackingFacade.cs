using DeepThought;
using UnityEngine;

// The analytics facade. There is no analytics service here, so each metric goes to the log.
public class TrackingFacade : Neuron
{
	public TrackingFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		Facades<TrackingFacade>.Register(this);
	}

	public void setMetricData(string key, string value)
	{
		Debug.Log("TrackingFacade::setMetricData - " + key + " = " + value);
	}

	public void LogCustomMetric(string metricName)
	{
		Debug.Log("TrackingFacade::LogCustomMetric - " + metricName);
	}
}
