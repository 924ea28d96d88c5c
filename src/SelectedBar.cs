/// <summary>
/// The resource bars whose plus buttons open the store; each value is the store tab it opens.
/// </summary>
public enum SelectedBar
{
    Intel = 1,
    Badge,
    Shield,
    Energy
}
