/// <summary>
/// An object kept in a pool: OnSpawn runs each time the pool hands it out, OnRecycle each time it
/// goes back.
/// </summary>
public interface IReusableObject
{
    void OnSpawn();
    void OnRecycle();
}
