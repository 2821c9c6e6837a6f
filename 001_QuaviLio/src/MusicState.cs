/// <summary>
/// Music playback states, including fading and ducking transitions and their end states.
/// </summary>
public enum MusicState 
{
    Stopped,
    Playing,
    Paused,
    FadingIn,
    FadingOut,
    Ducking,
    Ducked,
    Lifting,
}
