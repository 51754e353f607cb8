/// <summary>
/// Holds an effect name paired with a time value, both set by the constructor.
/// </summary>
public class AutoEffectData {
	/// <summary>
	/// Starts step analytics, and shows or hides the pause button, whenever the dance-step signal
	/// fires.
	/// </summary>
	public string effectname = "";
	public float time = 0;

	public AutoEffectData(string name, float time) {
		this.effectname = name;
		this.time = time;
	}
}
