/// <summary>
/// The device id and the signed-in player's name, shared by the scripts.
/// </summary>
public static class Controller
{
    public static string DeviceID;
    public static string userName;
}
