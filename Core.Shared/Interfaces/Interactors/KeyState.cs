/*
 * Whether a KeyEvent reports a key going down or up.
 */
namespace Core.Shared.Interfaces.Interactors
{
    public enum KeyState
    {
        Down,
        Up
    }
}
