/// <summary>The application's state as GlobalTimeCounter.OnApplicationActive reports it.</summary>
public enum ActivityState
{
    Background = 0,
    Active = 1
}
