/// <summary>
/// The app's name and id as the analytics pipeline knows them.
/// </summary>
public static class AdPlatformConstants
{
    public const string APP_NAME = "Slots";

    public const string APP_ID = "com.example.slots";
}
