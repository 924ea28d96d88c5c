/// <summary>
/// Contract for objects that expose a read-only property name string.
/// </summary>
public interface IGenericProperty
{
	string propertyName { get; }
}
