/*
 * Rotates a speedometer needle each frame from the player vehicle's speed, and skips frames where
 * there is no vehicle.
 */
using UnityEngine;

public class SpeedoNeedle : MonoBehaviour 
{	
	public float baseVelocity;
	public float peakVelocity;
	
	public float needleMin;
	public float needleMax;
	
	RectTransform imageRect;
	
	void Awake()
	{
		imageRect = GetComponent<RectTransform>();		
	}
	
	void NormaliseNeedleAngle()
	{		
		// Linear map of speed from baseVelocity..peakVelocity onto needleMin..needleMax; with base
		// 0, peak 50, min 120 and max -120, a speed of 25 gives 0.
		float angle = needleMin + ((GameManager.instance.playerVehicle.rBody.velocity.magnitude - baseVelocity) * (needleMax - needleMin)) / (peakVelocity - baseVelocity);
		angle = Mathf.Clamp(angle, needleMax, needleMin);
		
		imageRect.localEulerAngles = new Vector3(0.0f, 0.0f, angle);
	}
	
	void Update()
	{
		if(GameManager.instance.playerVehicle == null) 
		{
			return;
		}
				
		NormaliseNeedleAngle();
	}
}
