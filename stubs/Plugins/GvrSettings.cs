// Stand-in for the VR SDK's user settings: the handedness the player chose on the device, which the
// host may set.
public static class GvrSettings
{
    public enum UserPrefsHandedness { Right, Left, Error }

    public static UserPrefsHandedness Handedness = UserPrefsHandedness.Right;
}
