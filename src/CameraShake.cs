/*
 * Shakes a camera by adding sine-wave offsets to its local position and rotation for a set time.
 * When enabled, it resets itself and registers with the GestureRecognized component on the main
 * camera, which is then expected to call UpdateCamera each frame with the camera transform. Once
 * the timer reaches zero, IsFinished turns true and no more offsets are applied. Each Oscilator
 * drives three OscilateDatum channels, and each channel keeps its phase between calls.
 */
using UnityEngine;
using System.Linq;

public class CameraShake : MonoBehaviour
{
	public float Duration;
    public float BlendInTime = 0.1f;
    public float BlendOutTime = 0.2f;

	public Oscilator PosOscilator, RotOscilator;

	private float ShakeTimer;
	
	[System.Serializable]
	public class OscilateDatum
	{
		public float Amplitude;
		public float Frequency;
		public bool RandomOffset;
		
		private float SinOffset;
		
		public float Value { get; private set; }
		
		public void Reset()
		{
			// The random phase lies in [0, 2π) radians, so shakes started at the same moment don't
			// move in step.
			SinOffset = RandomOffset ? Random.value * 2 * Mathf.PI : 0.0f;
		}
		
		public float Update(float DeltaTime)
		{
			if (Amplitude != 0.0f)
			{
				// The phase advances by Frequency radians per second; with zero amplitude it stays
				// frozen and the value is zero.
				SinOffset += DeltaTime * Frequency;
				Value = Amplitude * Mathf.Sin(SinOffset);
			}
			else
			{
				Value = 0.0f;
			}
			return Value;
		}
	}
	
	[System.Serializable]
	public class Oscilator
	{
		public OscilateDatum X, Y, Z;
		
		public Vector3 Value { get; private set; }
		
		public void Reset()
		{
			X.Reset(); Y.Reset(); Z.Reset();
		}
		
		public Vector3 Update(float DeltaTime)
		{
			Vector3 V;
			V.x = X.Update(DeltaTime);
			V.y = Y.Update(DeltaTime);
			V.z = Z.Update(DeltaTime);
			Value = V;
			return Value;
		}
	}

    public bool IsFinished
    {
        get;
        private set;
    }

	void OnEnable()
	{
        if (Camera.main)
        {
            GestureRecognized GR = Camera.main.GetComponent<GestureRecognized>();
            if (GR)
            {
                ResetShake();
                GR.AddCameraShake(this);
            }
        }
	}

    private void ResetShake()
    {
        IsFinished = false;
        ShakeTimer = Duration;
        PosOscilator.Reset();
        RotOscilator.Reset();
    }

    public void UpdateCamera(Transform CamTrans, float DeltaTime)
    {
        float BlendAlpha = 1.0f;
        if (ShakeTimer > 0f)
        {
            ShakeTimer = Mathf.Max(0f, ShakeTimer - DeltaTime);
        }

        if (ShakeTimer <= 0f)
        {
            IsFinished = true;
            return;
        }

        // With Duration 1, BlendInTime 0.1 and a first step of 0.05, the timer is 0.95, so alpha
        // is 0.05 / 0.1 = 0.5. Once the timer is below BlendOutTime, alpha falls linearly to zero.
        if (ShakeTimer > (Duration - BlendInTime))
        {
            BlendAlpha = (Duration - ShakeTimer) / BlendInTime;
        }
        else if (ShakeTimer < BlendOutTime)
        {
            BlendAlpha = (ShakeTimer) / BlendOutTime;
        }

        Vector3 Pos = PosOscilator.Update(DeltaTime);

        Vector3 Rot = RotOscilator.Update(DeltaTime);

        CamTrans.localPosition += Pos * BlendAlpha;
        CamTrans.localRotation *= Quaternion.Euler(Rot * BlendAlpha);
    }
}
