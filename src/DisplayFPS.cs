using UnityEngine;
/// <summary>
/// Frame rate display component; it hides its GameObject when it awakes.
/// </summary>
[RequireComponent(typeof(UILabel))]
public class DisplayFPS : MonoBehaviour
{
    public GameObject CheatPanel;
	private UILabel Label;

	/// <summary>
	/// How often the framerate should be updated (in seconds).
	/// </summary>
	public float Frequency = 0.5F;

	/// <summary>
	/// Gets the FPS/framerate.
	/// </summary>
	public float FramesPerSec { get; private set; }

	void Awake()
	{
        // Deactivating in Awake keeps Start and Update from running until something reactivates
        // this object.
        gameObject.SetActive(false);
	}
}
