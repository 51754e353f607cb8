// Stand-in for TabTale's GameView (TabTale), written for this project from its callers: the strange View the game's views derive from.
using strange.extensions.mediation.impl;

namespace TabTale
{
    public class GameView : View
    {
        protected override void OnRegister()
        {
            AddListeners();
        }

        protected override void OnRemove()
        {
            RemoveListeners();
            OnUnRegister();
        }

        protected virtual void OnUnRegister()
        {
        }

        protected virtual void AddListeners()
        {
        }

        protected virtual void RemoveListeners()
        {
        }
    }
}
