/*
 * An empty GameView that adds no behaviour of its own.
 */
using TabTale;

public class GameAnimtorController : GameView
{
}
