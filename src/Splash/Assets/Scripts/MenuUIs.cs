/*
 * Names the three menus: main, in-game and end-of-game.
 */
namespace SplashRoyale
{
    public enum MenuUIs
    {
        MainMenu,
        GameMenu,
        EndGameMenu
    }
}
