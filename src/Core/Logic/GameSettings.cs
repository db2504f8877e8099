/*
 * Process-wide static switches for sound, music and the ways-to-win mode.
 */
namespace Vellalia.Core.Logic
{
    public class GameSettings
    {
        static public bool SoundOn = true;
        static public bool MusicOn = true;
        static public bool WaysToWin = false;
    }
}
