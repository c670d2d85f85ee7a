/*
 * Four music styles, valued 0 through 3 in the order listed.
 */
namespace VS.Music
{
    public enum MusicStyle
    {
        NORMAL,
        DANGER,
        TRAVEL,
        ANTICIPATION
    }
}
