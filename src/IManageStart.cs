/// <summary>
/// An object whose start a manager may run, lower Priority first.
/// </summary>
public interface IManageStart
{
    int Priority();
    void ManageStart();
}
