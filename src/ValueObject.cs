/// <summary>
/// Wraps one untyped value in val, optionally set through the constructor.
/// </summary>
internal class ValueObject
{
    public object val;

    public ValueObject()
    {
    }

    public ValueObject(object aVal)
    {
        this.val = aVal;
    }
}
