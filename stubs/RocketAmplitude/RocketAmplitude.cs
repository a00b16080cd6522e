// Plain stand-in for RocketAmplitude, the game's bridge to the Amplitude analytics SDK, which is not
// here. It only answers the device id, which the start (or a test) gives it.
public class RocketAmplitude
{
	private static RocketAmplitude instance;

	public static RocketAmplitude Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new RocketAmplitude();
			}
			return instance;
		}
	}

	public string DeviceId { get; set; }

	public string getDeviceId()
	{
		return DeviceId;
	}
}
