/*
 * Makes a light flicker by driving its intensity from the absolute value of a sine wave, picking a
 * new random rate, peak and floor each time the sine changes sign. Intensity stays between the
 * current floor and peak.
 */
using UnityEngine;

public class LightFlicker : MonoBehaviour {

	float currentTime  = 0;
	float phaseRate    = 0;
	float peak_intensity;
	float min_intensity; 

	[SerializeField]
	float life_timeMax   = 0.07f;

	[SerializeField]
	float life_timeMin   = 0.03f;

	[SerializeField]
	float peak_intensity_Max   = 9.0f;
	[SerializeField]
	float peak_intensity_Min   = 6.0f;

	[SerializeField]
	float min_intensity_Max   = 6;
	[SerializeField]
	float min_intensity_Min   = 5;

	Light m_light;

	bool setNewFlameNegative = false;
	bool setNewFlamePositive = true;

	// Use this for initialization
	void Start () {

		GameObject m_lightGetter = transform.gameObject; 
		m_light = m_lightGetter.GetComponent<Light>();
	}

	void OnEnable()
	{
		// A random start time of 0 to 4 seconds puts lights that are enabled together out of step.
		currentTime = Random.Range(0f, 4);
		peak_intensity  = Random.Range(peak_intensity_Min,peak_intensity_Max);
		min_intensity   = Random.Range(min_intensity_Min,min_intensity_Max);
		// The rate is 16 degrees in radians divided by a random lifetime: a lifetime of 0.05 gives
		// about 0.279 / 0.05 ≈ 5.6 radians per second, so one half-wave lasts about 0.56 seconds.
		phaseRate = (16 * Mathf.Deg2Rad) / Random.Range(life_timeMin,life_timeMax);
	}

	// Update is called once per frame
	void Update () {

		currentTime += Time.deltaTime;
		float phase = currentTime * phaseRate;
		float amplitude = Mathf.Sin(phase);

		//Checking Has Hit Minima.
		if (amplitude<=0 && setNewFlameNegative==false)
		{
			// The two flags make each sign change reroll the values once, rather than on every
			// frame the sine stays on that side.
			setNewFlameNegative = true;
			setNewFlamePositive = false;
			phaseRate = (16 * Mathf.Deg2Rad) / Random.Range(life_timeMin,life_timeMax);
			peak_intensity  = Random.Range(peak_intensity_Min,peak_intensity_Max);
			min_intensity   = Random.Range(min_intensity_Min,min_intensity_Max);
		}
		
		//Checking Has Hit Maxima.
		else if (amplitude>0 && setNewFlamePositive==false)
		{
			setNewFlamePositive = true;
			setNewFlameNegative = false;
			phaseRate = (16 * Mathf.Deg2Rad) / Random.Range(life_timeMin,life_timeMax);
			peak_intensity  = Random.Range(peak_intensity_Min,peak_intensity_Max);
			min_intensity   = Random.Range(min_intensity_Min,min_intensity_Max);
		}

		// Taking the absolute value turns both halves of the wave into bright pulses.
		amplitude = Mathf.Abs(amplitude);
		m_light.intensity = amplitude*(peak_intensity-min_intensity)+min_intensity;;
	}
}
