/// <summary>
/// A better medal is lower, so a level is at least silver when its status <= silver.
/// </summary>
public enum levelStatus {
	gold,
	silver,
	bronze,
	uncompleted
}
