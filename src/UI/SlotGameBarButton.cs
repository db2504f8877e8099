/*
 * Values index SlotGameBar's button and x-position arrays and name each button's texture.
 */
namespace Vellalia.UI
{
    public enum SlotGameBarButton
    {
        Start,
        Stop,
        AutoStart,
        BetDown,
        BetUp,
        BetMax,
        Gamble,
        Menu,
        Info
    }
}
