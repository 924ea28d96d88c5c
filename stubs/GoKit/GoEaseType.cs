// Stands in for GoKit's GoEaseType (the ease curves the game picks).
public enum GoEaseType
{
	Linear,
	BounceInOut
}
