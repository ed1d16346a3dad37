using System;

namespace Zenlebex.Framework
{
    /// <summary>
    /// HP, MP, SG and experience changes as (cur, max), as UserInputManager hands them out.
    /// </summary>
    public interface IUserStateMeditaor
    {
        void AddHpChangeEvent(Action<int, int> action);
        void AddMpChangeEvent(Action<int, int> action);
        void AddSGChangeEvent(Action<int, int> action);
        void AddExpChangeEvent(Action<int, int> action);
        void RemoveHpChangeEvent(Action<int, int> action);
        void RemoveMpChangeEvent(Action<int, int> action);
        void RemoveSGChangeEvent(Action<int, int> action);
        void RemoveExpChangeEvent(Action<int, int> action);
        void HpChange(int cur, int max);
        void MpChange(int cur, int max);
        void SGChange(int cur, int max);
        void ExpChange(int cur, int max);
    }
}
