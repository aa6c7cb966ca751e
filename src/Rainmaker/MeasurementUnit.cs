// The unit of an offset or size: pixels, or a fraction (0..1) of the parent's rect.
public enum MeasurementUnit
{
	Pixel,
	Percent
}
