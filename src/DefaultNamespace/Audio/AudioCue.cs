/*
 * Names the sound events that AudioManager maps to sets of loaded clips.
 */
namespace DefaultNamespace.Audio
{
    public enum AudioCue
    {
        PlayerSwing,
        PlayerHit,
        PlayerHurt,
        Dash,
        BearRoar,
        BearSwing,
        BearHurt,
        BearDeath
    }
}
