/*
 * Declares the touch hub that UserInputManager hands out. Each touch phase (began, moved, ended or
 * cancelled) has its own add and remove pair of EventHandler<EventArgs>, so a handler has to be
 * removed through the same phase it was added to.
 */
using System;

namespace Zenlebex.Framework
{
    /// <summary>
    /// Touch input split into game and interface touches, as UserInputManager hands it out.
    /// </summary>
    public interface ITouchScriptMediator
    {
        void AddBegan(EventHandler<EventArgs> handler);
        void AddMoved(EventHandler<EventArgs> handler);
        void AddEnded(EventHandler<EventArgs> handler);
        void AddCancelled(EventHandler<EventArgs> handler);
        void RemoveBegan(EventHandler<EventArgs> handler);
        void RemoveMoved(EventHandler<EventArgs> handler);
        void RemoveEnded(EventHandler<EventArgs> handler);
        void RemoveCancelled(EventHandler<EventArgs> handler);
        void ResetUICamera();
        void Init();
        void Clear();
        void OnEnable();
        void OnDisable();
        void OnLevelWasLoaded(int index);
    }
}
