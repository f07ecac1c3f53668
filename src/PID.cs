/// <summary>
/// A PID controller: the correction for the error setpoint - actual, keeping its integral and last error.
/// </summary>
[System.Serializable]
public class PID {

	public float kp;
	public float ki;
	public float kd;

	private float integral;
	private float lastError;

	public PID (float kp, float ki, float kd) {
		this.kp = kp;
		this.ki = ki;
		this.kd = kd;
	}

	public float Update (float setpoint, float actual, float dt) {
		float error = setpoint - actual;
		integral += error * dt;
		float derivative = (error - lastError) / dt;
		lastError = error;
		return kp * error + ki * integral + kd * derivative;
	}
}
