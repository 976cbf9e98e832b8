/*
 * Holds one controller's raw readings as public fields: a type id, a button value, right and left
 * trigger and thumbstick axes, and three-axis accelerometer and gyroscope values.
 */
namespace ZaldeVik
{
	public class ZaldeVikControllerState 
	{
		// identity
		public int m_type;

		// buttons
		public uint m_buttons;

		// triggers
		public float m_rightTrigger;

		// thumb sticks
		public float m_rightThumbX;
		public float m_rightThumbY;
 
		// triggers
		public float m_leftTrigger;

		// thumb sticks
		public float m_leftThumbX;
		public float m_leftThumbY;

		//accelerometer
		public float m_accelX;
		public float m_accelY;
		public float m_accelZ;

		//gyroscope
		public float m_gyroX;
		public float m_gyroY;
		public float m_gyroZ;
	}
}
