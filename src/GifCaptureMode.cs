/// <summary>
/// Chooses between Ratio and Pixel capture modes; Ratio is 0, the default.
/// </summary>
public enum GifCaptureMode {
	Ratio,
	Pixel
}
