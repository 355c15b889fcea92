/// <summary>
/// An engine component's state; WaitForFetch waits while it is INITIALIZING.
/// </summary>
public enum ComponentStatus {
	INITIALIZING,
	INITIALIZED,
	ERROR
}
